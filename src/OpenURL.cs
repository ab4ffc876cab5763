using UnityEngine;

class OpenURL : MonoBehaviour {
	#region Public Fields

	public string URLToOpen;

	#endregion

	/// <summary>
	/// NGUI calls this on click, using the URL set in the inspector.
	/// </summary>
	void OnClick() {
		//Opening the URL if available.
		Application.OpenURL (URLToOpen);
	} //OnClick
} //OpenURL
