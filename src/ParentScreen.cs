using UnityEngine;

public class ParentScreen : MenuScreen {

	#region Public Fields

	/// <summary>
	/// Only one step of history is kept, so calling Back twice returns to the screen it started
	/// from.
	/// </summary>
	public GameObject _lastScreen;
	public GameObject _currentScreen;
	public GameObject DefaultScreen;
	public GameObject BackButton;

	#endregion

	
	public void Awake() {
		// DefaultScreen must be assigned, because it is shown on wake.
		_currentScreen = DefaultScreen;
		_currentScreen.SetActive (true);
	} //Awake

	/// <summary>
	/// This method should take and change the child screen.
	/// </summary>
	/// <param name="childScreen">The child screen that is supposed to be shown.</param>
	public void ChangeChildScreen(GameObject childScreen) {
		// The previous screen is recorded before switching. Switching to the screen already shown
		// makes both fields the same.
		_lastScreen = _currentScreen;
		_currentScreen.SetActive (false);
		_currentScreen = childScreen;
		_currentScreen.SetActive (true);
		//If the screen is default screen, we don't want to mnake the back button visible.
		if (childScreen == DefaultScreen) {
			BackButton.SetActive (false);
		} else {
			BackButton.SetActive (true);
		} //if_else

	} //ChangeChildScreen

	/// <summary>
	/// Takes the screen that we know was active last time you wanted to back the stuff up in the whole screen.
	/// </summary>
	public void Back() {
		ChangeChildScreen (_lastScreen);
	} 

	/// <summary>
	/// Back button that should show default screen that can be tapped on the screen that was last active.
	/// </summary>
	public void BackButtonClick() {
		// Unlike Back, this always goes to the default screen.
		ChangeChildScreen (DefaultScreen);
	}
	public void OnDisable() {
	}

	protected override void HandleClose ()   //Destroying the game object for the screen that we are using atm
	{
		base.HandleClose ();
		GameObject.Destroy (gameObject);
	}
}
