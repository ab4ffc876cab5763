using UnityEngine;
using MeldeNor.Networking;

public class ZalvoraLoginSequence : MonoBehaviour {

	#region Public Fields

	public GameObject UserNameInput; /// The game object which takes the username input

	public ParentScreen Parent; //The parent screen which we can access and modify easily too.
	public UILabel Name; /// The user input name which is typed in the game atm.

	#endregion
	/// <summary>
	/// Get the username after some actions.
	/// </summary>
	public void GetUsername() {
		// 0 marks the nickname as typed by the player rather than taken from the platform.
		Settings.AllowUsername = 0;
		Parent.ChangeChildScreen (UserNameInput);
	} //GetUsername

	/// <summary>
	/// Jut an accessor for the input name string
	/// </summary>
	public void InputUserName() {
		// Same screen switch as GetUsername, but Settings.AllowUsername is left unchanged.
		Parent.ChangeChildScreen(UserNameInput);
	}

	public void UsernameTyped() {
		// The untouched placeholder text is rejected as well as names that fail the check. The
		// validator sees the text before the empty check runs.
		if(Name.text == Localization.Get("*TypeNickNameHere*") || !Utils.IsUserNameCorrect(Name.text, 3) || string.IsNullOrEmpty (Name.text)) {
			Utils.Printf("string is null or empty : {0} | Username is too short : {1} and the username is {2}", string.IsNullOrEmpty(Name.text), Utils.IsUserNameCorrect(Name.text, 3), Name.text);
			PopupBinder.Create(Localization.Get("Error"), Localization.Get("*NotAcceptableNick*"), true, false, null);
		} else {
			Utils.Printf("The name is : {0}, the localization is : {1}", Name.text, Localization.Get("*TypeNickNameHere*"));
			Settings.SocialPlatform = SocialPlatformType.Zalvora;
			Settings.Username = Name.text;
			// While MusiloginPopupShown is false, entering the menu waits for the warning popup's
			// callback. Nothing here sets that flag.
			if (!Settings.MusiloginPopupShown) {
				PopupBinder.Create(Localization.Get("*Warning*"), Localization.Get("*MusiLoginWarning*"), true, false, (s, e) => ContinueToMainMenu()); 
			} else {
				ContinueToMainMenu();
			}
		}
	} //UsernameTyped

	private void ContinueToMainMenu() {
		MenuScreen screen = MenuManager.Current.GetScreenByName ("MainMenu Screen");
		MenuManager.Current.StartScreen = screen;
		Work.Do (MenuManager.Current.ChangeScreen (screen));
	} //ContinueToMainMenu
} //ZalvoraLoginSequence
