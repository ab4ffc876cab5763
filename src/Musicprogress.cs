/*
 * Shows loading progress for the music data. Once loading is complete, it builds the track
 * projection under Shadow and requests an interstitial ad. OnScreenOpen either disables the start
 * button and starts the per-frame Update loop, or shows the projection at once when progress is
 * already full. OnScreenClose destroys that projection.
 */
using UnityEngine;
using MeldeNor.Advertisement;

public class MusicProgress : MonoBehaviour {
	#region Public Fields

	public GameObject IndicatorObject;
	public GameObject Shadow;
	public UISprite ProgressFill;
	public TweenAlpha ProgressTween1;
	public TweenScale ProgressTween2;
	public UILabel ProgressLabel;

	public StartGameButton StartButton;

	#endregion

	#region MonoBehaviour

	public void OnScreenOpen() {
		if (MusicData.Current.Progress < 1f)
		{
			StartButton.Disable ();

			IndicatorObject.SetActive(true);
			Utils.ActuallyResetToBeginning(ProgressTween1, true);
			Utils.ActuallyResetToBeginning(ProgressTween2, true);

			// Update runs only while this is enabled, and it switches itself off when progress
			// reaches 1.
			enabled = true;
		}
		else
		{
			IndicatorObject.SetActive(false);
			ShowProjection();
		} //if_else
		
	} //OnScreenOpen

	public void OnScreenClose() {
		if (Projection2.Current.CurrentProjection == null)
			return;

		GameObject.Destroy (Projection2.Current.CurrentProjection);
	} //OnScreenClose

	private void Update() {
		var progress = MusicData.Current.Progress;
		ProgressFill.fillAmount = progress;
		// For example, a progress of 0.456 shows as 46%.
		ProgressLabel.text = Mathf.RoundToInt(progress * 100f) + "%";

		if (MusicData.Current.Progress == 1f) {
			enabled = false;
			// ShowProjection runs when the alpha tween finishes, not straight away.
			ProgressTween1.AddOnFinished(ShowProjection);
			StartGameButton.Current.Enable();
			ProgressTween1.PlayForward();
			ProgressTween2.PlayForward();
		}
	} //Update

	#endregion

	#region Private Methods

	private void ShowProjection() {
		// Nothing is built and no ad is shown while the screen is inactive.
		if (!this.gameObject.activeInHierarchy)
			return;

		//Creating the projection
		Projection2.Current.GetProjectionFromTrackData ();
		Projection2.Current.DrawProjection (Vector3.zero, false);
		// The projection is placed under Shadow, scaled to 0.7 there, then centred on x.
		Projection2.Current.CurrentProjection.transform.SetParent(Shadow.transform);
		Projection2.Current.CurrentProjection.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);

		Utils.SetLocalPosition (Projection2.Current.CurrentProjection.transform, 0f, float.NaN, float.NaN);

		//One can always show ads :D
		AdManager.Current.ShowAd(AdType.Interstitial, 0, null, 0f, true, true);
	} //ShowProjection

	#endregion
} //MusicProgress
