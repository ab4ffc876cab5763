using System.Diagnostics;

public class BenchmarkTest
{
    public int Point { get; protected set; }

    /// <summary>
    /// Counts whole iterations within the time budget, so the last one may run past it. Point is
    /// never reset, so repeated runs accumulate.
    /// </summary>
    public int Run(int miliseconds)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        while (sw.ElapsedMilliseconds <= miliseconds)
        {
            IterateTest();
            Point++;
        }
        return Point;
    }

    virtual protected void IterateTest()
    {
    }
}
