/*
 * Drives the song picker and the analysis screen that follows a pick, against the music folder
 * named by the GAME_MUSIC environment variable. The constructor sets that variable, presets a
 * returning Zalvora player, boots to a settled menu and opens the picker with three songs listed;
 * Dispose clears the variable afterwards. Rows reads the visible titles in list order, Listed
 * waits until the list has settled, and Pick taps a row and waits for the analysis, returning the
 * track that later checks compare.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class PickerTests : HostTest
{
	const string Picker = "UI Root/Picker Screen/", Progress = "UI Root/MusicProgress Screen/";

	// A returning player whose music folder holds a 30 s, a 65 s and an 80 s song.
	public PickerTests()
	{
		Environment.SetEnvironmentVariable("GAME_MUSIC", Path.Combine(AppContext.BaseDirectory, "Music"));
		Choose(SocialPlatformType.Zalvora, true);
		Boot();
		Assert.True(RunUntil(() => MenuManager.Current.ActiveScreen != null && !MenuManager.Current.InputIsBlocked));
		OpenPicker();
	}

	// What the ring's "Select song" button does.
	static void OpenPicker()
	{
		Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.Screens.Picker));
		Assert.True(Listed(3), "the picker did not list the songs");
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_MUSIC", null);
		base.Dispose();
	}

	// The titles of the rows on screen, in list order.
	static string[] Rows()
	{
		// With no picker or no rows yet, an empty array is used, so Rows can be polled during
		// loading without throwing.
		var rows = PickerManager.Current == null || PickerManager.Current.Rows == null ? new RowScript[0] : PickerManager.Current.Rows;
		// Rows are named by their list index, so ordering by the parsed name gives list order;
		// only rows active in the hierarchy count, and each is read as a TrackRowScript label.
		return rows.Where(r => r.gameObject.activeInHierarchy).OrderBy(r => int.Parse(r.name)).Select(r => ((TrackRowScript)r).label.text).ToArray();
	}

	// The library is read, the old rows have slid out and the new ones (count, or any) in.
	static bool Listed(int count = 0)
	{
		var grid = PickerManager.Current.Grid.transform;
		// Settled means the loading indicator is off, input is free and the visible rows match the
		// grid's active children one for one; a count of 0 accepts any non-empty list, as Listed()
		// does after the Recent tab.
		return RunUntil(() => !PickerManager.Current.LoadingLibraryIndicator.gameObject.activeSelf && !MenuManager.Current.InputIsBlocked
			&& Rows().Length == grid.Cast<Transform>().Count(t => t.gameObject.activeSelf) && (count == 0 ? Rows().Length > 0 : Rows().Length == count));
	}

	static void TapRow(string title)
	{
		// The grid child is named by the row's index among the visible titles; an unknown title
		// gives -1, a path that does not exist.
		Tap(Picker + "Scroll View/Grid/" + Array.IndexOf(Rows(), title));
	}

	// Picks the song and waits for its analysis; returns its track.
	static PalyaData Pick(string title)
	{
		TapRow(title);
		// The analysis counts as finished when progress is exactly 1 and the projection object is
		// shown.
		Assert.True(RunUntil(() => MusicData.Current.Progress == 1 && Engine.FindByPath(Progress + "Projection").activeSelf), "the analysis did not finish");
		return MusicData.Current.Palya;
	}

	static string Cubes(PalyaData track)
	{
		// Each cube is written as time:lane:type and the cubes are joined by spaces, so two tracks
		// can be compared as strings.
		return string.Join(" ", track.Cubes.Select(c => c.Time + ":" + c.Lane + ":" + c.Type));
	}

	[Fact]
	public void PickedSongGivesATrackWithCubesAndEachDifficultyItsOwn()
	{
		// NGUI's root scale: the preview drawn under it still gets its own 0.7.
		Engine.FindByPath("UI Root").transform.localScale = Vector3.one * (2f / 720);
		var track = Pick("Middle Road");
		// At one position per 10 ms, 6500 positions cover 65 s.
		Assert.True(track.Count >= 6500, "one position per 10 ms");
		// Snapping the distance of index 5 back with a snap of 5 gives index 5 again.
		Assert.Equal(5f, track.Distance2IndexSnap(track.Distances[5], 5));
		Assert.NotEmpty(track.Cubes);
		Assert.NotNull(track.StartRunway);
		Assert.True(track.StartRunway.Length > 0 && track.EndRunway.Length > 0, "a runway has no length");
		// The start button's _isSongReady field is read through SceneKit.Get and must turn true.
		Assert.True(RunUntil(() => (bool)SceneKit.Get(StartGameButton.Current, "_isSongReady")), "the start button was not enabled");
		Assert.Equal("100%", Engine.FindByPath(Progress + "Progress/Indicator/Percent").GetComponent<UILabel>().text);
		Assert.Equal(Difficulty.Easy, DifficultyLevel.CurrentDifficulty);
		Assert.True(RunUntil(() => Projection2.Current != null && Projection2.Current.CurrentProjection != null), "no preview");
		Assert.Equal(new Vector3(0.7f, 0.7f, 0.7f), Projection2.Current.CurrentProjection.transform.localScale);
		// Easy's cubes are kept as a string to compare with Normal's.
		var easy = Cubes(track);

		// One tap on the difficulty control moves it from Easy to Normal.
		Tap(Progress + "Difficulty/Difficulties");
		Assert.Equal(Difficulty.Normal, DifficultyLevel.CurrentDifficulty);
		Assert.True(RunUntil(() => Cubes(track) != easy), "the cubes did not change with the difficulty");
		// Splitting the joined string on spaces counts Easy's cubes, one item per cube.
		Assert.True(track.Cubes.Length > easy.Split(' ').Length, "Normal has more cubes than Easy");
	}

	[Fact]
	public void TheDifficultyOfTheLastRunIsWhereTheNextPickStarts()
	{
		P31Prefs.setBool("TutorialQuest", true);
		Pick("Middle Road");
		Tap(Progress + "Difficulty/Difficulties");
		Assert.True(RunUntil(() => Projection2.Current != null && Projection2.Current.CurrentProjection != null), "no preview");
		Tap(Progress + "Start");
		// The run has begun once the loaded level is the game scene.
		Assert.True(RunUntil(() => Application.loadedLevel == (int)Scene.Game), "no run");

		Restart();
		OpenPicker();
		Pick("Middle Road");
		// After the restart, the pick starts at Normal, the difficulty of the last run.
		Assert.True(RunUntil(() => DifficultyLevel.CurrentDifficulty == Difficulty.Normal, 5), "the pick starts on " + DifficultyLevel.CurrentDifficulty);
	}

	[Fact]
	public void TheSameSongGivesTheSameTrackTwice()
	{
		var first = Pick("Long Night");
		// The last position of the first track is kept to compare with the second.
		var end = first[first.Count - 1].Position;
		var cubes = Cubes(first);
		Tap(Progress + "Back");
		Assert.True(Listed(3));
		var second = Pick("Long Night");
		// The second pick gives a new object with the same count, end and cubes, so the analysis
		// ran again and gave the same track.
		Assert.NotSame(first, second);
		Assert.Equal(first.Count, second.Count);
		Assert.Equal(end, second[second.Count - 1].Position);
		Assert.Equal(cubes, Cubes(second));
	}

	[Fact]
	public void ASongUnder60SecondsShowsTheHintAndIsNotAnalysed()
	{
		TapRow("Short Beat");
		Frames(5);
		// After a few frames no analysis has started, as MusicData.Current stays null.
		Assert.Null(MusicData.Current);
		Assert.Equal(Localization.Get("trackTooShort"), Engine.FindByPath(Picker + "Unplayable Hint/Tooltip/Label").GetComponent<UILabel>().text);
		Tap(Picker + "Unplayable Hint");
		// Tapping the hint hides its tooltip.
		Assert.False(Engine.FindByPath(Picker + "Unplayable Hint/Tooltip").activeSelf);
	}

	[Fact]
	public void TypingFiltersAndTabsSwitchTheList()
	{
		// The first listing holds the three titles in this order.
		Assert.Equal(new[] { "Long Night", "Middle Road", "Short Beat" }, Rows());
		// The search matches more than titles: "alpha" keeps Middle Road, whose title does not
		// contain it.
		Engine.FindByPath(Picker + "Search").GetComponent<UIInput>().value = "alpha";
		Frames(2);
		Assert.Equal(new[] { "Middle Road" }, Rows());

		Tap(Picker + "Tabs/Artist");
		Assert.True(Listed(3));
		// The artist tab lists artist names in this order, one row per song.
		Assert.Equal(new[] { "Alpha Quartet", "Zed Trio", "Test Band" }, Rows());
		Tap(Picker + "Tabs/Bundled");
		Assert.True(Listed(1));
		Assert.Equal(new[] { "First Flight" }, Rows());
		// The chosen tab is saved under LastSelectedPickerTabKey as the filter type's number.
		Assert.Equal((int)PickerFilterButton.FilterType.Bundled, P31Prefs.getInt(MediaPickerSearchBox.LastSelectedPickerTabKey, 0));

		Pick("First Flight");
		Tap(Progress + "Back");
		Assert.True(Listed(1));
		Tap(Picker + "Tabs/Recent");
		// Recent may hold any number of songs, but the last pick comes first.
		Assert.True(Listed());
		Assert.Equal("First Flight", Rows()[0]);
	}
}
