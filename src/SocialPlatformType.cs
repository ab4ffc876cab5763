/// <summary>
/// Saved as an int, and sent to the server as the value less one. A missing pref reads as -1,
/// NotYet.
/// </summary>
public enum SocialPlatformType
{
	NotYet = -1,
	None = 0,
	Facebook = 1,
	GameCenter = 2,
	GooglePlay = 3,
	Zalvora = 4,
	Local = 5,
	Offline = 6
}
