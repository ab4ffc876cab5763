using UnityEngine;

/// <summary>
/// End-screen button that offers the run's recording for sharing. EndGameScreenManager enables it
/// when recording is supported.
/// </summary>
internal class EndGameEveryPlayShareScript : MonoBehaviour
{
	void OnClick()
	{
		PlayAudio.Current.Play(Sound.ClickSound);
		EveryplayController.Instance.StopRecording();
		Everyplay.ShowSharingModal();
	}
}
