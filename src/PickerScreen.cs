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
		MenuManager.Current.ChangeScreen(MenuManager.Current.GetScreenByName(ProgressScreenName));
	}
}
