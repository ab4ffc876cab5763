/*
 * Leaves the end-game screen for the menu with the picker opened, after requesting an interstitial
 * ad and stopping audio. A click is refused until the screen is finished, or while it is locked
 * and online.
 */
using MeldeNor.Advertisement;
using MeldeNor.Logic;
using MeldeNor.Networking;
using UnityEngine;

public class EndGameQuitButton : MonoBehaviour
{
    private static AdManager.AdCallback _noCall = delegate(AdResult res) { };

    private void OnClick()
    {
        // Recording is stopped even when the click is then refused.
        EveryplayController.Instance.StopRecording();
        if (EndGameScreenManager.Current.EndGameColliderLock && NetworkController.Current.Status == NetworkStatus.Online)
            return;
        if (!EndGameScreenManager.Current.EndGameFinished)
            return;

        Quit();
    }

    private void Quit()
    {
		AdManager.Current.ShowAd(AdType.Interstitial, 40, _noCall);
        AudioSourcePlus.Current.Stop();

        MenuManagerExtend.OpenStore = false;
        MenuManagerExtend.OpenToplist = false;
        MenuManagerExtend.OpenPicker = true;

        movingscript.LoadScene(Scene.Menu);
    }
}
