using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Silences the game while an ad plays. Every unmuted AudioSource (the effects emitter of PlayAudio,
/// the menu music, the song) is muted, and exactly those are unmuted again, so the player's sound
/// settings are never touched. Both calls may repeat.
/// </summary>
internal static class AdExtensions
{
	static readonly List<AudioSource> _muted = new List<AudioSource>();

	public static void DisableSound()
	{
		foreach (var source in Object.FindObjectsOfType<AudioSource>()) {
			if (!source.mute) {
				source.mute = true;
				_muted.Add(source);
			}
		}
	}

	public static void EnableSound()
	{
		foreach (var source in _muted) {
			if (source != null) {
				source.mute = false;
			}
		}
		_muted.Clear();
	}
}
