/*
 * Wraps a BundledMusic entry as a MediaTrack, building its asset path and loading its artwork from
 * Resources under the entry's RootUrl.
 */
using UnityEngine;
internal class BundledMediaTrack : MediaTrack
{
	BundledMusic _music;
	
	public BundledMediaTrack(BundledMusic music)
	{
		_music = music;
		Artist = _music.Artist;
		Title = _music.Title;
		 
		duration = _music.Duration;

		assetURL = "assets/Musics/" + _music.RootUrl + "Music.mp3";
	}
	
	public override Texture2D Artwork
	{
		get { return Resources.Load<Texture2D>("Audio/Bundled Musics/" + _music.RootUrl + "Albumart"); }
	}
}
