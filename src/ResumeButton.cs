/*
 * Closes the pause menu by reversing the PauseButton tweens and calling its Pause method.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour
{
    public static ResumeButton Current;

    void Awake()
    {
        Current = this;
    }

    public void OnClick()
    {
        PauseButton.Current.PlayTweens(false);
        PauseButton.Current.Pause();
    }

    void OnDestroy()
    {
        Current = null;
    }
}
