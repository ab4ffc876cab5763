using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of Everyplay: records the run while this component is enabled and the device
/// can record, and hands the result's details to the recording.
/// </summary>
internal class EveryplayController : MonoBehaviour
{
	public static EveryplayController Instance;

	/// <summary>
	/// Server id of the last uploaded game, the one the recording shows.
	/// </summary>
	public string LastGameId;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void StartRecording()
	{
		if (enabled && Everyplay.IsRecordingSupported()) {
			Everyplay.StartRecording();
		}
	}

	public void StopRecording()
	{
		if (Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}
	}

	public void PauseRecording()
	{
		if (Everyplay.IsRecording()) {
			Everyplay.PauseRecording();
		}
	}

	public void ResumeRecording()
	{
		if (Everyplay.IsRecording()) {
			Everyplay.ResumeRecording();
		}
	}

	public void ShowEveryplay()
	{
		Everyplay.Show();
	}

	public void SetMetadata(int score, string gameId, string rank, string title, string difficulty, string artist)
	{
		Everyplay.SetMetadata(new Dictionary<string, object> {
			{ "score", score },
			{ "game_id", gameId },
			{ "rank", rank },
			{ "song", title },
			{ "difficulty", difficulty },
			{ "artist", artist }
		});
	}
}
