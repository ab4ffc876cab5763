using UnityEngine;

/// <summary>
/// End-screen button that plays back the run's recording. EndGameScreenManager enables it when
/// recording is supported.
/// </summary>
internal class EndGameEveryPlayWatchReplayScript : MonoBehaviour
{
	void OnClick()
	{
		PlayAudio.Current.Play(Sound.ClickSound);
		EveryplayController.Instance.StopRecording();
		Everyplay.PlayLastRecording();
	}
}
