/// <summary>
/// When a cached request is dropped. None is never.
/// </summary>
internal enum CacheFlushCase
{
	None,
	Menu,
	Pause
}
