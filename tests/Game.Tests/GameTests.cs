using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

// A run, from the menu of a returning player (tutorial done) to its end, over a song generated into the music folder.
public class GameTests : HostTest
{
	const string Row = "UI Root/Picker Screen/Scroll View/Grid/0", Start = "UI Root/MusicProgress Screen/Start";
	readonly string music = Environment.GetEnvironmentVariable("GAME_MUSIC");

	// 62 s of mono WAV: a beat every half second, its loudness on a slow wave, quiet from 25 s to 32 s (a tunnel).
	static void Song(string path)
	{
		const int rate = 11025, n = rate * 62;
		using (var w = new BinaryWriter(File.Create(path))) {
			w.Write("RIFF".ToCharArray());
			w.Write(36 + n * 2);
			w.Write("WAVEfmt ".ToCharArray());
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(rate);
			w.Write(rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write("data".ToCharArray());
			w.Write(n * 2);
			for (int i = 0; i < n; i++) {
				double t = (double)i / rate;
				double level = t > 25 && t < 32 ? 0.02 : 0.2 + 0.7 * (0.5 + 0.5 * Math.Sin(t * 0.7 + Math.Floor(t * 2) * 1.3));
				w.Write((short)(level * Math.Exp(-(t % 0.5) * 12) * Math.Sin(2 * Math.PI * 220 * t) * 32000));
			}
		}
	}

	// Login, the song picked in the picker and analysed, Start tapped: until the music of the run plays.
	void StartRun()
	{
		var folder = Path.Combine(DataPath, "music");
		Directory.CreateDirectory(folder);
		Song(Path.Combine(folder, "beats.wav"));
		Environment.SetEnvironmentVariable("GAME_MUSIC", folder);
		Choose(SocialPlatformType.Zalvora, true);
		Boot();
		Assert.True(RunUntil(() => MusiLocalUser.LocalUser.id != null && MenuManager.Current.ActiveScreen != null && MenuManager.Current.ActiveScreen.name == "MainMenu Screen" && !MenuManager.Current.InputIsBlocked), "no login");
		MainMenu.Current.rota.PressButton(MainMenuButtonType.SelectSong);
		Assert.True(RunUntil(() => UICamera.CanReceive(Engine.FindByPath(Row))), "the song is not listed");
		Tap(Row);
		// Start once the track's preview is drawn: the result upload sends it.
		Assert.True(RunUntil(() => Projection2.Current != null && Projection2.Current.CurrentProjection != null, 60), "no analysis");
		Tap(Start);
		Assert.True(RunUntil(() => Control.Current != null && AudioSourcePlus.Current.isPlaying), "the run did not start");
	}

	static float Clock { get { return AudioSourcePlus.Current.playTime; } }

	// Magneto steering (the default): the left half held flies lane 0, the right half lane 2, neither lane 1.
	static void Steer(int lane)
	{
		UICamera.Press(Engine.FindByPath("UI Root/Input/Left"), lane == 0);
		UICamera.Press(Engine.FindByPath("UI Root/Input/Right"), lane == 2);
	}

	// The combo bar's rules (HUDLeftBarScript) over the cubes hit in order; loss: what a bad cube takes off the bar.
	static void Rules(IEnumerable<DobozData> hits, float loss, out int score, out int combo)
	{
		float level = 0;
		int count = 1;
		score = 0;
		combo = 1;
		foreach (var cube in hits) {
			if (cube.Type == KockaType.Jo) {
				if (count < 4) {
					level += 1f / (count * 8);
				}
				if (level > 1f && count <= 3) {
					level -= 1f;
					count++;
					combo *= 2;
					level = count == 4 ? 1f : level;
				}
				score += 10 * combo;
			} else if (level <= 0f && count == 1) {
				level = 0f;
			} else {
				level -= loss;
				if (count == 4) {
					count--;
					combo /= 2;
				}
				if (level < 0f && count > 1) {
					level += 1f;
					count--;
					combo /= 2;
				}
				level = Mathf.Max(level, 0f);
			}
		}
	}

	[Fact]
	public void RunSteeredByScriptEndsWithTheScoreTheRulesGiveAndUploadsIt()
	{
		StartRun();
		// The plan: fly the lane of the next good cube, changing lanes only in gaps of half a second.
		var cubes = MusicData.Current.Palya.Cubes.Where(c => c.Type != KockaType.None).ToArray();
		var turns = new List<KeyValuePair<float, int>>();
		var hits = new List<DobozData>();
		int lane = 1;
		for (int i = 0; i < cubes.Length; i++) {
			float last = i == 0 ? -1 : cubes[i - 1].Time;
			if (cubes[i].Type == KockaType.Jo && cubes[i].Lane != lane && cubes[i].Time - last >= 0.5f) {
				lane = cubes[i].Lane;
				turns.Add(new KeyValuePair<float, int>(last + 0.1f, lane));
			}
			if (cubes[i].Lane == lane) {
				hits.Add(cubes[i]);
			}
		}
		int next = 0;
		Assert.True(RunUntil(() => {
			for (; next < turns.Count && turns[next].Key <= Clock; next++) {
				Steer(turns[next].Value);
			}
			return EndGameScreenManager.Current.EndGameShown;
		}, 120), "the run did not end");

		int score, combo;
		Rules(hits, (float)SceneKit.Get(HUDManagerScript.Current.LeftBar, "_decrementValue"), out score, out combo);
		Assert.True(hits.Count(c => c.Type == KockaType.Gonosz) > 0 && combo > 1, "the plan should meet bad cubes and raise the combo");
		Assert.Equal(hits.Count(c => c.Type == KockaType.Jo), IngameInfo.Current.NumberOfPointCubeCollected);
		Assert.Equal(hits.Count(c => c.Type == KockaType.Gonosz), IngameInfo.Current.NumberOfBlockCubeCollected);
		Assert.Equal(score, (int)ScoreManager.Current.RealScore);
		Assert.Equal(combo, HUDManagerScript.Current.LeftBar.ComboLevel);
		Assert.Equal(score.ToString(), Engine.FindByPath("UI Root/HUD/Score").GetComponent<UILabel>().text);
		Assert.True(RunUntil(() => Server.GamesOf(MusiLocalUser.LocalUser.id).Length == 1), "no result uploaded");
		Assert.Equal(score, Server.GamesOf(MusiLocalUser.LocalUser.id)[0].Score);
	}

	[Fact]
	public void PauseHoldsTheMusicClockResumeRestartAndQuitGoOn()
	{
		StartRun();
		Frames(60);
		Engine.Pause(true);
		float held = Clock;
		Frames(60);
		Assert.True(PauseButton.Current.IsPaused);
		Assert.Equal(held, Clock);
		Engine.Pause(false);
		Tap("UI Root/Pause Menu/Resume");
		Frames(60);
		Assert.InRange(Clock, held + 0.9f, held + 1.1f);

		Tap("UI Root/Pause");
		Tap("UI Root/Pause Menu/Restart");
		var before = Control.Current;
		Assert.True(RunUntil(() => Control.Current != null && Control.Current != before && AudioSourcePlus.Current.isPlaying), "no restart");
		Assert.InRange(Clock, 0, 0.1f);

		Tap("UI Root/Pause");
		Tap("UI Root/Pause Menu/Quit");
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Menu && MenuManager.Current != null), "no menu");
	}

	[Fact]
	public void BadCubeLowersTheComboBar()
	{
		StartRun();
		// Into the lanes of the good cubes, then of the first bad cube that follows two of them after a pause.
		var cubes = MusicData.Current.Palya.Cubes;
		var bad = cubes.First(c => c.Type == KockaType.Gonosz && cubes.Count(g => g.Type == KockaType.Jo && g.Time < c.Time - 0.6f) >= 2);
		var bar = HUDManagerScript.Current.LeftBar;
		float level = 0;
		int block = 0;
		Assert.True(RunUntil(() => {
			var ahead = cubes.FirstOrDefault(c => c.Time > Clock && (c == bad || c.Type == KockaType.Jo && c.Time < bad.Time - 0.6f));
			Steer((ahead ?? bad).Lane);
			if (Clock < bad.Time - 0.1f) {
				level = (float)SceneKit.Get(bar, "_targetLevel");
				block = IngameInfo.Current.NumberOfBlockCubeCollected;
			}
			return Clock > bad.Time + 0.2f;
		}), "the bad cube did not come");
		Assert.Equal(block + 1, IngameInfo.Current.NumberOfBlockCubeCollected);
		Assert.True(level > 0 && bar.ComboLevel == 1, "the good cubes should have filled the bar");
		Assert.Equal(level - (float)SceneKit.Get(bar, "_decrementValue"), (float)SceneKit.Get(bar, "_targetLevel"), 4);
	}

	[Fact]
	public void AMissedGoodCubeCountsOnceItLeavesTheView()
	{
		StartRun();
		var good = MusicData.Current.Palya.Cubes.Where(c => c.Type == KockaType.Jo).ToArray();
		Assert.True(RunUntil(() => good.Count(c => c.Lane != 1 && c.Time < Clock - 2) >= 3), "no good cube off the ship's lane went by");
		Assert.InRange(DobozManager.Current.PointCubeIndex, good.Count(c => c.Time < Clock - 2), good.Count(c => c.Time < Clock + 0.5f));
	}

	[Fact]
	public void TiltSteersTheShipInTiltMode()
	{
		StartRun();
		Settings.controlMode = ControlMode.Tilt;
		Engine.SetTilt(new Vector3(1, 0, 0));
		Frames(10);
		Assert.Equal(16.666664f, Ship.Current.ShipOffset);
		Engine.SetTilt(new Vector3(-0.5f, 0, 0));
		Frames(10);
		Assert.Equal(-16.666668f, Ship.Current.ShipOffset);
	}

	public override void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable("GAME_MUSIC", music);
	}
}
