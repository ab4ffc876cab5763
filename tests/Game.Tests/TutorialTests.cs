/*
 * Drives a new player's first run, together with other menu features that run only on a first
 * start or right after login. NewPlayer points the game at a music folder beside the test
 * binaries, saves a platform choice, and boots to the main menu; Dispose clears that variable
 * again. StartRun goes from the ring through the song picker and the song's analysis into the game
 * scene and returns its TutorialLevel. PlayTutorial then works through the steering lessons with
 * held presses, picks a control mode, and taps away cube overlays until the caller's condition
 * holds. Tests that call Restart check what survives a fresh engine on the same data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook;
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class TutorialTests : HostTest
{
	/// <summary>
	/// Hint is the cloned play hint on the main menu; Lessons prefixes the tutorial overlays, which
	/// are tapped by their object names.
	/// </summary>
	const string Hint = "UI Root/MainMenu Screen/Tutorial Hint/Play Hint(Clone)", Lessons = "UI Root/Tutorial/";

	// A player whose first start chose a platform: the tutorial is still ahead of them.
	void NewPlayer(SocialPlatformType platform = SocialPlatformType.Zalvora)
	{
		// StartRun expects the track "Middle Road" to be listed in the picker, which reads this
		// music folder.
		Environment.SetEnvironmentVariable("GAME_MUSIC", Path.Combine(AppContext.BaseDirectory, "Music"));
		Choose(platform);
		Boot();
		Assert.True(RunUntil(MainMenuIsUp), "no main menu");
	}

	public override void Dispose()
	{
		// Cleared before the base cleanup so that later tests start without a music folder.
		Environment.SetEnvironmentVariable("GAME_MUSIC", null);
		base.Dispose();
	}

	// The ring's "Select song", a song, Start: the run of a new player is the tutorial level.
	static TutorialLevel StartRun()
	{
		MainMenu.Current.rota.PressButton(MainMenuButtonType.SelectSong);
		// Rows may still be null before the picker fills; only active rows count, and each one is
		// cast to read its track label.
		Func<RowScript> row = () => PickerManager.Current.Rows?.FirstOrDefault(r => r.gameObject.activeInHierarchy && ((TrackRowScript)r).label.text == "Middle Road");
		Assert.True(RunUntil(() => row() != null && !MenuManager.Current.InputIsBlocked), "the picker did not list the song");
		// Tap looks objects up by path, so the row is addressed by its object name.
		Tap("UI Root/Picker Screen/Scroll View/Grid/" + row().name);
		// Start is tapped only once the button's private "_isSongReady" field reads true, meaning
		// the analysis has finished.
		Assert.True(RunUntil(() => StartGameButton.Current != null && (bool)SceneKit.Get(StartGameButton.Current, "_isSongReady")), "the song was not analysed");
		Tap("UI Root/MusicProgress Screen/Start");
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Game && Ship.Current != null), "the run did not start");
		var level = UnityEngine.Object.FindObjectOfType<TutorialLevel>();
		Assert.NotNull(level);
		// The first lesson shows with the game frozen; the returned level is ready for
		// PlayTutorial.
		Assert.True(RunUntil(() => InGameTools.IsFrozen && level.TapOverlay.gameObject.activeSelf), "the first lesson did not show");
		return level;
	}

	// A finger held on a half of the screen for some frames.
	static void Hold(string side)
	{
		var go = Engine.FindByPath("UI Root/Input/" + side);
		UICamera.Press(go, true);
		// Twenty frames of pressing count as a held finger; the two frames after the release let
		// the release be handled.
		Frames(20);
		UICamera.Press(go, false);
		Frames(2);
	}

	// Steers left, then right, until the lesson closes.
	static void Steer(TutorialInputPanel lesson)
	{
		Assert.True(RunUntil(() => lesson.gameObject.activeSelf), lesson.name + " did not show");
		for (int i = 0; i < 12 && lesson.gameObject.activeSelf; i++) {
			// i / 2 % 2 alternates in pairs: i = 0 and 1 hold Left, 2 and 3 hold Right, then Left
			// again, for up to 12 holds.
			Hold(i / 2 % 2 == 0 ? "Left" : "Right");
			// Ten frames after each hold let the lesson react before the next press.
			Frames(10);
		}
		Assert.False(lesson.gameObject.activeSelf, lesson.name + " did not close");
	}

	// The lessons, the control choice, then the run with its cube overlays tapped away, until done.
	static void PlayTutorial(TutorialLevel level, string control, Func<bool> done)
	{
		Steer(level.TapOverlay);
		Steer(level.TapMagnetoOverlay);
		Assert.True(RunUntil(() => level.ControlSelect.gameObject.activeSelf), "no control choice");
		// control is the button's object name, "Tilt" or "Tap".
		Tap(Lessons + "Control Select/" + control);
		while (!done()) {
			// Waits up to 60 real seconds for either the end condition or a cube overlay.
			Assert.True(RunUntil(() => done() || level.GoodCubeDescriptionOverlay.gameObject.activeSelf || level.BadCubeDescriptionOverlay.gameObject.activeSelf, 60), "the run stalled");
			// Both overlays may be up at once; each active one is tapped away by its name.
			foreach (var overlay in new[] { level.GoodCubeDescriptionOverlay, level.BadCubeDescriptionOverlay }.Where(o => o.gameObject.activeSelf)) {
				Tap(Lessons + overlay.name);
			}
		}
	}

	[Fact]
	public void NewPlayerIsLedThroughTheTutorialTheChoiceIsKeptAndTheNextStartSkipsIt()
	{
		NewPlayer();
		Assert.NotNull(Engine.FindByPath(Hint));
		// The run ends once the "TutorialQuest" pref has been saved as true.
		PlayTutorial(StartRun(), "Tilt", () => P31Prefs.getBool("TutorialQuest", false));
		Assert.True(RunUntil(() => EndGameScreenManager.Current.EndGameShown), "no end screen");
		// The choice is stored as an int; the default of -1 separates a missing value from any
		// mode.
		Assert.Equal((int)ControlMode.Tilt, P31Prefs.getInt("ControlMode", -1));

		Restart();
		Assert.True(Settings.Tutorial.TutorialQuest);
		Assert.Equal(ControlMode.Tilt, Settings.controlMode);
		// Two frames let the rebuilt menu decide on its hint before its absence is checked.
		Frames(2);
		Assert.Null(Engine.FindByPath(Hint));
	}

	[Fact]
	public void GoingToTheBackgroundDuringTheTutorialEndsItAndReturnsToTheMenu()
	{
		NewPlayer();
		StartRun();
		// Pausing the engine stands for the app going to the background mid-run.
		Engine.Pause(true);
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Menu && MenuManager.Current != null), "the menu did not load");
		// Leaving the run this way must set every one of these first-start flags.
		foreach (var flag in new[] { "FirstStartup", "HighscoreTutorial", "MediaPickerMusic", "MusicTitleFix", "TutorialQuest" }) {
			Assert.True(P31Prefs.getBool(flag, false), flag);
		}
		Frames(2);
		Assert.Null(Engine.FindByPath(Hint));
	}

	[Fact]
	public void SkippingInTheMenuSetsTheFlagsAndRemovesTheHint()
	{
		NewPlayer();
		Tap(Hint + "/Skip Tutorial");
		// The hint is removed over frames, so its absence is polled.
		Assert.True(RunUntil(() => Engine.FindByPath(Hint) == null && !MenuManager.Current.InputIsBlocked), "the hint stayed");
		Assert.True(Settings.Tutorial.TutorialQuest && Settings.Tutorial.Highscore && Settings.Tutorial.MusicTitleFix);
	}

	[Fact]
	public void EachTestAdButtonOfTheMenusDebugToolsShowsItsAd()
	{
		NewPlayer();
		var stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try {
			foreach (var button in new[] { "CBInterstitial", "HZInterstitial", "HZVideo", "Chartboost Tester" }) {
				Tap("Debug Tools/" + button);
				Frames(10);
			}
		} finally {
			Console.SetOut(stdout);
		}
		// Only the lines containing " shown" are compared, in tap order; the first and the last
		// button log the same line.
		Assert.Equal(new[] { "Chartboost: interstitial shown at Default", "Heyzap: interstitial ad shown", "Heyzap: video ad shown", "Chartboost: interstitial shown at Default" },
			log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Contains(" shown")));
	}

	// The tier of the collected-cubes achievement: its handler on IngameInfo's event.
	static string PointCubeTier()
	{
		// Reads the private static event and casts it to its delegate type to reach its handlers.
		var handlers = (Action<int>)typeof(IngameInfo).GetField("PointCubeCollected", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		// Single requires exactly one achievement among the handlers; its Identifier names the
		// current tier.
		return handlers.GetInvocationList().Select(h => h.Target).OfType<ZalvoraAchievement>().Single().Identifier;
	}

	[Fact]
	public void AchievementTierIsReachedWhenTheCountMeetsItsTargetAndKeptOverARestart()
	{
		// 1336 of the 1337 cubes of the first tier collected before (PointCubes, kept under the local player's empty id);
		// the tutorial's first cube is in every lane.
		P31Prefs.setInt("Bin05", 1336);
		NewPlayer();
		Assert.Equal("PointCubeEasy", PointCubeTier());
		// One cube collected brings the saved 1336 to 1337, the first tier's target.
		PlayTutorial(StartRun(), "Tap", () => IngameInfo.Current.NumberOfPointCubeCollected > 0);
		Assert.Equal(1337, Settings.PointCubes);
		Assert.Equal("PointCubeMedium", PointCubeTier());

		// The count and the next tier are read back from saved data on a fresh engine.
		Restart();
		Assert.Equal(1337, Settings.PointCubes);
		Assert.Equal("PointCubeMedium", PointCubeTier());
	}

	[Fact]
	public void PushTokenReachesTheServerAfterLogin()
	{
		NewPlayer();
		// The token reaches the server some time after login, so it is polled.
		Assert.True(RunUntil(() => Server.Players.Any(p => p.PushToken != null)), "no push token on the server");
		// Single also proves that only one player was created on the server.
		Assert.StartsWith("push-", Server.Players.Single().PushToken);
	}

	[Fact]
	public void AResultIsSharedAsAnOpenGraphStoryOnTheTrackItCreates()
	{
		NewPlayer(SocialPlatformType.Facebook);
		Assert.True(RunUntil(() => NetworkController.Current.Status == NetworkStatus.Online), "no login");
		// Counting the earlier posts first lets the checks below see only this test's posts.
		int before = FB.Posts.Count;
		bool? shared = null;
		SocialConnect.Current.Post(new FBCustomGraphStoryPostObject(1234, 2, 5, "Ann", "Alpha Quartet", "Middle Road"), (ok, error) => shared = ok);
		Assert.True(RunUntil(() => shared != null) && shared.Value, "the post failed");
		var posts = FB.Posts.Skip(before).ToArray();
		// Two posts in order: the track object is created, then the play story is posted.
		Assert.Equal(new[] { "/v2.3/me/objects/zalvoragame:track", "/me/zalvoragame:play" }, posts.Select(p => p.Key));
		Assert.Contains("Middle Road", posts[0].Value["object"]);
		Assert.Equal("1234", posts[1].Value["score"]);
		// With before = 2, the track id expected is 3: the play story refers to the track object
		// created by the post just before it.
		Assert.Equal((before + 1).ToString(), posts[1].Value["track"]);
	}
}
