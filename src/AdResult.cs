/// <summary>
/// Bit flags for ad lifecycle events, so one value can carry several.
/// </summary>
[System.Flags]
enum AdResult
{
	Opened = 1 << 0,
	Closed = 1 << 1,
	Failed = 1 << 2,
	AdClicked = 1 << 3,
	AdClickFailed = 1 << 4,
	Canceled = 1 << 5,
	CancelFailed = 1 << 6,
	AudioStarting = 1 << 7,
	AudioFinished = 1 << 8,
}
