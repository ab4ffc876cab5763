/*
 * On click, sets the chosen social platform and moves to the main menu, which also becomes the
 * start screen.
 */
using UnityEngine;

public class SelectPlatformButton : MonoBehaviour {
	#region Public Fields

	public int PlatformId;

	#endregion

	void Awake() {
		// A button with platform id 2 is hidden at startup.
		if (PlatformId == 2) {
			gameObject.SetActive (false);
		}
	}

	void OnClick() {
		Settings.SocialPlatform = (SocialPlatformType)PlatformId;
		// For id 4, while the warning has not yet been shown, the menu change waits for the
		// popup's callback.
		if (!Settings.MusiloginPopupShown && PlatformId == 4) {
			PopupBinder.Create(Localization.Get("*Warning*"), Localization.Get("*MusiLoginWarning*"), true, false, (s, e) => ContinueToMainMenu()); 
		} else {
			ContinueToMainMenu();
		}
	} //OnClick

	void ContinueToMainMenu() {
		MenuScreen screen = MenuManager.Current.GetScreenByName("MainMenu Screen");
		MenuManager.Current.StartScreen = screen;
		Work.Do (MenuManager.Current.ChangeScreen (screen));
	} //ContinueToMainMenu
} //SelectPlatformButton
