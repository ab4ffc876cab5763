/*
 * Plays the configured sound through the shared audio player on each click.
 */
using UnityEngine;

class OnClickPlaySound : MonoBehaviour {
	#region Public Fields
	public Sound SoundToPlay;
	#endregion

	void OnClick() {
		PlayAudio.Current.Play(SoundToPlay);
	}
}
