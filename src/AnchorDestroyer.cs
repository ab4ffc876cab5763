/*
 * Waits FrameDelay frames, destroys the Target anchor, then destroys itself; with no Target, only
 * itself is removed.
 */
using UnityEngine;
using System.Collections;

public class AnchorDestroyer : MonoBehaviour {
	#region Public Fields

	public UIAnchor Target;
	public int FrameDelay = 1;

	#endregion

	void Start() {
		Work.Do (Destroy ());
	} //Start

	private IEnumerator Destroy() {
		if (Target != null) {
			for (int i = 0; i < FrameDelay; ++i) {
				// A FrameDelay of zero or less skips waiting.
				yield return null;
			} //forloop
			Destroy (Target);
		} //if

		Destroy (this);
	} //Destroy
} //AnchorDestroyer
