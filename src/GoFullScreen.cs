/*
 * Anchors the attached widget to a camera's edges with a one-pixel overshoot on every side, then
 * removes itself so this runs once.
 */
using UnityEngine;

[ExecuteInEditMode]
class GoFullScreen : MonoBehaviour {
	#region Public Fields

	public Camera CameraToUse;

	#endregion
	private void Start() {
		//Setting the anchors.
		var widget = GetComponent<UIWidget>();
		if (CameraToUse == null) {
			CameraToUse = UICamera.currentCamera;
		} //if

		// With no widget or no camera it returns early and stays attached.
		if (Utils.NullAny(widget, CameraToUse))
			return;

		widget.SetAnchor (CameraToUse.gameObject);
		// A relative value of 0 pins to the left or bottom edge and 1 to the right or top, while
		// an absolute value of -1 or +1 pushes each edge one pixel outward.
		widget.leftAnchor.absolute  = -1;
		widget.leftAnchor.relative  = 0f;
		widget.topAnchor.absolute   =  1;
		widget.topAnchor.relative   = 1f;
		widget.bottomAnchor.absolute  = -1;
		widget.bottomAnchor.relative  = 0f;
		widget.rightAnchor.absolute   =  1;
		widget.rightAnchor.relative   = 1f;
		widget.UpdateAnchors ();

		Destroy (this);
	}
}
