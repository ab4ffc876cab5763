/// <summary>
/// Reverses an int array in place as one benchmark iteration: the constructor fills it with 0 to
/// size-1, and each iteration swaps mirrored pairs up to the midpoint.
/// </summary>
public class ArrayReverseTest : BenchmarkTest
{
    int[] myList;

    public ArrayReverseTest(int arraySize)
    {
        this.myList = new int[arraySize];

        for (int i = 0; i < myList.Length; i++)
        {
            myList[i] = i;
        }
    }

    protected override void IterateTest()
    {
        for (int i = 0; i < myList.Length/2; i++)
        {
            int p = myList.Length - i - 1;
            int temp = myList[p];
            myList[p] = myList[i];
            myList[i] = temp;
        }
    }
}
