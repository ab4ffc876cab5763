/*
 * Shows a seasonal popup in one of two layouts, fades it in, then plays its scale tweens. Closing
 * runs the scales backwards, then the fade, then destroys the popup. Init must run first, because
 * it registers the fade handler that starts the scale-in. It also switches the perspective camera
 * on, and DestroyScreen switches it off again.
 */
using UnityEngine;

public class ChristmasPopup : MonoBehaviour {
	#region Public Fields

	public TweenAlpha Fader;
	public TweenScale[] Scalers;

	public UILabel Date;
	public UILabel Title;

	public GameObject GiftBox;
	public GameObject GiftShip;

	#endregion
	public void Init(bool gift) {
		MenuManagerExtend.Current.PerspectiveCamera.gameObject.SetActive (true);
		EventDelegate.Add (Fader.onFinished, delegate {
			Animate(true);
		});

		if (gift) {
			GiftBox.SetActive (false);
			GiftShip.SetActive (true);

			var particles = GiftShip.GetComponentsInChildren<ParticleSystem> ();
			if (particles != null) {
				for (int i = 0; i < particles.Length; ++i) {
					// Each particle renderer gets its own copy of its material, so raising the
					// render queue to 4000 leaves the shared material unchanged.
					Material ex = Object.Instantiate(particles [i].GetComponent<Renderer> ().material);
					ex.renderQueue = 4000;
					particles[i].GetComponent<Renderer> ().material = ex;
				} //forloop
			} //if

			Title.text = string.Empty;
			Date.text = Localization.Get("*Xmas*");
		} else {
			GiftShip.SetActive (false);
			GiftBox.SetActive (true);

			Title.text = Localization.Get ("*GetReady*");
			Date.text = Localization.Get ("*December*").ToUpper () + " 24-26";
		} //if_else

		// The popup is moved to this fixed offset before the fade starts.
		transform.localPosition = new Vector3 (-3200f, 3200f, 0f);
		Fader.PlayForward ();
	} //Init

	private void Animate(bool forward) {
		for (int i = 0; i < Scalers.Length; ++i) {
			Scalers[i].Play(forward);
		} //forloop
	} //Animate

	public void CloseWindow() {
		EventDelegate.Add(Fader.onFinished, DestroyScreen);
		if (Scalers != null && Scalers.Length > 0) {
			// The fade-out waits on the first scaler alone, not on all of them.
			EventDelegate.Add(Scalers [0].onFinished, delegate {
				Fader.PlayReverse();
			});
			Animate (false);
		} else {
			Fader.PlayReverse ();
		}
	} //CloseWindow

	private void DestroyScreen() {
		MenuManagerExtend.Current.PerspectiveCamera.gameObject.SetActive (false);
		GameObject.Destroy (gameObject);
	} //DestroyScreen
}
