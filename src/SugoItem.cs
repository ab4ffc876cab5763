/// <summary>
/// The topics of the help popups (SugoCollider). A name is the popup text's localization key.
/// </summary>
public enum SugoItem
{
	None = 0,
	Coins,
	Crystals,
	Ammo,
	Booster,
	Level,
	Combo,
	Rank
}
