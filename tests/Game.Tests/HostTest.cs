using System;
using System.Diagnostics;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

/// <summary>
/// Starts the game as the host does: its scene builders, the launcher first, and the server
/// stand-in on this machine.
/// </summary>
public abstract class HostTest : EngineTest
{
	protected readonly GameServer Server = new GameServer();

	protected HostTest()
	{
		Server.Start("http://127.0.0.1:" + GameServer.FreePort() + "/zalvora");
		Scenes.Setup();
		Scenes.UseServer(Server.BaseUrl);
	}

	/// <summary>
	/// The platform a first start chose (and, if done, its first-start hints), saved the way the game
	/// saves them, so the next start logs in.
	/// </summary>
	protected static void Choose(SocialPlatformType platform, bool firstStartupDone = false)
	{
		P31Prefs.setInt("_socialPlatform", (int)platform);
		if (firstStartupDone) {
			P31Prefs.setBool("FirstStartup", false);
		}
		PlayerPrefs.Save();
	}

	protected static bool MainMenuIsUp()
	{
		return MenuManager.Current.ActiveScreen == MenuManager.Current.StartScreen && !MenuManager.Current.InputIsBlocked;
	}

	/// <summary>
	/// Loads the launcher and runs frames until the menu is up.
	/// </summary>
	protected void Boot()
	{
		Engine.LoadScene(0);
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Menu && MenuManager.Current != null
			&& MenuManager.Current.ActiveScreen != null && !MenuManager.Current.InputIsBlocked), "the menu did not open");
	}

	/// <summary>
	/// A restart: the engine and the game's statics start anew on the same data folder.
	/// </summary>
	protected void Restart()
	{
		Engine.Quit();
		Engine.Reset();
		ResetGameStatics();
		Utils.IsMainThread = true;
		Scenes.UseServer(Server.BaseUrl);
		Boot();
	}

	/// <summary>
	/// Frames of 1/60 s until done is true; the server and the decoder threads work in real time
	/// meanwhile, so this gives up only after the given real seconds.
	/// </summary>
	protected static bool RunUntil(Func<bool> done, float seconds = 30f)
	{
		var clock = Stopwatch.StartNew();
		while (!done()) {
			if (clock.Elapsed.TotalSeconds > seconds) {
				return false;
			}
			Engine.Frame(1f / 60f);
			Thread.Sleep(1);
		}
		return true;
	}

	protected static void Tap(string path)
	{
		var go = Engine.FindByPath(path);
		Assert.True(go != null, "no object " + path);
		Assert.True(UICamera.Tap(go), "the tap on " + path + " was refused");
		Engine.Frame(1f / 60f);
	}

	public override void Dispose()
	{
		base.Dispose();
		Server.Dispose();
	}
}
