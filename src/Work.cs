using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using LinqHack;
using UnityEngine;

using Debug = UnityEngine.Debug;

using EventHandler = System.EventHandler;
using EventArgs = System.EventArgs;

/// <summary>
/// A job driven step by step by an IEnumerator. Two works are equal when their UniqueId matches,
/// whatever else differs.
/// </summary>
internal class Work : IEquatable<Work>
{
	private static volatile uint GlobalWorkId; // unlimited will overflow after running for a while, so avoid it.
	private static object GlobalWorkIdLockObj;

	static Work()
	{
		Null = new object();
		GlobalWorkId = 0;
		GlobalWorkIdLockObj = new object();
	}

	/// <summary>
	/// Ids are handed out under a lock, and each call returns the value before the increment, so
	/// the first work gets 0.
	/// </summary>
	private static uint GetGWId()
	{
		lock(GlobalWorkIdLockObj) {
			return GlobalWorkId++;
		}
	}

	public object Tag;

	// name adopted from Task<T> in .Net 4.0
	public static WorkFactory Factory;
	public static readonly object Null;

	public event EventHandler<ExceptionEventArgs> ExceptionCaught;
	public event EventHandler<CancelEventArgs> Canceling;
	public event EventHandler Canceled;

	private bool _isHollow = true;
	private string _name;

	/// <summary>
	/// Interpreter must be set before Schedule, because Schedule may run the first step right away,
	/// inside this constructor.
	/// </summary>
	public Work(IEnumerator enumerator, bool schedule = true, bool execFirst = true) : this() {
		ExecuteFirst = execFirst;
		_isHollow = false;

		Interpreter = new WorkInterpreter(enumerator);
		if (schedule) {
			Factory.Schedule(this);
		}
	}
	/// <summary>
	/// A work built here is hollow: it has no Interpreter, and Run keeps returning true without
	/// doing anything. The trace skips this constructor's own frame.
	/// </summary>
	public Work()
	{
		UniqueId = GetGWId();
		StartTrace = new StackTrace(1, true);
	}

	// ReSharper disable StringLiteralTypo
	public string Name
	{
		get { return _name; }
		// Main thread only. The old name is released first, so renaming frees the previous key,
		// and null just unregisters. Register overwrites, so another work holding the same name
		// loses it.
		set {
			if (!Utils.IsMainThread) {
				throw new InvalidProgramException("Naming works not supported on off thread.");
			}

			UnregisterName();
			if (value != null) {
				Factory.Register(this, value);
			}
			_name = value;
		}
	}
	public readonly uint UniqueId;
	public float Progress = 0f;
	public string HaltMessage;
	public bool IsForked = false;
	public readonly WorkInterpreter Interpreter;
	public bool ExecuteFirst;

	public WorkStatus Status;
	public StackTrace StartTrace;

	private bool _isCompleted;
	public bool IsFaulted
	{
		// A halted work counts as faulted here, though it carries no Exception.
		get { return Status == WorkStatus.Faulted || WorkStatus.Halted == Status; }
	}
	public bool IsCompleted
	{
		get { return _isCompleted; }
	}
	public bool IsCanceled
	{
		get { return WorkStatus.Canceled == Status; }
	}

	/// <summary>
	/// Counts processes that need more time for finishing.
	/// Useful when the work needs to wait for IO operation that may take time.
	/// </summary>
	public int LongCancels
	{
		get { return _longCancels; }
		// When the count drops to 0 during Canceling, the cancel finishes. MarkCanceled acts only
		// after MarkComplete has set _isCompleted.
		set {
			_longCancels = value;
			if (value == 0 && Status == WorkStatus.Canceling) {
				MarkCanceled();
			}
		}
	}

	public Exception Exception
	{
		get { return _exception; }
	}
	private Exception _exception;

	int _frame;
	Work _subwork;
	SubworkFlags _subworkFlags;
	int _longCancels;

	public void Cancel()
	{
		MarkCanceling();
	}

	/// <summary>
	/// Does nothing once completed. A Dependent subwork is canceled with this work; any other
	/// subwork goes back to the factory and keeps running on its own. Canceling handlers run before
	/// the count is checked, so they can call SignalLongCancel. In that case the name stays
	/// registered and Canceled waits until LongCancels returns to 0.
	/// </summary>
	void MarkCanceling()
	{
		if (_isCompleted) {
			return;
		}

		Status = WorkStatus.Canceling;

		if (_subwork != null) {
			if (_subworkFlags.Has(SubworkFlags.Dependent)) {
				_subwork.Cancel();
			} else {
				Factory.AdoptToFactory(_subwork);
			}
		}

		Canceling.Raise(this, new CancelEventArgs(this));

		MarkComplete(0 == _longCancels);
		if (_longCancels == 0) {
			MarkCanceled();
		}
	}

	void MarkCanceled()
	{
		if (!_isCompleted) {
			return;
		}
		Status = WorkStatus.Canceled;
		Canceled.Raise(this);
		UnregisterName();
	}

	/// <summary>
	/// If canceling is already under way, the handler runs at once instead of being subscribed.
	/// </summary>
	public Work OnCancel(EventHandler<CancelEventArgs> handler)
	{
		if (Status == WorkStatus.Canceling) {
			handler(this, new CancelEventArgs(this));
		} else {
			Canceling += handler;
		}
		return this;
	}

	public Work OnCanceled(System.EventHandler handler)
	{
		if (Status == WorkStatus.Canceled) {
			handler(this, EventArgs.Empty);
		} else {
			Canceled += handler;
		}
		return this;
	}

	/// <summary>
	/// Returns this work, not the continuation. The continuation is scheduled with execFirst false,
	/// so its first step waits for the factory's next Update.
	/// </summary>
	public Work ContinueWith(Action<Work> action)
	{
		if(IsCompleted) {
			action(this);
		} else {
			Do(ContinueWithInner(
				() => action(this)
), false);
		}
		return this;
	}

	/// <summary>
	/// Yielding this wraps it in a SubworkInstruction without flags, so a fault or halt here does
	/// not stop the action from running.
	/// </summary>
	protected IEnumerator ContinueWithInner(Action action)
	{
		yield return this;
		if (action != null) {
			action();
		}
	}

	/// <summary>
	/// Marks this work as Important: its exceptions are rethrown in the parent, and its halt halts
	/// the parent with the same message.
	/// </summary>
	public SubworkInstruction Important(EventHandler<ExceptionEventArgs> handler = null)
	{
		return new SubworkInstruction(this, SubworkFlags.Important, handler);
	}
	public SubworkInstruction Dependent()
	{
		return new SubworkInstruction(this, SubworkFlags.Dependent);
	}
	/// <summary>
	/// When other starts canceling, this work is canceled too. If this work still needs time,
	/// other's long-cancel count is raised until this one reports Canceled.
	/// </summary>
	public Work Dependent(Work other)
	{
		other.Canceling += delegate(object sender, CancelEventArgs e) {
			this.Cancel();
			if (this.Status == WorkStatus.Canceling) {
				e.SignalLongCancel();
				this.OnCanceled(delegate {
					e.SignalLongCancelFinished();
				});
			}
		};
		return this;
	}

	/// <summary>
	/// Manually invoke the work in order to proceed.
	/// May cause trouble when there is subworks in the work tree (works
	/// OnCanceled of these subworks not called or called more than once)
	/// </summary>
	/// <param name="throwExceptions">If set to <c>false</c>, fail to execute cause a warning.</param>
	public virtual bool Run(bool throwExceptions = true)
	{
		// Returns true while the work wants more steps, false once it is done. The finally block
		// pops the active stack and completes the work even when Evaluate throws.
		if (_isCompleted) {
			return false;
		}
		if (_isHollow) {
			return true;
		}
		if (Status == WorkStatus.Faulted) {
			throw _exception;
		}

		Status = WorkStatus.Running;
		if (Utils.IsMainThread) {
			Factory.PushActive(this);
		}

		var ret = false;
		try {
			ret = Evaluate(throwExceptions);
		} finally {
			if (!ret) {
				MarkComplete();
			}
			if (Utils.IsMainThread) {
				Factory.PopActive();
			}
		}
		return ret;
	}

	/// <summary>
	/// Evaluate the enumerator.
	/// </summary>
	/// <param name="throwExceptions">If set to <c>true</c> throw exceptions. otherwise,
	/// just print the exception.</param>
	private bool Evaluate(bool throwExceptions)
	{
		// IsForked mean this work runs on workthread, hence bypassing this.
		if (!IsForked) {
			// A work advances at most once per frame, so one stepped by Schedule or by its parent
			// this frame is not stepped again. Forked works loop on their thread without frames.
			if (Time.frameCount <= _frame)
				return !IsCompleted;
			_frame = Time.frameCount;
		}

		// WORK CODE START
		try {
			// While a subwork is unfinished, this work's own enumerator does not advance.
			if (_subwork != null) {
				// RunSubwork() returns null if the subwork is done.
				var ret = RunSubwork();
				if (ret != null) {
					return ret.Value;
				}
			}

			Interpreter.Run();
			var stateContinue = EvaluateState();
			return stateContinue;
		}
		catch (Exception evalEx) {
			// The fault is recorded before rethrowing, so the work is already completed and its
			// ExceptionCaught handlers have run.
			MarkFaulted(evalEx);
			if (throwExceptions) {
				throw;
			}
			WorkFactory.PrintException(evalEx, this, null);
			return false;
		}
		// WORK CODE END
	}

	/// <summary>
	/// Runs the subwork.
	/// </summary>
	/// <returns>Returns if subworking is performed. if this returns null, there's no subwork.</returns>
	private bool? RunSubwork()
	{
		// With Important, a fault in the subwork throws out of its Run and faults this work
		// through Evaluate's catch.
		var propagateException = _subworkFlags.Has(SubworkFlags.Important);

		// Not having IsCompleted checked because the method doesn't execute when _subwork is null.
		if (_subwork.IsForked || _subwork.Run(propagateException)) {
			// We have a scheduled subwork to execute, so give it CPU time
			return true;
		}
		else if (_subwork.Status == WorkStatus.Halted && propagateException) {
			MarkHalted(_subwork.HaltMessage);
			return false;
		}
		else {
			// remove subwork from scheduling from the next frame
			_subworkFlags = SubworkFlags.None;
			_subwork = null;
		}
		return null;
	}

	/// <summary>
	/// Evaluates the interpreter inside its current state and perform
	/// state specific methods. Expected to be run for every frame this work
	/// is active.
	/// </summary>
	/// <returns><c>true</c> Scheduling chose this work for evaluation. <c>false</c> otherwise.</returns>
	protected virtual bool EvaluateState()
	{
		switch (Interpreter.Current) {

		// just eat it and return on next call
		case WorkState.Yield:
			return true;

		// we are done with this work. terminate.
		case WorkState.Finished:
			return false;

		// process work instructions
		case WorkState.Instruction:
			switch (Interpreter.Instruction.Type) {
			// work halted
			case WorkInstructionType.Halt:
				var halt = (HaltInstruction)Interpreter.Instruction;
				if (!string.IsNullOrEmpty(halt.Message)) {
					Utils.Printf("Halt: {0}", halt.Message);
				}
				MarkHalted(halt.Message);
				return false;
			// we are yielding for another work to finish
			case WorkInstructionType.Work:
				// Subworks touch the factory's list and active stack, which are used on the main
				// thread.
				if (!Utils.IsMainThread) {
					throw new NotSupportedException("Yielding for subworks is nut supported on off threads.");
				}
				var sub = (SubworkInstruction)Interpreter.Instruction;
				// bind current work to sub work
				_subwork = sub.Work;
				_subworkFlags = sub.Flags;
				// The handlers go on this work's ExceptionCaught, so they fire when this (parent)
				// work faults.
				sub.ExceptionHandlers.ForEach(current => ExceptionCaught += current);
				// remove sub work from scheduling list
				Factory.AdoptToParent(_subwork);

				// The subwork is stepped in the same frame. A null result means it was already
				// done, so this work resumes next frame.
				var ret = RunSubwork();
				return ret != null ? ret.Value : true;

			// move this runtime onto dedicated thread
			case WorkInstructionType.Fork:
				// IsForked is set before the thread starts, so Evaluate on that thread skips the
				// frame check.
				IsForked = true;
				// remove the work from scheduling list
				Factory.AdoptToParent(this);

				var fork = (ForkInstruction)Interpreter.Instruction;
				new WorkProxy(this).Start(fork.UsePool);
				// unschedule for current frame
				return true;

			// join our thread
			// Join() is a noop if we are executing on main thread. Otherwise, it
			// interrupts the execution of the runtime to reschedule it into
			// the work factory.
			case WorkInstructionType.Join:
				if (Utils.IsMainThread) {
					throw new InvalidOperationException("Trying to join work, when already on main thread.");
				} else {
					// Off the main thread, returning true lets WorkProxy see the Join and hand the
					// work back to the factory.
					return true;
				}

			// Modify progress
			case WorkInstructionType.Progress:
				// The value is taken as given, with no clamping. MarkComplete later forces it to
				// 1.
				Progress = ((ProgressInstruction)Interpreter.Instruction).Value;
				return true;
			}
			break;
		}

		// Reached for plain objects, and for instructions this class does not handle, such as Exit
		// in a non-generic Work.
		throw new NotSupportedException(
			string.Format("{0} was yielded a type of {1}. Work is confused",
				GetType(),
				Interpreter.Object.GetType()));
	}

	/// <summary>
	/// Repeat calls do nothing. Handlers are dropped here (Canceled is kept while canceling, for
	/// MarkCanceled to raise). Halted, Faulted and Canceling statuses are kept, which is why callers
	/// set Status before calling this.
	/// </summary>
	public void MarkComplete(bool unregister = true)
	{
		if (_isCompleted) {
			return;
		}
		_isCompleted = true;

		if (Interpreter != null) {
			Interpreter.Dispose();
		}

		IsForked = false;
		Progress = 1;

		ExceptionCaught = null;
		if (Status != WorkStatus.Canceling) {
			Canceled = null;
		}

		_subwork = null;

		if (unregister) {
			UnregisterName();
		}

		if ((Status == WorkStatus.Running) || (Status == WorkStatus.WaitingToRun)) {
			Status = WorkStatus.RanToCompletion;
		}
	}

	public void MarkHalted(string message)
	{
		HaltMessage = message;
		Status = WorkStatus.Halted;
		MarkComplete();
	}

	public void MarkFaulted(Exception value)
	{
		// Raised before MarkComplete clears the handlers.
		ExceptionCaught.Raise(this, new ExceptionEventArgs(value));
		_exception = value;
		Status = WorkStatus.Faulted;
		MarkComplete();
	}

	void UnregisterName()
	{
		Factory.Unregister(_name);
	}

	public override int GetHashCode()
	{
		return UniqueId.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Work);
	}

	public bool Equals(Work other)
	{
		return !ReferenceEquals(null, other) && UniqueId == other.UniqueId;
	}

	public override string ToString()
	{
		return string.Format("[{0}, {1}, {2}, uid: {3}]",
			base.ToString(),
			Status,
			Interpreter == null ? "Empty" : Interpreter.Enumerator.ToString(),
			UniqueId);
	}

	public static Work Do(IEnumerator en, bool execFirst = true)
	{
		if (en == null) throw new ArgumentNullException("en");
		return new Work(en, true, execFirst);
	}

	public static Work<T> Do<T>(IEnumerator en, bool execFirst = true)
	{
		return new Work<T>(en, true, execFirst);
	}

	/// <summary>
	/// The work never enters the factory list until it yields Join, which schedules it there.
	/// </summary>
	public static Work DoThread(IEnumerator en, bool usePool = false)
	{
		if (en == null) throw new ArgumentNullException("en");

		var work = new Work(en, false, false);
		work.IsForked = true;

		new WorkProxy(work).Start(usePool);
		return work;
	}

	public static ExitInstruction Exit(object value)
	{
		return new ExitInstruction(value);
	}

	/// <summary>
	/// A hollow work that is completed as soon as Result is set.
	/// </summary>
	public static Work<T> FromResult<T>(T result)
	{
		return new Work<T> { Result = result };
	}

	static IEnumerable FromResultInner<T>(T result)
	{
		yield return Exit(result);
	}

	/// <summary>
	/// Waits until every work is completed (faulted, halted, canceled, or completed).
	/// </summary>
	/// <returns>The work that waits on the other works.</returns>
	/// <param name="haltOnFailure">If set to <c>true</c> waits until the works is completed
	/// or faulted.</param>
	/// <param name="works">Works to wait on</param>
	public static Work WaitAll(bool haltOnFailure = false, params IEnumerator[] works)
	{
		// Each enumerator becomes its own scheduled work, and its first step runs immediately.
		return WaitAll(haltOnFailure, works.Select(en => Do(en)).ToArray());
	}

	/// <summary>
	/// Waits until every work is completed (faulted, halted, canceled, or completed).
	/// </summary>
	/// <returns>The work that waits on the other works.</returns>
	/// <param name="works">Works to wait on</param>
	public static Work WaitAll(params Work[] works)
	{
		return WaitAll(false, works);
	}

	/// <summary>
	/// Waits until every work is completed (faulted, halted, canceled, or completed).
	/// </summary>
	/// <returns>The work that waits on the other works.</returns>
	/// <param name="haltOnFailure">If set to <c>true</c> waits until the works is completed
	/// or faulted.</param>
	/// <param name="works">Works to wait on</param>
	public static Work WaitAll(bool haltOnFailure, params Work[] works)
	{
		return Do(WaitAllInner(haltOnFailure, works)).OnCancel((sender, e) => {
			// The awaited works are canceled only when this waiting work's own subwork flags
			// include Dependent. Each one still canceling holds the cancel open until it reports
			// Canceled.
			if (((Work)sender)._subworkFlags.Has(SubworkFlags.Dependent)) {
				foreach (var work in works) {
					work.Cancel();
					if (work.Status == WorkStatus.Canceling) {
						e.SignalLongCancel();
						work.OnCanceled(delegate {
							e.SignalLongCancelFinished();
						});
					}
				}
			}
		});
	}

	static IEnumerator WaitAllInner(bool haltOnFailure, Work[] works)
	{
		// An empty list completes at once.
		if (works.Length == 0) {
			yield break;
		}

		// Stops once all are completed, or early on a failure when haltOnFailure is set.
		while (!(haltOnFailure && works.Any(work => work.IsFaulted)) && works.Any(work => !work.IsCompleted)) {
			yield return null;
		}

		// Collect any exceptions and re-throw
		var exceptions =
			works
			.Where(w => WorkStatus.Faulted == w.Status)
			.Select(w => w.Exception)
			.ToArray();

		if (exceptions.Length > 0) {
			// Faulted works make this work fault with every exception combined. A halted work is
			// yielded as Important, which halts this one with its message.
			throw new MultiException(exceptions);
		} else {
			var failed = works.FirstOrDefault(work => WorkStatus.Halted == work.Status);
			if (failed != null) {
				yield return failed.Important();
			}
		}
	}

	public static Work<Work> WaitAny(params Work[] works)
	{
		return Do<Work>(WaitAnyInner(works));
	}

	static IEnumerator WaitAnyInner(Work[] works)
	{
		// An empty list exits with null.
		if (works.Length == 0) {
			yield return Exit(null);
		}

		while (works.All(work => !work.IsCompleted)) {
			yield return null;
		}

		// Picks the first completed work in array order, not necessarily the first one to finish.
		yield return Exit(works.First(work => work.IsCompleted));
	}

	public static Work Delay(float time)
	{
		return Do(DelayInner(time));
	}

	public static Work DelayFrame(int frames)
	{
		return Do(DelayFrameInner(frames));
	}

	/// <summary>
	/// 0 frames finishes at once; 3 frames yields three times.
	/// </summary>
	static IEnumerator DelayFrameInner(int frames)
	{
		var i = 0;
		while (i < frames) {
			yield return null;
			i++;
		}
	}

	static IEnumerator DelayInner(float time)
	{
		// Uses unscaled real time. With <=, even a time of 0 yields once.
		var startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime <= time) {
			yield return null;
		}
	}

	// Work Markups

	public static WorkInstruction Halt(string message = null)
	{
		return new HaltInstruction(message);
	}

	public static WorkInstruction Fork(bool usePool = false)
	{
		return new ForkInstruction(usePool);
	}

	public static WorkInstruction Join()
	{
		return new JoinInstruction();
	}

	public static WorkInstruction SetProgress(float newValue)
	{
		return new ProgressInstruction(newValue);
	}
}

internal class Work<T> : Work
{
	public Work(IEnumerator enumerator, bool schedule = true, bool execFirst = true)
		: base(enumerator, schedule, execFirst)
	{
	}
	public Work()
	{
	}

	private T _result;
	/// <summary>
	/// Readable only after RanToCompletion. Setting it completes the work.
	/// </summary>
	public T Result
	{
		get {
			if (this.Status != WorkStatus.RanToCompletion) {
				throw new InvalidOperationException(
					string.Format("Can't get results from a {0} work.", this.Status));
			}
			return _result;
		}
		set {
			_result = value;
			MarkComplete();
		}
	}

	public new Work<T> ContinueWith(Action<Work<T>> action)
	{
		if (base.IsCompleted) {
			action(this);
		} else {
			Do<T>(
				ContinueWithInner(() => action(this)),
				false);
		}
		return this;
	}

	public new Work<T> OnCancel(EventHandler<CancelEventArgs> handler)
	{
		base.OnCancel(handler);
		return this;
	}

	protected override bool EvaluateState()
	{
		switch (base.Interpreter.Current) {

		// handle instructions specific to this work and then forward
		case WorkState.Instruction:
			switch (Interpreter.Instruction.Type) {
			case WorkInstructionType.Exit:
				var exit = (ExitInstruction)Interpreter.Instruction;
				try {
					// Null passes the type check. For a value type T, unboxing null throws
					// NullReferenceException, which is reported below.
					if (exit.Value is T || ReferenceEquals(null, exit.Value)) {
						Result = (T)exit.Value;
					} else {
						throw new InvalidOperationException(
							string.Format("Trying to pass type {0} with Work.Exit to {1}",
								exit.Value.GetType(), GetType()));
					}
				} catch (NullReferenceException ex) {
					throw new InvalidOperationException(
						string.Format("Trying to pass null with Work.Exit to {0}",
							GetType()), ex);
				}
				return false;

			case WorkInstructionType.Null:
				Result = default(T);
				return true;
			}
			break;

		// The first yielded T completes the work. A later Run then sees it completed and returns
		// false.
		case WorkState.Object:
			if (Interpreter.Object is T) {
				Result = (T)Interpreter.Object;
				return true;
			}
			break;
		}

		// we still haven't evaluated the state, forward it to parent for further states
		return base.EvaluateState();
	}
}

/// <summary>
/// A work that finishes on the first step after Signal is called.
/// </summary>
internal class WorkSignaller
{
	public Work Work;
	private bool _resultSet;
	public WorkSignaller()
	{
		Work = global::Work.Do(Enumerator());
	}

	IEnumerator Enumerator()
	{
		while (!_resultSet) {
			yield return null;
		}
	}

	public void Signal()
	{
		_resultSet = true;
	}
}
internal class WorkSignaller<T>
{
	public Work<T> Work;
	private T _result;
	private bool _resultSet;
	public WorkSignaller()
	{
		Work = global::Work.Do<T>(Enumerator());
	}

	IEnumerator Enumerator()
	{
		while (!_resultSet) {
			yield return null;
		}
		// Exit hands the stored result to the work.
		yield return global::Work.Exit(_result);
	}

	public void Signal(T result)
	{
		_result = result;
		_resultSet = true;
	}
}

public class ExceptionEventArgs : EventArgs
{
	public readonly Exception Exception;
	public ExceptionEventArgs(Exception ex)
	{
		Exception = ex;
	}
}

/// <summary>
/// Adjusts the long-cancel count of the work being canceled. Bringing the count back to 0 finishes
/// the cancel.
/// </summary>
internal class CancelEventArgs : EventArgs
{
	private readonly Work _work;
	public CancelEventArgs(Work work)
	{
		_work = work;
	}

	public void SignalLongCancel()
	{
		_work.LongCancels++;
	}

	public void SignalLongCancelFinished()
	{
		_work.LongCancels--;
	}
}
