/// <summary>
/// Results a purchase can end with; Succes has the same value as Success.
/// </summary>
public enum PurchaseResult
{
	Success,
	Succes = Success,
	NetworkOffline,
	NotUnlocked,
	ItemMaxedOut,
	MaxAdWatchReached,
	NotEnoughtMoney,
	AdWatchFailed,
	UnhandledError,
	IAPError
}
