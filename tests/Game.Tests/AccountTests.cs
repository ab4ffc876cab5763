/*
 * Drives the game's account and settings screens end to end through the test host. Each test boots
 * the game, waits for screens by their scene paths, taps and types as a player would, then checks
 * the saved settings and the host's server. Opened counts a screen as ready only once input is
 * free, and each RunUntil wait either holds within its timeout or fails with a message. Restart
 * shows what survives a new start, and the offline tests stop the server before a boot or restart.
 */
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class AccountTests : HostTest
{
	const string Login = "UI Root/Login Screen/", Screen = "UI Root/Settings Screen/";

	/// <summary>
	/// A screen counts as open only once the menu manager exists, its active screen has that object
	/// name and input is no longer blocked, so a tap made after it lands on a settled screen.
	/// </summary>
	static bool Opened(string screen)
	{
		var menu = MenuManager.Current;
		return menu != null && menu.ActiveScreen != null && menu.ActiveScreen.name == screen && !menu.InputIsBlocked;
	}

	static bool Online() { return NetworkController.Current.Status == NetworkStatus.Online; }

	static string Text(string path) { return Engine.FindByPath(path).GetComponent<UILabel>().text; }

	// What the host's "type" does: the text into the UIInput, then Enter.
	static void Type(string path, string text)
	{
		var input = Engine.FindByPath(path).GetComponent<UIInput>();
		input.value = text;
		input.Submit();
	}

	// The popup's OK once its button has started, then until the popup is gone.
	static void ClosePopup()
	{
		Frames(2);
		Tap("UI Root/Popup/Window/Ok");
		// Waits until the popup object is gone from the scene, since FindByPath must return null,
		// not merely a hidden window.
		Assert.True(RunUntil(() => Engine.FindByPath("UI Root/Popup") == null, 5), "the popup stays");
	}

	static void TapAndSettle(string path)
	{
		Tap(path);
		// A tab tap starts a transition that blocks input; waiting for it to lift lets the next
		// tap reach the new tab's content.
		Assert.True(RunUntil(() => !MenuManager.Current.InputIsBlocked, 5), "input stays blocked after " + path);
	}

	// The main menu's settings button, pressed through the ring.
	static void OpenSettings()
	{
		Assert.True(RunUntil(() => Opened("MainMenu Screen")), "no main menu");
		MainMenu.Current.rota.PressButton(MainMenuButtonType.Settings);
		Assert.True(RunUntil(() => Opened("Settings Screen"), 5), "the settings did not open");
	}

	// A guest (Zalvora) first start, then Facebook chosen in the settings' account tab.
	void GuestChangesToFacebook()
	{
		Boot();
		Assert.True(RunUntil(() => Opened("Login Screen")), "no first-start screen");
		Tap(Login + "Choose/Guest");
		ClosePopup();
		// On the guest path, the login and the main menu come only after the popup is closed.
		Assert.True(RunUntil(() => Online() && Opened("MainMenu Screen")), "no login");
		OpenSettings();
		TapAndSettle(Screen + "Tabs/Account");
		Tap(Screen + "Account Bar/Facebook");
		// Only the locally saved platform is checked here; the callers check what the server and
		// the UI do after it.
		Assert.Equal(SocialPlatformType.Facebook, Settings.SocialPlatform);
	}

	[Fact]
	public void FirstStartSavesThePlatformAndNicknameAndLogsIn()
	{
		Boot();
		Assert.True(RunUntil(() => Opened("Login Screen")), "no first-start screen");
		Tap(Login + "Choose/Facebook");
		Tap(Login + "Facebook Name/No");
		Type(Login + "Facebook Nickname/Nickname", "Nicky");
		// Asked again while the login runs, the cache hands out the same work, not a second login.
		var login = Cache3.GetLocalUser();
		// The login must still be pending for the next check to prove that the cache returns the
		// same object, not just an equal finished result.
		Assert.False(login.IsCompleted);
		Assert.Same(login, Cache3.GetLocalUser());
		Assert.True(RunUntil(() => Online() && Opened("MainMenu Screen")), "no login");
		// The nickname typed during the first start reached the server's player record.
		Assert.Equal("Nicky", Server.GetPlayer(MusiLocalUser.LocalUser.id).Name);
		// The id is kept so that the restart can be shown to log in as this player and not a new
		// one.
		string id = MusiLocalUser.LocalUser.id;

		// The next start goes straight to the menu, logged in as the same player.
		Restart();
		// The platform and name chosen before are read back from the saved settings after the
		// restart.
		Assert.Equal(SocialPlatformType.Facebook, Settings.SocialPlatform);
		Assert.Equal("Nicky", Settings.Username);
		Assert.True(RunUntil(() => Online() && Opened("MainMenu Screen")), "no login after the restart");
		Assert.Equal(id, MusiLocalUser.LocalUser.id);
	}

	[Fact]
	public void ZalvoraNicknameIsCheckedBeforeAnythingIsSaved()
	{
		Boot();
		Assert.True(RunUntil(() => Opened("Login Screen")), "no first-start screen");
		Tap(Login + "Choose/Zalvora");
		Type(Login + "Zalvora Nickname/Nickname", "ab");
		// A two-character name is refused with a popup, and the platform stays NotYet, so nothing
		// was saved.
		Assert.Equal("The nickname needs at least 3 characters, without spaces at its ends.", Text("UI Root/Popup/Window/Message"));
		Assert.Equal(SocialPlatformType.NotYet, Settings.SocialPlatform);
		ClosePopup();

		// A good name is saved at once; the menu opens after the warning.
		Type(Login + "Zalvora Nickname/Nickname", "Zorro");
		Assert.Equal(SocialPlatformType.Zalvora, Settings.SocialPlatform);
		// RunUntil returns false here: while the second popup is up, the menu stays closed.
		Assert.False(RunUntil(() => Opened("MainMenu Screen"), 1));
		ClosePopup();
		Assert.True(RunUntil(() => Online() && Opened("MainMenu Screen")), "no login");
		Assert.Equal("Zorro", Server.GetPlayer(MusiLocalUser.LocalUser.id).Name);
	}

	[Fact]
	public void SoundControlAndLanguageChangesPersistAcrossARestart()
	{
		// The platform is preset, so the boot reaches the main menu that OpenSettings waits for.
		Choose(SocialPlatformType.Facebook);
		Boot();
		OpenSettings();
		// A drag on the music slider, then the effects switch.
		Engine.FindByPath(Screen + "Sound Bar/Music").GetComponent<UISlider>().value = 0.25f;
		Tap(Screen + "Sound Bar/Effects On");
		// The switch takes effect over frames, so the setting is polled rather than read at once.
		Assert.True(RunUntil(() => !Settings.SoundEnabled, 3), "the effects switch did not turn off");
		TapAndSettle(Screen + "Tabs/Controls");
		Tap(Screen + "Controls Bar/Tilt");
		TapAndSettle(Screen + "Tabs/Language");
		Tap(Screen + "Language Bar/Russian");
		// The title switches to the chosen language at once, before any restart.
		Assert.Equal("Настройки", Text(Screen + "Title"));

		Restart();
		// Each change was saved, since the restart reads them back; the slider value returns
		// exactly as 0.25.
		Assert.Equal(0.25f, Settings.MusicVolume);
		Assert.False(Settings.SoundEnabled);
		Assert.Equal(ControlMode.Tilt, Settings.controlMode);
		Assert.Equal(SystemLanguage.Russian, Settings.Language);
		OpenSettings();
		Assert.Equal("Настройки", Text(Screen + "Title"));
		// The percent label is built from the saved volume: 0.25 shows as "25 %".
		Assert.Equal("25 %", Text(Screen + "Sound Bar/Music Percent"));
	}

	[Fact]
	public void PlatformChangeJoinsTheNewAccountToThePlayer()
	{
		GuestChangesToFacebook();
		// Action 10030 joins the Facebook id to the same player, whom a Facebook login then finds.
		Assert.True(RunUntil(() => Server.GetPlayerByTpId("fb_player") != null), "no platform change on the server");
		// The Facebook id is joined to the guest's own player id, not to a new player.
		Assert.Equal(MusiLocalUser.LocalUser.id, Server.GetPlayerByTpId("fb_player").Id);
		Assert.True(RunUntil(Online), "offline after the change");
	}

	[Fact]
	public void PlatformOfAnotherPlayerIsRefusedAndTheOldOneKept()
	{
		// Before the guest starts, the server handles a batch that carries the tp_id fb_player
		// under the name Other, so that id already belongs to another player when the guest asks
		// for it.
		Server.HandleBatch("{\"nonce\":1,\"messages\":[{\"action\":10000,\"ws_version\":2000,\"tp_id\":\"fb_player\",\"name\":\"Other\"}]}");
		GuestChangesToFacebook();
		// Undoing the change restores the guest's Zalvora platform and shows a popup; the wait
		// needs both at once.
		Assert.True(RunUntil(() => Settings.SocialPlatform == SocialPlatformType.Zalvora && Engine.FindByPath("UI Root/Popup") != null), "the change was not undone");
		Assert.Equal("This account already belongs to another player.", Text("UI Root/Popup/Window/Message"));
	}

	[Fact]
	public void OfflineMarkOpensTheHelpWithTheServerAddress()
	{
		// With the server stopped before the boot, the game can only reach the main menu offline.
		Server.Stop();
		Choose(SocialPlatformType.Facebook, true);
		Boot();
		Assert.True(RunUntil(() => Opened("MainMenu Screen")), "no main menu");
		Tap("UI Root/MainMenu Screen/Offline Mode");
		Assert.True(RunUntil(() => Opened("Settings Screen"), 5), "the settings did not open");
		Assert.True(Engine.FindByPath(Screen + "Help Bar").activeInHierarchy);
		// The support line must end with the part of the server's BaseUrl that this substring
		// takes.
		Assert.EndsWith("Server: " + Server.BaseUrl.Substring(7, Server.BaseUrl.Length - 15), Text(Screen + "Help Bar/Support"));

		// The account tab offline raises no error about the saved platform.
		TapAndSettle(Screen + "Tabs/Account");
		// A few frames pass so that any popup raised late by the tab would be there to find.
		Frames(3);
		Assert.Null(Engine.FindByPath("UI Root/Popup"));
	}

	[Fact]
	public void OfflineMarkIsHiddenOnlineAndShownOffline()
	{
		const string mark = "UI Root/MainMenu Screen/Offline Mode";
		Choose(SocialPlatformType.Facebook, true);
		Boot();
		Assert.True(RunUntil(() => Online() && Opened("MainMenu Screen")), "no login");
		// While online, the mark's own active flag is off.
		Assert.False(Engine.FindByPath(mark).activeSelf);
		// The server is stopped before the restart, so the next start finds no connection and
		// reports NoInternet.
		Server.Stop();
		Restart();
		Assert.True(RunUntil(() => NetworkController.Current.Status == NetworkStatus.NoInternet), "status " + NetworkController.Current.Status);
		Assert.True(Engine.FindByPath(mark).activeSelf);
	}
}
