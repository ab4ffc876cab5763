/*
 * Restarts the game scene: it stops recording and music, disables the pause button's colliders,
 * and plays a black transition. It reloads Game once that transition finishes.
 */
using UnityEngine;

public class RestartButton : MonoBehaviour 
{
    public static RestartButton Current;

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
        AudioSourcePlus.Current.Stop();
        PauseButton.Current.SetColliders(false);
        IngameHatter.Current.Play(false);
        IngameHatter.Current.SetColor(Color.black);
        EventDelegate.Add(IngameHatter.Current.onFinished, HandleOnFinished);
    }

    private void HandleOnFinished()
    {
        // Unsubscribes before loading, so a later transition cannot trigger another reload.
        EventDelegate.Remove(IngameHatter.Current.onFinished, HandleOnFinished);

        movingscript.LoadScene(Scene.Game);
    }

}
