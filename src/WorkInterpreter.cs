/*
 * Steps a work's enumerator one item per call and classifies what was yielded; Work.Run calls
 * Interpreter.Run, then reads Current and Instruction. WorkProxy runs a forked work on another
 * thread until it finishes or yields Join.
 */
using System.Collections;
using System;
using System.Threading;

internal class WorkInterpreter : IDisposable
{
	private readonly IEnumerator _enumerator;

	public WorkState Current;
	public WorkInstruction Instruction;

	public object Object
	{
		get { return this._enumerator.Current; }
	}

	public IEnumerator Enumerator
	{
		get { return this._enumerator; }
	}

	public WorkInterpreter(IEnumerator enumerator)
	{
		_enumerator = enumerator;
	}

	public void Run()
	{
		// Cleared first so a previous step's instruction never remains for a Yield or Object step.
		Instruction= null;

		if (_enumerator.MoveNext()) {
			Current = this.GetStateType(_enumerator.Current);
		} else {
			Current = WorkState.Finished;
			Dispose();
		}
	}

	private WorkState GetStateType(object current)
	{
		if (current == null) {
			return WorkState.Yield;
		}

		var instruction = current as WorkInstruction;
		if (instruction!= null) {
			Instruction = instruction;
			return WorkState.Instruction;
		}

		var work = current as Work;
		if (work != null) {
			// A bare yielded Work is wrapped with no flags, so it is waited on as a plain subwork.
			Instruction = new SubworkInstruction(work);
			return WorkState.Instruction;
		}

		return WorkState.Object;
	}

	public void Dispose()
	{
		((IDisposable)_enumerator).Dispose();
	}
}

internal class WorkProxy
{
	public readonly Work Work;
	public WorkProxy(Work work)
	{
		Work = work;
	}

	public void Start(bool usePool)
	{
		if (usePool) {
			ThreadPool.QueueUserWorkItem(StartLoop);
		} else {
			var thread = new Thread(StartLoop);
			thread.Start();
		}
	}

	void StartLoop(object state)
	{
		try {
			while (Run()) ;
		} catch (Exception ex) {
			WorkFactory.PrintException(ex, Work, null);
		}
	}

	bool Run()
	{
		// Run until join or finish
		if (!Work.Run()) {
			Work.MarkComplete();
			return false;
		}

		if (Work.Interpreter.Current == WorkState.Instruction
			&& Work.Interpreter.Instruction.Type == WorkInstructionType.Join) {
			// From this thread Schedule queues the work until the factory's next Update, and
			// returning false ends this loop so the main thread continues it.
			Work.Factory.Schedule(Work);
			return false;
		}

		return true;
	}
}
