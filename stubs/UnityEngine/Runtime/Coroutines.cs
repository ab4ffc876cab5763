// Stand-in for the Unity engine's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done, running;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int level = -1, frame;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		/// <summary>
		/// Only stored here; Unity uses it to order pending async operations.
		/// </summary>
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
