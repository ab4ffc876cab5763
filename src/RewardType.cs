/// <summary>
/// What a reward gives. The server sends it as a number; unknown numbers read as None.
/// </summary>
public enum RewardType
{
	None = 0,
	Coin = 1,
	Crystal = 2
}
