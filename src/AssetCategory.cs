/// <summary>
/// What an item is. The server sends it as a number.
/// </summary>
public enum AssetCategory
{
	Ship,
	Addon,
	Ammo,
	Booster,
	Crystal
}
