using UnityEngine;
using MeldeNor.Networking;

public class FacebookLoginSequence : MonoBehaviour {
	#region Public Fields

	/// <summary>
	/// The ask permission game object which is supposed to come into view after the default menu.
	/// </summary>
	public GameObject AskPermission; /// The username input game object
	public GameObject UserNameInput; 	/// The game object where should we be able to type email into.
	public GameObject TypeEmail; 	/// The wait for connection screen game object supposed to come into view.
	public GameObject WaitForConnectionScreen;


	public ParentScreen Parent; /// The parents which should allow switching between different sub stuff making things easier. Need to add the things up there.

	public UILabel Email; 	/// The email label when it is shown
	public UILabel Name; /// The name that the user should provide.

	#endregion

	void Awake() {
	}

	/// <summary>
	/// Get the username after some actions.
	/// </summary>
	public void GetUsername() {
		// 0 records that the player types a nickname; AllowUsername stores 1 instead.
		Settings.AllowUsername = 0;
		Parent.ChangeChildScreen (UserNameInput);
	} //GetUsername

	public void AskForNamePermission() {
		Parent.ChangeChildScreen (AskPermission);
	} //AskForNamePermission

	public void UsernameTyped() {
		// Empty text is rejected before the validator runs. The validator is given 3 alongside the
		// name.
		if (string.IsNullOrEmpty(Name.text) || !Utils.IsUserNameCorrect (Name.text, 3)) {
			PopupBinder.Create("Please provide a nickname", "You must enter a nickname to continue", true, false, null);
		} else {
			// Platform and nickname are saved only once the nickname is accepted.
			Settings.SocialPlatform = SocialPlatformType.Facebook;
			Settings.Username = Name.text;
			ContinueToMainMenu();
		}
	} //UsernameTyped

	public void AllowUsername() {
		Settings.AllowUsername = 1;
		Settings.SocialPlatform = SocialPlatformType.Facebook;
		ContinueToMainMenu();
	} //AllowUsername

	/// <summary>
	/// Conditional means calls to EmailTyped are removed at compile time unless CLOSED_BETA is
	/// defined. The body still has to compile.
	/// </summary>
	[System.Diagnostics.Conditional("CLOSED_BETA")]
	public void EmailTyped() {
		//If we are saying that we have not chosen anything
		if (Settings.SocialPlatform == SocialPlatformType.NotYet) {
			Settings.SocialPlatform = SocialPlatformType.Facebook;
		} else {
			Settings.SocialPlatform = SocialPlatformType.NotYet;
			Settings.SocialPlatform = SocialPlatformType.Facebook;
		}

		Parent.ChangeChildScreen (WaitForConnectionScreen);
	} //EmailTyped

	/// <summary>
	/// Only the Online and Blocked statuses are handled. Any other status leaves the current screen
	/// as it is.
	/// </summary>
	public void LoginSuccessful() {
		if (NetworkController.Current.Status == NetworkStatus.Online) {
			ContinueToMainMenu();
		} else if (NetworkController.Current.Status == NetworkStatus.Blocked) {
			PopupBinder.Create("Wrong key", "The key you provided is not allowed for registration", true, false, null);
			// Back returns to whichever child screen was shown before this one.
			Parent.Back();
		}
	}

	/// <summary>
	/// The main menu is made the start screen before the switch to it begins.
	/// </summary>
	private void ContinueToMainMenu() {
		MenuScreen screen = MenuManager.Current.GetScreenByName ("MainMenu Screen");
		MenuManager.Current.StartScreen = screen;
		Work.Do (MenuManager.Current.ChangeScreen (screen));
	} //ContinueToMainMenu

	/// <summary>
	/// Removes LoginSuccessful from the network status callbacks.
	/// </summary>
	void OnDestroy() {
		NetworkController.RemoveMethod (LoginSuccessful);
	}
} //FacebookLoginSequence
