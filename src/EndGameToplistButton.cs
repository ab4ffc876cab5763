/*
 * Opens the toplist from the finished end screen: it stops recording, requests a video ad, sets
 * the toplist flag and forwards the click to QuitButton.Current.
 */
using MeldeNor.Advertisement;
using MeldeNor.Logic;
using UnityEngine;

class EndGameToplistButton : MonoBehaviour
{
    private static AdManager.AdCallback _noCall = delegate(AdResult res) { };

    private void OnClick()
    {
        if (!EndGameScreenManager.Current.EndGameFinished)
            return;

        EveryplayController.Instance.StopRecording();
		AdManager.Current.ShowAd(AdType.Video, 40, _noCall);

        MenuManagerExtend.OpenToplist = true;
        QuitButton.Current.SendMessage("OnClick");
    }
}
