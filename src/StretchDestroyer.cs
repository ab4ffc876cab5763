using UnityEngine;

public class StretchDestroyer : MonoBehaviour {
	#region Public Fields
	public int delay;
	public UIStretch Stretch;
	#endregion

	void Start() {
	}

	void Update() {
		//Remove the position force after some amount of time.
		delay -= 1;
		if (delay < 1) {
			Destroy (Stretch);
			Destroy (this);
		} //if
	} //Update
} //StretchDestroyer
