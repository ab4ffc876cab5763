using UnityEngine;
using System.Collections;
using System.Linq;
using MathHack;

/// <summary>
/// Music info object.
/// Script sits on the ScreenObject of the MusicInfoScreen. Has reference to anything you will need to change. Well done if you don't lose yourself with the magic numbers xD
/// </summary>
public class MusicInfoData : MonoBehaviour {

	#region Public Fields

	public UILabel Artist; //Artists component
	public UILabel Title; //Title you want to update
	public UILabel HotlistLabel; //The text under the image of a square with the hotlist position in it
	public GameObject HotlistObject; //The square itself with the number in the middle.

	public UILabel MaxScore; //The score for which you are registered atm.

	public UILabel[] Ranks; //Different positions in competition where you can be
	public UILabel[] Players; //The ranking you have in the player list atm

	public UILabel[] Scores; //The scores that are next to the users in the positions that they are.

	public TweenColor[] Backgrounds; //Backgrounds that should be colored differently as the player has different ranks

	public TweenTransform ProjectionTween; //Weirdly this is the position tween stuff. Don't know where is the tweener that tweens the position for the scores 
	public TweenPosition HighscoreElements; //Well, I believe this is the tween that tweens the position of the projection that is on this page atm.

	//The data about the following stuff should be looked into. Not that relevant but whatever.
	public GameObject HighscoreContainer;

	public static MusicInfoData Current;

	#endregion
	/// <summary>
	/// Both teardown paths read DiffSet.Current.Script, so DiffSet.Current must still exist when
	/// they run.
	/// </summary>
	void OnDestroy() {
		DiffSet.Current.Script.onCenter -= HandleOnDiffChange;
	} //OnDestroy

	void OnCloseFinished() {
		DiffSet.Current.Script.onCenter -= HandleOnDiffChange;
	} //OnCloseFinished

	/// <summary>
	/// Clearing MusicInfoLoaded makes the next OnEnable wait for a fresh load instead of reusing
	/// the previous one.
	/// </summary>
	public void OnDisable() {
		//When disabled, play the feedback animations reversed and removed the current data that we have.
		ProjectionTween.PlayReverse ();
		HighscoreElements.PlayReverse ();
		MusicData.Current.MusicInfoLoaded = false;
	}

	public void OnEnable() {
		//Wait for Enough information for us to actually visualte the stuff. :D 
		Work.Do (WaitForMusicData ());
	}

	/// <summary>
	/// Wait for the data that we need for this screen to show the user stuff. Should be called once anytime this screen is enabled.
	/// </summary>
	/// <returns>The music data.</returns>
	private IEnumerator WaitForMusicData() {
		//While we are waiting for the music info to be loaded
		while (!MusicData.Current.MusicInfoLoaded) {
			// Checked once per frame. Init runs a single time per enable.
			yield return null;
		}
		//While we are waiting for initialazation our object.
		Init ();
	} //WaitForMusicData

	/// <summary>
	/// Fills the screen with the loaded music info.
	/// </summary>
	public void Init() {
		// Resetting the flag means each load is consumed by one Init; a later call needs
		// MusicInfoLoaded set again.
		MusicData.Current.MusicInfoLoaded = false; //Setting the var for this object to false.
		if (MusicData.Current.MusicInfo == null) //If the music info doesn't exist, break.
			return;

		// The max score stays hidden until HandleOnDiffChange knows whether a score exists for the
		// difficulty.
		MaxScore.alpha = 0f; //Blending out the max score in the midle.

		//Changing the fand title on the whole screen.
		Artist.text = string.IsNullOrEmpty (MusicData.Current.Artist) ? Localization.Get ("*Unknown*") : MusicData.Current.Artist;
		Title.text = MusicData.Current.Title;

		//If we are having hotlist position, set the object etc.
		if (MusicData.Current.MusicInfo.HotListPosition > 0) {
			HotlistObject.SetActive (true);
			HotlistLabel.text = MusicData.Current.MusicInfo.HotListPosition.ToString ();
		} else {
			HotlistObject.SetActive (false);
		} //if_else

		HighscoreContainer.SetActive (true); //Activating the highscore if we are having it. 


		// Any exception in the slide-in is logged, and Init still goes on to set up the difficulty
		// list.
		try
		{
			// The container is moved left by its sprite width, then slid back to x = 0 by
			// HighscoreElements.
			float delta;
			//Getting the locacl size of the highscore container according to the stuff that we are having.
			delta = HighscoreContainer.transform.GetComponent<UISprite> ().localSize.x;
			//We move the highscore container to the side so that we can have the container in animation.
			Utils.SetPosition (HighscoreContainer.transform, (delta * -1f), 0f, 0f);

			//Only moving things on the x-axis since. We know that the element on the container should move to 0 on the x axis, but I have no idea
			//why the hell do we need to animate the whole container. Might be that they look broken when the animations are reversed since they open in oposite direction I'm not sure.
			HighscoreElements.from.x = HighscoreContainer.transform.position.x;
			// from.x reads the x position set just above, so the offset must be applied before
			// this.
			HighscoreElements.to.x = 0f;

			//Animate the element.
			ProjectionTween.PlayForward ();
			HighscoreElements.PlayForward ();

		} catch(System.Exception) {
			Debug.LogErrorFormat ("Highscorecontainer is null : {0}", HighscoreContainer == null);
		} //try

		// The difficulty set may not exist yet, so this wait runs as separate work.
		Work.Do (InitDiffSet ());
	} //Init

	/// <summary>
	/// Waits for the pages to initializate the difficulty level of the object, and then calls the HandleOnDiffChange method.
	/// </summary>
	/// <returns>The diff set.</returns>
	private IEnumerator InitDiffSet() {
		// Polls once per frame until a difficulty set exists.
		while (DiffSet.Current == null) {
			yield return null;
		}

		// A failed subscription is only logged. The current difficulty is still shown by the
		// direct call after the try.
		try
		{
			//Listening to difficulty changes.
			DiffSet.Current.Script.onCenter += HandleOnDiffChange;
		} catch {
			Debug.LogErrorFormat ("Diffset.Current is null : {0}", DiffSet.Current == null);
		} //try
		//Showing the data for the current difficulty
		HandleOnDiffChange();
	} //InitDiffSet

	/// <summary>
	/// The optional GameObject lets this both match onCenter and be called with no argument. The
	/// argument is not read.
	/// </summary>
	private void HandleOnDiffChange(GameObject myGameObject = null) {
		//Whether the max score should be shown.
		var showMaxScore = true;

		// The label always gets its prefix. The score is appended only when it is above 0;
		// otherwise the label is hidden through alpha.
		MaxScore.text = Localization.Get ("*MaxScore*") + ": ";

		// A difficulty outside these three leaves showMaxScore true and the player list unchanged,
		// so only the prefix is shown.
		switch (DifficultyLevel.CurrentDifficulty) {
		case Difficulty.Easy:
			//If we know the normal score of this stuff, give me just the normal score. Normal score is the total score I'm assuming
			if (MusicData.Current.Track.EasyNormScore > 0)
				MaxScore.text += MusicData.Current.Track.EasyNormScore.ToString();
			else
				showMaxScore = false;
			//Setting up our list of the player with data from the server.
			if (MusicData.Current.MusicInfo != null)
				SetPlayerList (MusicData.Current.MusicInfo.PlayerListEasy);
			break;
		case Difficulty.Normal:
			//If we know the normal score of this stuff, give me just the normal score. Normal score is the total score I'm assuming
			if (MusicData.Current.Track.NormalNormScore > 0)
				MaxScore.text += MusicData.Current.Track.NormalNormScore.ToString();
			else
				showMaxScore = false;
			//Showing me the player list
			if (MusicData.Current.MusicInfo != null)
				SetPlayerList (MusicData.Current.MusicInfo.PlayerListNormal);
			break;
		case Difficulty.Hard:
			//If we know the normal score of this stuff, give me just the normal score. Normal score is the total score I'm assuming
			if (MusicData.Current.Track.HardNormScore > 0)
				MaxScore.text += MusicData.Current.Track.HardNormScore.ToString();
			else
				showMaxScore = false;
			//Showing me the player list.
			if (MusicData.Current.MusicInfo != null)
				SetPlayerList (MusicData.Current.MusicInfo.PlayerListHard);
			break;
		} //DifficultyLevel.CurrentDifficulty
		MaxScore.alpha = showMaxScore ? 1f : 0f;
	} //HandleOnDiffChange

	/// <summary>
	/// Method that should be called whenever one wants to set the player list.
	/// </summary>
	/// <param name="players">Players that should be in the information screen.</param>
	private void SetPlayerList(MusicInfoPlayer[] players) {
		//Gettingn the current difficulty level
		int diffLevel = (int)DifficultyLevel.CurrentDifficulty;
		//Getting the player
		int ownPlayer = getOwnPlayer(players, MusicData.Current.MusicInfo.PlayerScore[diffLevel]);
		// ownPlayer is -1 when the local user is not in the list.
		bool ownPlayerFound = ownPlayer >= 0;

		//For each of ranks.
		for (int i = 0; i < Ranks.Length; ++i) {
			//If we have own player found, set the text of the game object. Remember that ranks are just UI elements.
			if (ownPlayerFound) {
				// Rows count from the player's server position. With position 12 at index 2, row 0
				// shows "10.", row 2 "12." and row 4 "14.".
				Ranks [i].text = SafeConvert.ToString(MusicData.Current.MusicInfo.Positions [diffLevel] + (i - ownPlayer)) + ".";
			} else {
				// Without the local user, the rows simply show 1., 2., 3. and so on.
				Ranks[i].text = SafeConvert.ToString(i + 1) + ".";
			} //if_else

			//Getting the background of the badge to be reverse playable.
			Backgrounds[i].PlayReverse();

			//Telling the players from the server who are in the score what are their names.
			Players[i].text = string.IsNullOrEmpty(players[i].Name) ? "-" : players[i].Name;
			//Word magii with the setting the point value. Should have a formatted string.
			Scores[i].text = players[i].Score == 0 ? "-" : players[i].Score.ToString();
		} //forloop

		// Highlighting happens only when the player was found and their row has a background.
		if (!ownPlayerFound || Backgrounds[ownPlayer] == null)
			return;

		//Highlighting the background of the own player.
		Backgrounds[ownPlayer].PlayForward();
	} //SetPlayerList

	/// <summary>
	/// Matching is by Id against the local user. The first match wins, and -1 means none.
	/// </summary>
	private int getOwnPlayer(MusicInfoPlayer[] players, int ownScore) {
		var result = -1;
		for (int i = 0; i < players.Length; ++i) {
			//If we find the id of the local user in the list, then set the index.
			if (players [i].Id == MusiLocalUser.LocalUser.id) {
				result = i;
				break;
			} //if
		} //forloop

		return result;
	} //getOwnPlayer
}
