/// <summary>
/// Which buy button a single item popup shows.
/// </summary>
public enum PopupScreenType
{
	WatchAd,
	GoToStore,
	BuyOnScreen,
	RealCurrency
}
