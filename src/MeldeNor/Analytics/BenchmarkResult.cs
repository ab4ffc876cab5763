namespace MeldeNor.Analytics
{
	/// <summary>
	/// How well the device did in the benchmark; compared by order.
	/// </summary>
	public enum BenchmarkResult
	{
		Low,
		Medium,
		High,
		VeryHigh
	}
}
