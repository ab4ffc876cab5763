/*
 * A popup that blocks menu input while shown. Closing marks it as shown and fades it out, then
 * unblocks input, fires the popup manager's finished callback and destroys itself.
 */
using UnityEngine;

class PopupFacebookLike : MonoBehaviour {
	public TweenAlpha Fader;

	public void CloseButtonClicked() {
		Settings.LikeScreenShown = true;

		EventDelegate.Add(Fader.onFinished, OnWindowClosed, true);
		Fader.Play(false);
	}

	public void Initialize() {
		Utils.SetLocalPosition(transform, float.NaN, float.NaN, -100f);
		MenuManager.Current.BlockInput(true);
	}

	private void OnWindowClosed() {
		MenuManager.Current.BlockInput(false);
		EventDelegate.Execute(PopupScreenManager.Current.OnFinished);
		GameObject.Destroy(gameObject);
	}

	public void LikeButtonClicked() {
		Application.OpenURL ("https://m.facebook.com/meldenorltd");
		// Opens the page and reports the like, then closes the same way as the close button.
		WebService.SendFacebookLike ();
		CloseButtonClicked();
	}
}
