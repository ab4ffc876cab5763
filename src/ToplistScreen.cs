using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The menu screen that shows one track's toplist. Open picks the track; opening the screen loads
/// the list and a tap on a row shows that entry's HighscorePopup.
/// </summary>
internal class ToplistScreen : MenuScreen
{
	public static ToplistScreen Current;

	public ToplistContainer Toplist;
	public LoadingRotation ToplistLoading;

	/// <summary>
	/// The player whose played tracks the toplist was opened from: the global list is cut to a
	/// window around this player.
	/// </summary>
	public IUserProfile Profile;

	HighscoreTrack _track;

	void Awake()
	{
		Current = this;
		Toplist.RowClicked += HandleRowClicked;
	}

	void OnDestroy()
	{
		Current = null;
	}

	/// <summary>
	/// Switches to this screen showing the toplist of track; track.Player must be set.
	/// </summary>
	public void Open(HighscoreTrack track)
	{
		_track = track;
		Profile = track.Player;
		Work.Do(MenuManager.Current.ChangeScreen(this), true);
	}

	protected override void HandleOpen()
	{
		if (_track != null) {
			Toplist.Init(_track);
		}
		base.HandleOpen();
	}

	protected override void HandleClose()
	{
		ToplistLoading.Hide();
		Toplist.ResetFields();
		base.HandleClose();
	}

	void HandleRowClicked(object sender, RowScriptClickedEventArgs e)
	{
		// Rows still sliding, or a popup already up, take no taps.
		if (Toplist.CollidersLocked || Popup.Current != null) {
			return;
		}
		PlayAudio.Current.Play(Sound.ClickSound);
		PopupBinder.CreateHighscorePopup((Highscore2)e.SelectedElement);
	}
}
