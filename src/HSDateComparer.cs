using System.Collections.Generic;

/// <summary>
/// Orders played tracks by when they were played, most recent first.
/// </summary>
internal class HSDateComparer : IComparer<HighscoreTrack>
{
	public int Compare(HighscoreTrack x, HighscoreTrack y)
	{
		return y.PlayedTime.CompareTo(x.PlayedTime);
	}
}
