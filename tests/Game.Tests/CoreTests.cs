/*
 * End-to-end tests that boot the game in the hosted engine against the test server and drive it
 * through simulated input. They cover login and a restart keeping the same player, the offline
 * status with the server stopped, turning the ring menu to open the store, a scene switch through
 * the loading scene, the launcher's tap prompt, and quitting the host process during a run. Each
 * test first chooses a social platform, and most then boot and poll with RunUntil until the game
 * reaches a state. Each poll carries a message naming what did not happen. MenuSettled is the
 * shared check that a screen has finished opening.
 */
using System;
using System.Diagnostics;
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class CoreTests : HostTest
{
	/// <summary>
	/// A screen counts as settled only when it is the active one and the menu no longer blocks
	/// input, so a tap that follows is not swallowed by a running transition.
	/// </summary>
	static bool MenuSettled(MenuScreen screen)
	{
		return MenuManager.Current.ActiveScreen == screen && !MenuManager.Current.InputIsBlocked;
	}

	// A finger on the ring moved dx pixels in one frame, then lifted; the ring snaps to the nearest button.
	static void Drag(float dx)
	{
		// The press at the screen centre is held for two frames, moved by dx in the next frame and
		// released in the one after; a negative dx drags to the left.
		Engine.SetMouse(new Vector2(640, 360), true);
		Frames(2);
		Engine.SetMouse(new Vector2(640 + dx, 360), true);
		Frames(1);
		Engine.SetMouse(new Vector2(640 + dx, 360), false);
		Frames(1);
		// needLerp clears once the ring has finished snapping, so the next drag or tap starts from
		// a resting ring.
		Assert.True(RunUntil(() => !MainMenu.Current.rota.needLerp, 5), "the ring did not settle");
	}

	[Fact]
	public void LoginGetsTheServersPlayerAndARestartKeepsIt()
	{
		Choose(SocialPlatformType.Zalvora);
		Boot();
		// Online status is taken as the sign that the login round trip has finished.
		Assert.True(RunUntil(() => NetworkController.Current.Status == NetworkStatus.Online), "no login");
		var user = MusiLocalUser.LocalUser;
		// The player is found by the session id the client holds, so the asserts below check that
		// the client took over the server's id and all five balances.
		var player = Server.PlayerOfSession(user.SessionId);
		Assert.NotNull(player);
		Assert.Equal(player.Id, user.id);
		Assert.Equal(new[] { player.Coin, player.Crystal, player.Ammo, player.Booster, player.Xp },
			new[] { user.CoinCount, user.CrystalCount, user.AmmoCount, user.BoosterCount, user.XP });

		// After the restart the login must reuse the stored player: Server.Players still holds
		// exactly one, so no second account was created.
		Restart();
		Assert.True(RunUntil(() => NetworkController.Current.Status == NetworkStatus.Online), "no login after the restart");
		Assert.Equal(player.Id, MusiLocalUser.LocalUser.id);
		Assert.Single(Server.Players);
	}

	[Fact]
	public void WithTheServerDownTheStatusSaysSoAndTheMenuStillOpens()
	{
		// The server is stopped before boot, so the very first login already fails.
		Server.Stop();
		Choose(SocialPlatformType.Facebook);
		Boot();
		Assert.True(RunUntil(() => NetworkController.Current.Status == NetworkStatus.NoInternet), "status " + NetworkController.Current.Status);
		Assert.True(RunUntil(() => MenuSettled(MenuManager.Current.GetScreenByName("MainMenu Screen"))), "no main menu");
		// No session was handed out, so the session id stays null or empty.
		Assert.True(string.IsNullOrEmpty(MusiLocalUser.LocalUser.SessionId));
	}

	[Fact]
	public void TurningTheRingAndTappingTheFrontButtonOpensItsScreen()
	{
		Choose(SocialPlatformType.Zalvora);
		Boot();
		var menu = MenuManager.Current;
		var main = menu.GetScreenByName("MainMenu Screen");
		Assert.True(RunUntil(() => MenuSettled(main)), "no main menu");
		var ring = MainMenu.Current.rota;
		// From its start between Settings and Everyplay, each short drag to the left brings the next button to the front.
		for (int i = 0; i < 6 && ring.ind != (int)MainMenuButtonType.Store; i++) {
			Drag(-100);
		}
		Assert.Equal((int)MainMenuButtonType.Store, ring.ind);
		Tap("UI Root/MainMenu Screen/Ring/Store");
		Assert.NotNull(menu.Screens.Store);
		Assert.True(RunUntil(() => MenuSettled(menu.Screens.Store)), "the store did not open");
		Assert.Same(main, menu.PreviousScreen);
	}

	[Fact]
	public void ASceneSwitchPassesTheLoadingSceneKeepsEntryPointAndOpensTheFlaggedScreen()
	{
		Choose(SocialPlatformType.Zalvora);
		Boot();
		Assert.True(RunUntil(() => MenuSettled(MenuManager.Current.StartScreen)), "no main menu");
		var network = NetworkController.Current;
		MenuManagerExtend.OpenStore = true;
		// The menu reloads itself; the test expects the Loading scene in between, and the same
		// NetworkController instance afterwards shows that object survived the switch.
		movingscript.LoadScene(Scene.Menu);
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Loading), "no loading scene");
		// OpenStore, set before the switch, is what makes the returning menu open the store
		// instead of its start screen.
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Menu && MenuManager.Current != null), "the menu did not come back");
		Assert.Equal(Scene.Menu, movingscript.PreviousLevel);
		Assert.Same(network, NetworkController.Current);
		Assert.True(RunUntil(() => MenuSettled(MenuManager.Current.Screens.Store)), "the flagged store did not open");
		Assert.Equal("MainMenu Screen", MenuManager.Current.PreviousScreen.name);
	}

	[Fact]
	public void TappingTheLaunchersPromptLetsTheMenuInAndATapOnTheMenuHintHidesIt()
	{
		Choose(SocialPlatformType.Zalvora);
		Engine.LoadScene(0);
		// The prompt may not exist yet, so a null from FindByPath counts as not shown.
		Assert.True(RunUntil(() => Engine.FindByPath("UI Root/TapToContinue")?.activeSelf == true), "no prompt");
		Tap("UI Root/TapToContinue");
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Menu && MenuManager.Current != null && MainMenuIsUp()), "no main menu");
		const string hint = "UI Root/MainMenu Screen/Tutorial Hint/Play Hint(Clone)";
		Tap(hint);
		Assert.False(Engine.FindByPath(hint).activeSelf);
	}

	[Fact]
	public void QuitDuringARunEndsTheHostsProcess()
	{
		// The host as a console program: a returning guest starts the bundled song and quits four seconds into the run.
		Choose(SocialPlatformType.Zalvora, true);
		// Host.dll runs as a separate dotnet process from the test's output folder, and
		// environment variables give it the test data and the server address.
		var start = new ProcessStartInfo("dotnet", "Host.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["GAME_DATA"] = DataPath;
		start.Environment["GAME_SERVER"] = Server.BaseUrl;
		using (var host = Process.Start(start)) {
			// Commands go one per line on standard input; the final quit comes four seconds after
			// Start is tapped.
			host.StandardInput.Write("wait 5\ndrag 640 360 100 0\nwait 1\ndrag 640 360 100 0\nwait 1\ntap UI Root/MainMenu Screen/Ring/SelectSong\nwait 2\n"
				+ "tap UI Root/Picker Screen/Tabs/Bundled\nwait 1\ntap UI Root/Picker Screen/Scroll View/Grid/0\nwait 5\ntap UI Root/MusicProgress Screen/Start\nwait 4\nquit\n");
			host.StandardInput.Flush();
			// Output is read asynchronously before the wait, so a full output pipe cannot stall
			// the host while the test waits for it to exit.
			var output = host.StandardOutput.ReadToEndAsync();
			// A host still running after 30 s is killed along with its child processes, and the
			// asserts below then report the failure.
			bool ended = host.WaitForExit(30000);
			if (!ended) {
				host.Kill(true);
			}
			// Any "error:" in the output fails the test, checked ahead of the exit status.
			Assert.DoesNotContain("error:", output.Result);
			Assert.True(ended, "the host did not end");
			Assert.Equal(0, host.ExitCode);
		}
	}
}
