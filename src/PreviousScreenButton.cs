/*
 * Plays the back sound and runs a Work job that switches MenuManager to its previous screen.
 */
using UnityEngine;

class PreviousScreenButton : MonoBehaviour
{
    public bool FallBackToMenu;

    public void OnClick()
    {
        PlayAudio.Current.Play(Sound.BackSound);
        Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.PreviousScreen, true));
    }
}
