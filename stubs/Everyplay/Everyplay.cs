// Stand-in for the Everyplay SDK: keeps recording state and metadata; ready-for-recording is reported to each new subscriber.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	static ReadyForRecordingDelegate readyForRecording;
	static bool recording;
	static bool paused;
	static bool hasRecording;

	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();

	public static event ReadyForRecordingDelegate ReadyForRecording
	{
		add {
			readyForRecording += value;
			if (value != null)
				value(true);
		}
		remove { readyForRecording -= value; }
	}

	/// <summary>
	/// Both are always true here, while the real SDK reports whether the device supports them.
	/// </summary>
	public static bool IsSupported() { return true; }
	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static bool IsPaused() { return paused; }

	public static void StartRecording()
	{
		recording = true;
		paused = false;
		Metadata.Clear();
	}

	public static void StopRecording()
	{
		if (recording)
			hasRecording = true;
		recording = false;
		paused = false;
	}

	public static void PauseRecording() { paused = recording; }
	public static void ResumeRecording() { paused = false; }

	public static void SetMetadata(string key, object value) { Metadata[key] = value; }

	public static void SetMetadata(Dictionary<string, object> values)
	{
		foreach (KeyValuePair<string, object> pair in values)
			Metadata[pair.Key] = pair.Value;
	}

	/// <summary>
	/// This only logs, while the real SDK opens its player.
	/// </summary>
	public static void PlayLastRecording() { Debug.Log(hasRecording ? "Everyplay: playing the last recording" : "Everyplay: no recording to play"); }
	public static void ShowSharingModal() { Debug.Log("Everyplay: sharing modal shown"); }
	public static void Show() { Debug.Log("Everyplay: hub shown"); }
}
