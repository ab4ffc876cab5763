using System;

/// <summary>
/// The faults of several works at once, as WaitAll reports them.
/// </summary>
internal class MultiException : Exception
{
	public readonly Exception[] InnerExceptions;

	public MultiException(Exception[] innerExceptions)
		: base(string.Format("{0} works faulted.", innerExceptions.Length), innerExceptions.Length > 0 ? innerExceptions[0] : null)
	{
		InnerExceptions = innerExceptions;
	}

	public override string ToString()
	{
		return base.ToString() + Environment.NewLine + string.Join<Exception>(Environment.NewLine, InnerExceptions);
	}
}
