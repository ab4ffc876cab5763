/// <summary>
/// Holds the chosen difficulty in one static field, starting at Normal.
/// </summary>
public class DifficultyLevel
{
    private static Difficulty _currentDifficulty = Difficulty.Normal;

    public static Difficulty CurrentDifficulty
    {
        get { return _currentDifficulty; }
        set { _currentDifficulty = value; }
    }
}
