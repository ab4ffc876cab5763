using UnityEngine;

class TransferOnPress : MonoBehaviour {
	#region Public Fields

	/// <summary>
	/// The game object that should be taking the callbacks
	/// </summary>
	public GameObject Target;

	#endregion

	private void OnPress(bool pressed) {
		// Forwards NGUI press events to Target. DontRequireReceiver avoids an error when Target
		// has no OnPress handler.
		if (Target != null)
			Target.SendMessage ("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	} //OnPress
} //TransferOnPress
