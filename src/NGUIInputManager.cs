using UnityEngine;

class NGUIInputManager : MonoBehaviour {
	#region Private Fields

	/// <summary>
	/// The last instance to wake becomes Current.
	/// </summary>
	private static NGUIInputManager Current;   //Access to the object

	#endregion
	#region Instance Methods

	void Awake() {
		Current = this;
	}

	void OnDestroy() {
		Current = null;
	}

	#endregion

	#region Static Methods

	/// <summary>
	/// Should enable the stuff from the cameras which will in a hopefully near future actually make input ahppen.
	/// </summary>
	public static bool EnableInput() {
		// Returns false when no manager exists, in which case nothing was toggled.
		bool ret = Current != null;

		if (Current != null)
			Current.SetCameras (true);
		return ret;
	} //EnableInput

	/// <summary>
	/// Should disable the stuff from the cameras which will in a hopefully near future actually make input happen.
	/// </summary>
	public static bool DisableInput() {
		bool ret = Current != null;

		if (Current != null)
			Current.SetCameras (false);
		return ret;
	} //DisableInput

	private void SetCameras(bool enabled) {
		Utils.Printf ("UICameras {0}", enabled ? "enabled" : "disabled");

		// Toggles every active UICamera in the scene. Inactive objects are not returned, so their
		// cameras keep their state.
		var cameras = FindObjectsOfType<UICamera>();
		foreach (var cam in cameras) {
			cam.enabled = enabled;
		} //forloop
	} //SetCameras

	#endregion
}
