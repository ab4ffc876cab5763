/*
 * Leaves a game for the main menu: on click it stops recording, resets time scale and audio, and
 * plays a white transition. The menu scene loads only when that transition reports it has
 * finished.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
    public static QuitButton Current;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    void OnClick()
    {
		EveryplayController.Instance.StopRecording ();
        // Time scale is put back to normal before the menu loads.
        Time.timeScale = 1.0f;
        PlayAudio.Current.Play(Sound.ClickSound);
        IngameHatter.Current.SetColor(Color.white);
        IngameHatter.Current.Play(false);
        AudioSourcePlus.Current.Stop();
        EventDelegate.Add(IngameHatter.Current.onFinished, HandleOnFinished);
    }

    private void HandleOnFinished()
    {
        // Unsubscribes first, so this handler does not run again the next time the transition
        // finishes.
        EventDelegate.Remove(IngameHatter.Current.onFinished, HandleOnFinished);

        movingscript.LoadScene(Scene.Menu);
    }
}
