using UnityEngine;

/// <summary>
/// Serializable class containing basic info of bundled music
/// </summary>
[System.Serializable]
public class BundledMusic
{
	/// <summary>
	/// To acquire following assets: Artwork
	/// Music file must be named as rootUrl + Music.mp3
	/// Artwork file must be named as rootUrl + Albumart
	/// </summary>
	public string RootUrl;
	public string Artist;
	public string Title;
	/// <summary>
	/// Read as seconds, because the decoder multiplies track duration by the sample rate.
	/// </summary>
	public int Duration;
	
	/// <summary>
	/// Albumart resource load request 
	/// </summary>
	/// <value>The album art.</value>
	public ResourceRequest AlbumArt
	{
		// Each read starts a new asynchronous load.
		get { return Resources.LoadAsync<Texture2D>("Audio/Bundled Musics/" + RootUrl + "Albumart"); }
	}
}
