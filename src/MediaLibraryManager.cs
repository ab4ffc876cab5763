using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads the bundled music list from Resources and tells the picker when the device library may
/// have changed: on iOS the library's change notice, elsewhere every return to the app.
/// </summary>
class MediaLibraryManager : MonoBehaviour
{
	public const string BundledMusicPath = "Audio/Bundled Musics/BundledMusicCollection";

	public static event Action OnMediaLibraryReload;

	public static bool BundledMusicLoadFinished { get; private set; }

	public static MediaTrack[] BundledTracks { get; private set; }

	private static bool _rerequest;

	/// <summary>
	/// True once after a possible change; reading it clears it, so the next read is cached again.
	/// </summary>
	public static bool ShouldRerequestLibrary
	{
		get {
			bool result = _rerequest;
			_rerequest = false;
			return result;
		}
	}

	void Awake()
	{
		XCode.MediaLibraryChanged += HandleMediaLibraryChanged;
		if (!BundledMusicLoadFinished) {
			StartCoroutine(LoadBundledMusic());
		}
	}

	void OnDestroy()
	{
		XCode.MediaLibraryChanged -= HandleMediaLibraryChanged;
	}

	private IEnumerator LoadBundledMusic()
	{
		var request = Resources.LoadAsync<BundledMusicCollection>(BundledMusicPath);
		yield return request;
		var collection = request.asset as BundledMusicCollection;
		BundledTracks = collection == null || collection.Musics == null
			? new MediaTrack[0]
			: collection.Musics.Select(m => (MediaTrack)new BundledMediaTrack(m)).ToArray();
		BundledMusicLoadFinished = true;
	}

	void OnApplicationPause(bool paused)
	{
		if (!paused && Application.platform != RuntimePlatform.IPhonePlayer) {
			LibraryChanged();
		}
	}

	private void HandleMediaLibraryChanged(object sender, LibraryChangedEventArgs e)
	{
		XCode.LibraryLastChangedTime = e.LastModified;
		LibraryChanged();
	}

	private static void LibraryChanged()
	{
		_rerequest = true;
		if (OnMediaLibraryReload != null) {
			OnMediaLibraryReload();
		}
	}
}
