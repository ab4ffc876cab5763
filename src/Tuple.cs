/// <summary>
/// A pair of values. Global, so it is found before System.Tuple.
/// </summary>
public class Tuple<T1, T2>
{
	public readonly T1 First;
	public readonly T2 Second;

	public Tuple(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}
}

public static class Tuple
{
	public static Tuple<T1, T2> Create<T1, T2>(T1 first, T2 second)
	{
		return new Tuple<T1, T2>(first, second);
	}
}
