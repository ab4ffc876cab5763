/*
 * Marks five tutorial flags as done when the skip button is pressed. In the menu it refreshes
 * currencies and re-enters the active screen; elsewhere it loads the menu. In both cases it then
 * asks Cache3 for the active quest.
 */
using UnityEngine;

class SkipTutorialButton : MonoBehaviour
{
    public void SkipTutorialButtonClicked()
    {
        Settings.Tutorial.FirstStartup = true;
        Settings.Tutorial.Highscore = true;
        Settings.Tutorial.MediaPickerMusic = true;
        Settings.Tutorial.MusicTitleFix = true;
        Settings.Tutorial.TutorialQuest = true;

        if (movingscript.CurrentLevel == Scene.Menu)
        {
            if (MainMenuCurrencies.Current != null)
                MainMenuCurrencies.Current.ForceRecheck();
            
            // Changing to the screen that is already active re-runs its change coroutine with the
            // new tutorial flags in place.
            Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.ActiveScreen), true);
        }
        else
        {
            movingscript.LoadScene(Scene.Menu);
        }

        Cache3.GetActiveQuest();
    }
}
