using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using LinqHack;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Awake sets Work.Factory, so this component must exist before any work is created.
/// </summary>
internal class WorkFactory : MonoBehaviour
{
	Dictionary<string, Work> _named = new Dictionary<string, Work>();
	List<Work> _workers = new List<Work>();
	// Works that join from a worker thread wait here until the next Update moves them in.
	List<Work> _joined = new List<Work>();
	Stack<Work> _activeStack = new Stack<Work>(10);

	public Work Current
	{
		get {
			if (!Utils.IsMainThread) {
				throw new InvalidOperationException("Can't access WorkFactory.Current from non-main thread.");
			}

			// Peek throws when no work is running.
			return _activeStack.Peek();
		}
	}

	public Stack<Work> Stack
	{
		get {
			if (!Utils.IsMainThread) {
				throw new InvalidOperationException("Can't access WorkFactory.Stack from non-main thread.");
			}
			return _activeStack;
		}
	}

	private void Awake()
	{
		Work.Factory = this;
	}

	private void OnDestroy()
	{
		Work.Factory = null;
	}

	private void Update()
	{
		// More efficient to run in reverse order, since removal of
		// finished work at the end of the list does not cause the other
		// work to move up one position in the list.
		// Natural ordering is maintained by executing in reverse order.
		lock (_joined) {
			_workers.AddRange(_joined);
			_joined.Clear();
		}
		for (var i = this._workers.Count - 1; 0 <= i; i--) {
			Run(_workers[i], i);
		}
	}

	// work is being Run() by enumeration
	public void Schedule(Work work)
	{
		if (!Utils.IsMainThread) {
			lock (_joined) {
				_joined.Add(work);
			}
			return;
		}
		// The first step runs now, using the work's index at the end of the list.
		_workers.Add(work);
		// run the first execution on current frame
		if (work.ExecuteFirst) {
			Run(work, _workers.Count - 1);
		}
	}

	// Run() returns false while the work is being executed to indicate that the work itself
	// is not waiting for another work to complete.
	// This method removes the target work to stop IEnumerator from running and
	// Update from calling Run method.
	public void AdoptToParent(Work work)
	{
		// remove subwork from scheduling
		_workers.Remove(work);
	}

	public void AdoptToFactory(Work work)
	{
		if (!_workers.Contains(work)) {
			_workers.Add(work);
		}
	}

	/// <summary>
	/// Clears IsForked so a joined work continues on the main thread. Exceptions are printed, and
	/// the work is then removed because ret stays false.
	/// </summary>
	void Run(Work work, int index)
	{
		var ret = false;

		try {
			work.IsForked = false;
			ret = work.Run();
		} catch (Exception ex) {
			PrintException(ex, work, this.gameObject);
		} finally {
			if (!ret) {
				_workers.RemoveAt(index);
			}
		}
	}

	/// <summary>
	/// Hides the scheduler's own frames from traces. Work&lt;T&gt; is matched by its type name.
	/// </summary>
	static bool FilterWorkPredicate(StackFrame frame)
	{
		// .NET gives frames without a method (null), which are left out.
		var method = frame.GetMethod();
		var type = method == null ? null : method.DeclaringType;
		return type != null && type != typeof(Work)
			&& type != typeof(WorkInterpreter)
			&& type.Name != "Work`1"; // hack. (type == typeof(Work<>)) won't compile.
	}

	/// <summary>
	/// Prints the innermost exception first and the creation trace last, numbered downward so that
	/// the last frame is #00. For example, 3 creation frames plus 4 call frames start at #06. The
	/// log is written only in the editor.
	/// </summary>
	public static void PrintException(Exception ex, Work work, GameObject gobj)
	{
		var creationTrace = new List<StackFrame>(work.StartTrace.GetFrames().Where(FilterWorkPredicate));
		var callTrace = new List<Tuple<Exception, StackFrame[]>>();

		var current = ex;
		do {
			callTrace.Add(Tuple.Create(current,
				new StackTrace(current, true).GetFrames()
				.Where(FilterWorkPredicate).ToArray()));
			current = current.InnerException;
		} while (current != null);
		callTrace.Reverse();

		var frameCount = creationTrace.Count
			+ callTrace.Sum(entry => entry.Second.Length) - 1;
		var stringBuilder = new StringBuilder(frameCount * 100);
		bool first = true;

		foreach (var pair in callTrace) {
			var exception = pair.First;

			if (first) {
				first = false;
			} else {
				stringBuilder.AppendLine();
			}

			stringBuilder.AppendFormat("{0}: {1}",
				exception.GetType().Name,
				exception.Message);

			PrintStack(pair.Second, stringBuilder, ref frameCount);
		}

		PrintStack(creationTrace.ToArray(), stringBuilder, ref frameCount);

		if (Utils.InEditor) {
			Debug.LogError(stringBuilder.ToString(), gobj);
		}
	}

	static void PrintStack(StackFrame[] frames, StringBuilder stringBuilder, ref int frameCount)
	{
		const string unknownMethod = "<unknown method>";
		const string formatsMethod = " @ {0}:{1}";

		for (var i = 0; i < frames.Length; ++i) {
			var frame = frames[i];

			stringBuilder.AppendLine();
			stringBuilder.Append("\t#" + frameCount.ToString("00") + ": ");

			var method = frame.GetMethod();
			if (method != null) {
				stringBuilder.AppendFormat("{0}.{1}", method.DeclaringType.FullName, method.Name);
				stringBuilder.Append("(");

				var parameters = method.GetParameters();
				for (int j = 0; j < parameters.Length; j++) {
					if (j > 0) {
						stringBuilder.Append(", ");
					}
					var param = parameters[j].ParameterType;

					var h = param.IsByRef;
					if (h) {
						param = param.GetElementType();
					}

					// Only class types get a namespace prefix.
					if (param.IsClass && param.Namespace != string.Empty) {
						stringBuilder.Append(param.Namespace);
						stringBuilder.Append(".");
					}

					stringBuilder.Append(param.Name);
					if (h) {
						stringBuilder.Append(" ByRef");
					}
					stringBuilder.AppendFormat(" {0}", parameters[j].Name);
				}

				stringBuilder.Append(")");
			} else {
				stringBuilder.Append(unknownMethod);
			}

			// print file info per stack
			var filename = frame.GetFileName() ?? "<filename unknown>";
			if (filename != "<filename unknown>") {
				// Shows only the parent folder and file name, such as Scripts/Work.cs.
				var file = new FileInfo(filename);
				stringBuilder.AppendFormat(formatsMethod,
					file.Directory.Name + Path.DirectorySeparatorChar + file.Name,
					frame.GetFileLineNumber());
			} else {
				stringBuilder.AppendFormat(formatsMethod, filename, frame.GetFileLineNumber());
			}

			--frameCount;
		}
	}

	public Work Get(string name)
	{
		Work work;
		return _named.TryGetValue(name, out work) ? work : null;
	}

	public void Register(Work work, string name)
	{
		_named[name] = work;
	}

	public void Unregister(string name)
	{
		// Null names are ignored. Removal is by name, whichever work holds it.
		if (name != null) {
			_named.Remove(name);
		}
	}

	public void PushActive(Work work)
	{
		_activeStack.Push(work);
	}

	public void PopActive()
	{
		_activeStack.Pop();
	}
}
