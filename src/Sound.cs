/// <summary>
/// The sound effects: each value is an index into PlayAudio.AudioClips.
/// </summary>
public enum Sound
{
	ClickSound,
	BackSound,
	GotCoin,
	ItemPurchaseSound,
	XPGained,
	LevelUp,
	GoodCubeSound,
	BadCubeSound,
	RankChangedSound,
	MultiplierIncresedSound,
	MultiplierDecresedSound,
	RewardScreenShown
}
