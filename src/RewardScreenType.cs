/// <summary>
/// What a reward is for. The server sends it as a number; unknown numbers read as None.
/// </summary>
public enum RewardScreenType
{
	None = 0,
	LevelUp = 1
}
