/*
 * Reloads the game scene from the end screen, and hides itself the first time the tutorial-quest
 * flag is found unset.
 */
using MeldeNor.Logic;
using MeldeNor.Networking;
using UnityEngine;

public class EndGameRestartButton : MonoBehaviour
{
    private void Start()
    {
        // On the first run with the flag unset, the flag is set and the button hidden, so only
        // later end screens offer a restart.
        if (!Settings.Tutorial.TutorialQuest)
        {
            Settings.Tutorial.TutorialQuest = true;
            gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        EveryplayController.Instance.StopRecording();
        // Any collider lock blocks a restart, online or offline.
        if (EndGameScreenManager.Current.EndGameColliderLock)
            return;
        if (!EndGameScreenManager.Current.EndGameFinished && NetworkController.Current.Status == NetworkStatus.Online)
            return;

        Restart();
    }

    private void Restart()
    {
        AudioSourcePlus.Current.Stop();
        movingscript.LoadScene(Scene.Game);
    }
}
