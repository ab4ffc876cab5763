using UnityEngine;

namespace MusicEngine
{
	/// <summary>
	/// Counts the runs played in this session: each load of the Game scene (a new song or a restart)
	/// is one round. It sits on the persistent launcher objects, so the count survives scene changes.
	/// </summary>
	internal class RoundCounter : MonoBehaviour
	{
		public static RoundCounter Current;

		public int ActualRound { get; private set; }

		void Awake()
		{
			Current = this;
		}

		void OnDestroy()
		{
			Current = null;
		}

		void OnLevelWasLoaded(int level)
		{
			if (level == (int)Scene.Game) {
				ActualRound++;
			}
		}
	}
}
