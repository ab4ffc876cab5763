/*
 * While the object is pressed, repeats its sound every half second at its own volume. On release
 * it restores the sound-effects volume and mute setting and stops the loop.
 */
using UnityEngine;
using System.Collections;

class OnPressPlaySound : MonoBehaviour {
	#region Public Fields

	public Sound SoundToPlay;
	[Range(0f, 1f)]
	public float Volume = 1f;

	#endregion

	#region Private Fields

	private Work _playSoundWork;

	#endregion

	private void OnPress(bool pressed) {
		if (pressed) {
			// Any running loop is cancelled first, so two presses never stack.
			if (_playSoundWork != null)
				_playSoundWork.Cancel();

			PlayAudio.Current.SoundEmitter.mute = false;
			PlayAudio.Current.SoundEmitter.volume = Volume;
			_playSoundWork = Work.Do (PlaySound ());
		} else {
			PlayAudio.Current.SoundEmitter.volume = Settings.SoundEffectsVolume;
			PlayAudio.Current.SoundEmitter.mute = !Settings.SoundEnabled;

			_playSoundWork.Cancel ();
			_playSoundWork = null;
		} //if_else
	} //OnPress

	private System.Collections.IEnumerator PlaySound() {
		//Playing the sound repeatedly while the button is pressed.

		while (true) {
			PlayAudio.Current.Play(SoundToPlay, Volume);
			// The loop ends only through Cancel, on release or on a new press.
			yield return Work.Delay(.5f);
		}
	} //PlaySound
} //OnPressPlaySound
