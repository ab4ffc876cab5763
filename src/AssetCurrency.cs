/// <summary>
/// What an item is paid with. The server sends it as a number.
/// </summary>
public enum AssetCurrency
{
	Coin,
	Crystal,
	RealMoney,
	Ad
}
