using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Switches the menu's screens: the active one is closed, then the next one opened, one change
/// at a time. A closed screen's object is deactivated and an opened one's activated.
/// </summary>
class MenuManager : MonoBehaviour
{
	/// <summary>
	/// The screens that code opens directly rather than through a button.
	/// </summary>
	[Serializable]
	public class KnownScreens
	{
		public MenuScreen Store;
		public MenuScreen Toplist;
		public MenuScreen Picker;
		public MenuScreen Settings;
	}

	private const string MainMenuScreenName = "MainMenu Screen";

	public static MenuManager Current;

	/// <summary>
	/// Every screen of the menu; GetScreenByName looks here by object name.
	/// </summary>
	public MenuScreen[] AllScreens;
	/// <summary>
	/// The screen the menu opens with, and where a change falls back to. In the scene this is the
	/// first-start (account) screen; once a platform is chosen the main menu takes its place.
	/// </summary>
	public MenuScreen StartScreen;
	public KnownScreens Screens = new KnownScreens();
	/// <summary>
	/// Full-screen collider in front of the UI that swallows touches while input is blocked.
	/// </summary>
	public BoxCollider InputBlocker;

	public MenuScreen ActiveScreen { get; private set; }
	public MenuScreen PreviousScreen { get; private set; }
	public bool InputIsBlocked { get; private set; }

	private bool _changing;

	void Awake()
	{
		Current = this;
		// Entering the menu drops the cached answers kept "until the menu" (toplists, played tracks, friends).
		Cache3.Flush(CacheFlushCase.Menu);
	}

	void OnDestroy()
	{
		Current = null;
	}

	void Start()
	{
		if (Settings.SocialPlatform != SocialPlatformType.NotYet) {
			StartScreen = GetScreenByName(MainMenuScreenName);
		}
		foreach (var screen in AllScreens) {
			screen.gameObject.SetActive(false);
		}
		Work.Do(ChangeScreen(StartScreen), true);
	}

	public MenuScreen GetScreenByName(string screenName)
	{
		foreach (var screen in AllScreens) {
			if (screen != null && screen.name == screenName) {
				return screen;
			}
		}
		return null;
	}

	/// <summary>
	/// Closes the active screen and opens the given one (the same screen is closed and reopened).
	/// With fallBackToMenu a missing target means StartScreen, and StartScreen becomes the previous
	/// screen, so a further "back" leads to the menu.
	/// </summary>
	public IEnumerator ChangeScreen(MenuScreen screen, bool fallBackToMenu = false)
	{
		if (screen == null) {
			if (!fallBackToMenu) {
				yield break;
			}
			screen = StartScreen;
		}
		while (_changing) {
			yield return null;
		}
		_changing = true;
		BlockInput(true);

		var closing = ActiveScreen;
		PreviousScreen = fallBackToMenu ? StartScreen : closing;
		ActiveScreen = screen;
		if (closing != null) {
			closing.Close();
			while (closing != null && closing.InTransition) {
				yield return null;
			}
			// A screen may destroy itself on close (ParentScreen).
			if (closing != null) {
				closing.gameObject.SetActive(false);
			}
		}

		if (screen != null) {
			screen.gameObject.SetActive(true);
			screen.Open();
			while (screen != null && screen.InTransition) {
				yield return null;
			}
		}
		_changing = false;
		BlockInput(false);
	}

	public void BlockInput(bool block)
	{
		InputIsBlocked = block;
		if (InputBlocker != null) {
			InputBlocker.enabled = block;
		}
	}

	// The difficulty a run starts on is the one the next pick's selector centres on.
	public void StartIngame()
	{
		Settings.LastDifficulty = DifficultyLevel.CurrentDifficulty;
		BlockInput(true);
		movingscript.LoadScene(Scene.Game);
	}
}
