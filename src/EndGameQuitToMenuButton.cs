/*
 * Returns to the menu scene from the end-game screen after stopping recording, requesting a video
 * ad and stopping audio; it leaves the menu's open flags as they are.
 */
using MeldeNor.Advertisement;
using MeldeNor.Logic;
using MeldeNor.Networking;
using UnityEngine;

public class EndGameQuitToMenuButton : MonoBehaviour
{
    private static AdManager.AdCallback _noCall = delegate(AdResult res) { };

    private void OnClick()
    {
        EveryplayController.Instance.StopRecording();
        if (EndGameScreenManager.Current.EndGameColliderLock && NetworkController.Current.Status == NetworkStatus.Online)
            return;
        // Offline, the player may leave before the end screen finishes; only online play waits for
        // EndGameFinished.
        if (!EndGameScreenManager.Current.EndGameFinished && NetworkController.Current.Status == NetworkStatus.Online)
            return;

        Quit();
    }

    private void Quit()
    {
		AdManager.Current.ShowAd(AdType.Video, 75, _noCall);
        AudioSourcePlus.Current.Stop();

        movingscript.LoadScene(Scene.Menu);
    }
}
