using UnityEngine;
using System.Collections;
using MeldeNor.Networking;

/// <summary>
/// Class to represent the indicator of player position among the competitors. Provides competition and difficulty level info to the user. 
/// </summary>
public class IngamePositionIndicator : MonoBehaviour {

	#region Public Fields

	public UILabel PositionLabel; //The widget in which we will be showing the user his/her/it's(not too sure) possition
	public float InvokeInterval; //How often should we invoke the particular update

	public TweenAlpha Tweener; //The tweener object that will be reset and changed interval.
	public TweenScale Scaler; //Tweener to animate the score key change

	public static IngamePositionIndicator Current; //Gettable and settable object creation of this object globally.

	#endregion

	#region Private Fields

	private IngamePositionData[] _ingameFeedback;

	private Work _getServerData;

	private System.Action _networkCallback;

	private int _lastI; //Which index in the feedback list was shown at the last update

	#endregion

	public void OnDestroy() {
		Current = null;
		NetworkController.RemoveMethod (_networkCallback);

		if (_getServerData != null) {
			_getServerData.Cancel ();
		}
	}

	/// <summary>
	/// Current is set for global access. The server subscription happens only when
	/// Settings.Tutorial.TutorialQuest is set; otherwise _ingameFeedback stays null and
	/// RecalculatePlace does nothing.
	/// </summary>
	void Awake() {
		Current = this;

		if (Settings.Tutorial.TutorialQuest) {
			_networkCallback = NetworkController.SubsribeMethod(NetworkStatus.Online, Callback, true);
		}
	}

	/// <summary>
	/// Just some methods to delegate the work to setupt up
	/// </summary>
	private void Callback() {
		_getServerData = Work.Do (Setup ());
	} //Callback

	/// <summary>
	/// Where the actual work basically begins after some delegation
	/// </summary>
	/// <returns>Enumeration of things we wanna do. Returns them one at a time</returns>
	private IEnumerator Setup() {
		// Polls once per frame until the track has a database id, because the feedback lookup
		// below is keyed on the track.
		while (string.IsNullOrEmpty (MusicData.Current.Track.DatabaseId)) {
			yield return null;
		}

		// A track that was not found ends setup here, so no feedback is loaded and the indicator
		// stays hidden.
		if (!MusicData.Current.Track.Found) {
			yield break;
		}

		//Wait for the feedback end retrieval of the ingame feedback
		var feedbackWork = Cache3.GetIngameFeedback (MusicData.Current.Track, (int)DifficultyLevel.CurrentDifficulty);
		yield return feedbackWork;

		//If we have more than 1 feedback entry, start showing them.
		if (feedbackWork.Status == WorkStatus.RanToCompletion && feedbackWork.Result != null && feedbackWork.Result.Length > 1) {
			_ingameFeedback = feedbackWork.Result;
			Tweener.PlayForward ();
		}

		// Clearing the handle marks setup as done, so there is no running work left to cancel.
		_getServerData = null;
	} //Setup

	/// <summary>
	/// Simple method to reclaculate our place 
	/// </summary>
	public void RecalculatePlace() {
		//If the ingame feedback exists
		if (_ingameFeedback != null) {
			//Get the current percentage -> maybe this should only be called once
			var percant = ScoreManager.Current.CurrentPercentage;

			//Find the first thing lower in the array -> maybe this should be done ones too
			var i = 0;
			// Entries are scanned in order, so they are expected in descending Percentage. i
			// becomes the first entry at or below the current percentage. For example, {90, 60,
			// 30} with a current 70 gives i = 1.
			while (_ingameFeedback [i].Percentage > percant)
            {
				++i;
			}

            // The label and scale animation change only when the index moves, not on every
            // recalculation.
            if (_lastI != i)
            {
                //Animat if necessary
                    Scaler.Play();

                //Set the new value as last value
                _lastI = i;

                //Changing the Name of the user for the position obtained
                PositionLabel.text = _ingameFeedback[i].Key;
            }
		}
	} //Recalculate place

} //class PositionIndicator
