using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The menu screen listing the local player's played tracks, most recent first (action 10004). A
/// tap on a track opens its toplist.
/// </summary>
internal class HighscoresScreen : MenuScreen
{
	public static HighscoresScreen Current;

	/// <summary>
	/// The local player's button; its element is the profile whose tracks are listed. Settings
	/// clears it when the platform changes, so the next open takes the newly logged-in user.
	/// </summary>
	public RowScript<IUserProfile> SelfButton;
	/// <summary>
	/// Rows are TrackRow.
	/// </summary>
	public Container PlayedList;

	/// <summary>
	/// Friends and the local player, for the toplist's friends filter.
	/// </summary>
	public IUserProfile[] FriendsList = new IUserProfile[0];

	void Awake()
	{
		Current = this;
		PlayedList.RowClicked += HandleRowClicked;
	}

	void OnDestroy()
	{
		Current = null;
	}

	protected override void HandleOpen()
	{
		Work.Do(Load(), true);
		base.HandleOpen();
	}

	IEnumerator Load()
	{
		if (SelfButton.selfElement == null) {
			var local = Cache3.GetLocalUser();
			yield return local;
			if (local.Status != WorkStatus.RanToCompletion) {
				yield return Work.Halt("Local user not available");
			}
			SelfButton.SetProps(local.Result, PlayedList, 0);
			SelfButton.label.text = local.Result.userName;
		}
		IUserProfile self = SelfButton.selfElement;
		FriendsList = new IUserProfile[] { self };
		Work.Do(LoadPlayed(self), true);

		var friends = Cache3.GetFriends();
		yield return friends;
		if (friends.Status == WorkStatus.RanToCompletion && friends.Result != null) {
			FriendsList = LinqHack.LinqUtils.ToArray(LinqHack.LinqUtils.Combine(friends.Result, new IUserProfile[] { self }));
		}
	}

	IEnumerator LoadPlayed(IUserProfile profile)
	{
		var played = Cache3.GetPlayedTracks(profile);
		yield return played;
		if (played.Status != WorkStatus.RanToCompletion) {
			yield return Work.Halt("Played tracks not available");
		}
		System.Array.Sort(played.Result, HighscoreTrack.DateComparer);
		PlayedList.CurrentList = played.Result;
	}

	void HandleRowClicked(object sender, RowScriptClickedEventArgs e)
	{
		PlayAudio.Current.Play(Sound.ClickSound);
		var track = e.SelectedElement as HighscoreTrack;
		if (track != null) {
			ToplistScreen.Current.Open(track);
		} else if (e.SelectedElement != null) {
			Work.Do(LoadPlayed((IUserProfile)e.SelectedElement), true);
		}
	}

	/// <summary>
	/// A played-track row: "Artist - Title".
	/// </summary>
	internal class TrackRow : RowScript<HighscoreTrack>
	{
		public override void SetProps(HighscoreTrack track, Container c, int listIndex)
		{
			base.SetProps(track, c, listIndex);
			label.text = string.Format("{0} - {1}", track.Artist, track.Title);
		}
	}
}
