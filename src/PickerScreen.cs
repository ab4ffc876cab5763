using System.Collections;
using UnityEngine;

/// <summary>
/// The music picker screen. It owns the pool of track rows that PickerManager shows, and a tapped
/// playable track is analysed while the progress screen opens.
/// </summary>
class PickerScreen : MenuScreen
{
	/// <summary>
	/// The screen whose MusicProgress shows the analysis.
	/// </summary>
	public const string ProgressScreenName = "MusicProgress Screen";

	public static PickerScreen Current;

	public PickerManager Picker;
	public PickerRowPoolObject RowPrefab;
	public int PoolSize = 16;
	public UnplayableSongTutorial UnplayableIndicator;

	/// <summary>
	/// Rows live under the picker's grid, where Container positions them.
	/// </summary>
	public GameObjectPool<PickerRowPoolObject> Pool;

	void Awake()
	{
		Current = this;
		Pool = new GameObjectPool<PickerRowPoolObject>(PoolSize, RowPrefab, Picker.Grid.transform);
		Picker.RowClicked += HandleRowClicked;
	}

	void OnDestroy()
	{
		Picker.RowClicked -= HandleRowClicked;
		Current = null;
	}

	/// <summary>
	/// TrackRowScript raises the click only for playable tracks; the others show their hint there.
	/// </summary>
	private void HandleRowClicked(object sender, RowScriptClickedEventArgs e)
	{
		var track = (MediaTrack)e.SelectedElement;
		if (!track.IsPlayable) {
			return;
		}
		MusicData.Set(track);
		Settings.RecentMusic.AddRecentMusic(track.assetURL);
		MusicData.Current.ProcessSong();
		Work.Do(OpenProgressScreen(), true);
	}

	/// <summary>
	/// The progress screen's parts wake as it opens; then its bar follows the analysis, the
	/// difficulty selector centres on the last difficulty and an offer may pop up over the music info.
	/// </summary>
	private IEnumerator OpenProgressScreen()
	{
		var screen = MenuManager.Current.GetScreenByName(ProgressScreenName);
		yield return Work.Do(MenuManager.Current.ChangeScreen(screen), true);
		screen.GetComponentInChildren<MusicProgress>().OnScreenOpen();
		DiffSet.Current.Prepare();
		PopupScreenManager.Current.CreatePopupAtMusicInfo();
	}
}
