/// <summary>
/// Ad completion outcomes; Error's value 3 equals both other bits combined.
/// </summary>
enum AdCompletionState
{
	Completed = 1 << 0,
	DownloadTimeExceeded = 1 << 1,
	Error = 3
}
