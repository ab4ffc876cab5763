/*
 * Defines the markup objects a work's enumerator yields to ask its runner for something.
 * Work.EvaluateState switches on Type and then casts to the matching class to read its payload, so
 * each Type value must pair with exactly one class. Exit carries a result for Work<T>, Halt a
 * message, a subwork instruction the work to wait on, Fork the thread pool choice, and Progress a
 * new progress value.
 */
using System;
using System.Collections.Generic;

internal abstract class WorkInstruction
{
	public abstract WorkInstructionType Type { get; }
}

internal class ExitInstruction : WorkInstruction
{
	public readonly object Value;
	public ExitInstruction(object value)
	{
		Value = value;
	}

	public override WorkInstructionType Type
	{
		get { return WorkInstructionType.Exit; }
	}
}

internal class HaltInstruction : WorkInstruction
{
	public readonly string Message;
	public HaltInstruction(string message)
	{
		Message = message;
	}

	public override WorkInstructionType Type
	{
		get {
			return WorkInstructionType.Halt;
		}
	}
}

internal class SubworkInstruction : WorkInstruction
{
	private readonly Work _work;
	public SubworkFlags Flags;

	/// <summary>
	/// Handlers collected here are added to the yielding work's ExceptionCaught when the
	/// instruction is evaluated.
	/// </summary>
	public List<EventHandler<ExceptionEventArgs>> ExceptionHandlers =
		new List<EventHandler<ExceptionEventArgs>>();

	public SubworkInstruction(Work work, SubworkFlags flags = SubworkFlags.None,
		EventHandler<ExceptionEventArgs> handler = null)
	{
		_work = work;
		Flags = flags;
		if (handler != null) {
			this.ExceptionHandlers.Add(handler);
		}
	}

	public override WorkInstructionType Type
	{
		get { return WorkInstructionType.Work; }
	}

	public Work Work
	{
		get { return _work; }
	}

	public SubworkInstruction Important(EventHandler<ExceptionEventArgs> handler = null)
	{
		if (handler != null) {
			this.ExceptionHandlers.Add(handler);
		}
		// Flags accumulate, so chaining Important().Dependent() keeps both bits.
		Flags = Flags.Add(SubworkFlags.Important);
		return this;
	}

	public SubworkInstruction Dependent()
	{
		Flags = Flags.Add(SubworkFlags.Dependent);
		return this;
	}
}

internal class ForkInstruction : WorkInstruction
{
	/// <summary>
	/// When true the forked work runs on a thread pool item rather than a new thread.
	/// </summary>
	public readonly bool UsePool;
	public ForkInstruction(bool usePool)
	{
		UsePool = usePool;
	}

	public override WorkInstructionType Type
	{
		get { return WorkInstructionType.Fork; }
	}
}

internal class JoinInstruction : WorkInstruction
{
	public JoinInstruction()
	{
	}

	public override WorkInstructionType Type
	{
		get { return WorkInstructionType.Join; }
	}
}

internal class ProgressInstruction : WorkInstruction
{
	public readonly float Value;
	public ProgressInstruction(float value)
	{
		Value = value;
	}

	public override WorkInstructionType Type
	{
		get { return WorkInstructionType.Progress; }
	}
}
