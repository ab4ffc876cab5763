// The picker's part of the scenes: the analysis settings under EntryPoint, the picker and progress screens, the bundled music.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// The game's one bundled song: assets/Musics/Song1/Music.mp3 beside the program.
	static partial void PickerResources()
	{
		// The song list lives in an in-memory ScriptableObject, which Resource registers under
		// MediaLibraryManager.BundledMusicPath. It is never loaded from disk.
		var bundled = ScriptableObject.CreateInstance<BundledMusicCollection>();
		// RootUrl is relative ("Song1/"), so the track's files are found under the bundled music
		// folder, not by an absolute path.
		bundled.Musics = new[] { new BundledMusic { RootUrl = "Song1/", Artist = "Zalvora", Title = "First Flight", Duration = 62 } };
		Resource(MediaLibraryManager.BundledMusicPath, bundled);
	}

	// Per difficulty (Easy, Normal, Hard): fewer, weaker-triggered cubes and more good ones on the easier levels.
	static readonly float[] Threshold = { 0.3f, 0.2f, 0.12f }, MinGap = { 0.5f, 0.3f, 0.15f }, MaxGap = { 3f, 2f, 1f };
	/// <summary>
	/// Each of these six arrays is indexed by the Difficulty value, and the loops below run d from
	/// 0 to 2. All six must keep exactly three entries, or the loops throw
	/// IndexOutOfRangeException. For example, Hard (d = 2) gets threshold 0.12, gaps from 0.15 to
	/// 1, density 2, good ratio 0.35 and reaction multiplier 2.
	/// </summary>
	static readonly float[] Density = { 0.5f, 1f, 2f }, GoodRatio = { 0.6f, 0.45f, 0.35f }, Reaction = { 4f, 3f, 2f };

	/// <summary>
	/// Builds the song managers, the per-difficulty tuning and the two runways under the entry
	/// object, so they exist in both menu and game.
	/// </summary>
	static partial void LauncherPicker(GameObject entry)
	{
		Add<MediaLibraryManager>(entry, "MediaLibraryManager");
		// The rate is set on the returned component, so the manager is configured before it first
		// runs.
		Add<MusicDataManager>(entry, "MusicDataManager").CollisionSampleRate = 20f;
		for (int d = 0; d < 3; d++) {
			// One child per difficulty carries both a CubeDataManager and a CubeSortDataManager,
			// tagged with the same Difficulty. (Difficulty)d names it, for example "Tuning Easy",
			// or prints the number if the enum has no member for d.
			var tuning = Obj("Tuning " + (Difficulty)d, entry);
			var cubes = tuning.AddComponent<CubeDataManager>();
			cubes.Difficulty = (Difficulty)d;
			cubes.BaseThreshold = Threshold[d];
			cubes.MinimumTimeBetweenCubes = MinGap[d];
			cubes.MaximumTimeBetweenCubes = MaxGap[d];
			var sort = tuning.AddComponent<CubeSortDataManager>();
			sort.Difficulty = (Difficulty)d;
			sort.CubeDensity = Density[d];
			sort.GoodRatio = GoodRatio[d];
			sort.ReactionTimeMulti = Reaction[d];
			// Both difficulties get the same run-length limits: between 2 and 4 consecutive cubes.
			sort.MinConsecutive = 2;
			sort.MaxConsece = 4;
		}
		// Two RunwayData objects, named "Start Runway" and "End Runway". Each lasts 3 seconds with
		// the same speed curve.
		foreach (var position in new[] { RunwayData.RunwayPosition.Start, RunwayData.RunwayPosition.End }) {
			var runway = Add<RunwayData>(entry, position + " Runway");
			runway.Position = position;
			runway.RunwayTime = 3f;
			// EaseInOut(0, 0, 1, 1) maps normalized time 0..1 onto 0..1, slow at both ends.
			runway.SpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		}
	}

	static partial void MenuPicker(GameObject ui)
	{
		var screen = Obj("Picker Screen", ui).AddComponent<PickerScreen>();
		// FallBackToMenu sends this Back button to the menu rather than to a named target screen.
		Button(screen.gameObject, "Back", null, null, "Back").gameObject.AddComponent<SwitchScreenButton>().FallBackToMenu = true;

		// The list: a clipped vertical scroll view whose grid holds the pooled rows.
		var view = Obj("Scroll View", screen.gameObject, typeof(UIPanel));
		// NGUI reads the Vector4 as centre (0, -400) and size 600 by 800, so the visible area
		// spans y from -800 to 0. The 600 width matches the row width set in PickerRow.
		view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -400, 600, 800);
		var scroll = view.AddComponent<UIScrollView>();
		scroll.movement = UIScrollView.Movement.Vertical;
		var picker = Add<PickerManager>(screen.gameObject, "Picker");
		picker.Grid = Add<UIGrid>(view, "Grid");
		picker.Grid.arrangement = UIGrid.Arrangement.Vertical;
		// With 100-unit cells and an 800-unit clip height, eight rows show at a time.
		picker.Grid.cellHeight = 100;
		picker.PlaceHolder = Add<UIWidget>(view, "PlaceHolder");
		picker.LoadingLibraryIndicator = FillComponentFields(Add<LoadingRotation>(screen.gameObject, "Loading"));
		// A blank 2×2 texture is used for tracks with no album art.
		picker.NoArt = new Texture2D(2, 2);
		picker.Pickerscreen = screen;
		// Rows alternate between these two colours by their index parity.
		picker.Even = new Color32(40, 40, 60, 255);
		picker.Odd = new Color32(30, 30, 45, 255);
		Set(picker, "ScrollView", scroll);
		// Two zeroed floats.
		Set(picker, "Offset", new float[2]);
		Set(picker, "GridStyle", Container.ContainerStyle.Vertical);

		// The search box: typing filters the list; its message shows when a tab has no tracks.
		var search = Obj("Search", screen.gameObject, typeof(UISprite), typeof(BoxCollider));
		var box = search.AddComponent<MediaPickerSearchBox>();
		box.mContainer = picker;
		box.Input = search.AddComponent<UIInput>();
		box.Input.label = Label(search, "Label", "Search");
		box.SearchSpriteChanger = search.AddComponent<ChangeSpriteOnSelect>();
		box.SearchSpriteChanger.Sprite = search.GetComponent<UISprite>();
		// The chained assignment both sets the sprite to "Search" and stores that same name as the
		// normal sprite, so the two cannot drift apart.
		box.SearchSpriteChanger.NormalSprite = search.GetComponent<UISprite>().spriteName = "Search";
		box.SearchSpriteChanger.SelectedSprite = "SearchSelected";
		var none = Label(screen.gameObject, "NoEntryFound", "");
		// The label starts transparent. The tween below fades it in from 0 when a tab has no
		// tracks.
		none.alpha = 0;
		Collider(none.gameObject);
		box.NoEntryFound = Tween<TweenAlpha>(none.gameObject, 0.3f);
		box.NoEntryFound.from = 0;
		Set(box, "SearchboxCollider", search.GetComponent<BoxCollider>());
		Set(picker, "SearchBox", box);

		// The tabs, each highlighted by its colour tween.
		var tabs = Obj("Tabs", screen.gameObject);
		// One tab per FilterType member, in declaration order, so a new enum member gets a tab
		// without changes here.
		foreach (PickerFilterButton.FilterType type in Enum.GetValues(typeof(PickerFilterButton.FilterType))) {
			var tab = Button(tabs, type.ToString(), null, null, type.ToString()).gameObject.AddComponent<PickerFilterButton>();
			tab.Type = type;
			tab.Tween = Tween<TweenColor>(tab.gameObject, 0.3f);
			tab.Tween.from = Dim;
		}

		// The hint shown by a tap on a track that cannot be played; a tap on it closes it.
		var hint = Obj("Unplayable Hint", screen.gameObject, typeof(BoxCollider));
		screen.UnplayableIndicator = hint.AddComponent<UnplayableSongTutorial>();
		var tooltip = Sprite(hint, "Tooltip", "Tooltip");
		// The tooltip and its collider start off. The component is handed both so it can switch
		// them on and back off when tapped.
		tooltip.gameObject.SetActive(false);
		hint.GetComponent<BoxCollider>().enabled = false;
		Set(screen.UnplayableIndicator, "_myBounds", tooltip);
		Set(screen.UnplayableIndicator, "_objectToDisable", tooltip.gameObject);
		Set(screen.UnplayableIndicator, "_colliderToDisable", hint.GetComponent<BoxCollider>());
		Set(screen.UnplayableIndicator, "_helpLabel", Label(tooltip.gameObject, "Label", ""));

		// The row prefab is built before MenuProgress runs, and this screen is passed in so the
		// progress screen's Back button can return to it.
		screen.Picker = picker;
		screen.RowPrefab = PickerRow();
		MenuProgress(ui, screen);
	}

	// A row: background sprite (colour and collider), title, artist, duration and the two "cannot play" icons.
	static PickerRowPoolObject PickerRow()
	{
		var go = new GameObject("PickerRow");
		var sprite = go.AddComponent<UISprite>();
		sprite.spriteName = "Row";
		// Matches the 600-wide clip region of the scroll view.
		sprite.width = 600;
		Collider(go);
		Tween<TweenPosition>(go, 0.3f);
		// Lets a drag that starts on a row scroll the list instead of being swallowed by the row's
		// collider.
		go.AddComponent<UIDragScrollView>();
		var row = go.AddComponent<TrackRowScript>();
		// The same sprite serves as both the widget and the sprite reference.
		row.widget = row.thisSprite = sprite;
		row.label = Label(go, "Label", "");
		row.Title = Label(go, "Title", "");
		row.DurationLabel = Label(go, "Duration", "");
		row.AlbumArt = Add<UITexture>(go, "AlbumArt");
		row.ICloudSprite = Sprite(go, "ICloud", "ICloud");
		row.InvalidDurationSprite = Sprite(go, "InvalidDuration", "InvalidDuration");
		go.AddComponent<PickerRowPoolObject>().RowScript = row;
		// Prefab turns the built row into a template, and the picker gets its pool component.
		return Prefab(go).GetComponent<PickerRowPoolObject>();
	}

	// The screen after a pick: progress bar, start button, difficulty, preview line and the track's server info.
	// It starts inactive, so its parts wake when it first opens, with a song picked.
	static void MenuProgress(GameObject ui, PickerScreen picker)
	{
		var screen = Obj(PickerScreen.ProgressScreenName, ui);
		screen.SetActive(false);
		screen.AddComponent<MenuScreen>();
		// Back returns to the picker screen passed in, not to the menu.
		Button(screen, "Back", null, null, "Back").gameObject.AddComponent<SwitchScreenButton>().TargetScreen = picker;

		var info = Add<MusicInfoData>(screen, "Info");
		info.Artist = Label(info.gameObject, "Artist", "");
		info.Title = Label(info.gameObject, "Title", "");
		info.MaxScore = Label(info.gameObject, "MaxScore", "");
		info.HotlistObject = Sprite(info.gameObject, "Hotlist", "Hotlist").gameObject;
		info.HotlistLabel = Label(info.HotlistObject, "Label", "");
		info.HotlistObject.SetActive(false);
		var scores = Sprite(info.gameObject, "Highscores", "Highscores");
		info.HighscoreContainer = scores.gameObject;
		info.HighscoreElements = Tween<TweenPosition>(scores.gameObject, 0.3f);
		info.ProjectionTween = Tween<TweenTransform>(info.gameObject, 0.3f);
		// Five highscore lines, and the loop below fills each of the four arrays at the same
		// index.
		info.Ranks = new UILabel[5];
		info.Players = new UILabel[5];
		info.Scores = new UILabel[5];
		info.Backgrounds = new TweenColor[5];
		for (int i = 0; i < 5; i++) {
			var line = Sprite(scores.gameObject, "Row " + i, "ScoreRow");
			info.Backgrounds[i] = Tween<TweenColor>(line.gameObject, 0.3f);
			info.Ranks[i] = Label(line.gameObject, "Rank", "");
			info.Players[i] = Label(line.gameObject, "Player", "");
			info.Scores[i] = Label(line.gameObject, "Score", "");
		}
		scores.gameObject.SetActive(false);

		// The difficulty selector: a swipe (here a tap) centres the next difficulty; the dots show the chosen one.
		var diffView = Obj("Difficulty", screen, typeof(UIPanel));
		var diffScroll = diffView.AddComponent<UIScrollView>();
		var diffs = Obj("Difficulties", diffView);
		var diff = diffs.AddComponent<DiffSet>();
		diff.Script = diffs.AddComponent<UICenterOnChild>();
		diff.DScrollView = diffs.AddComponent<UIDragScrollView>();
		diff.DScrollView.scrollView = diffScroll;
		diff.DragCollider = Collider(diffs);
		diff.Movement = UIScrollView.Movement.Horizontal;
		for (int d = 0; d < 3; d++) {
			// The labels sit 200 units apart on x (0, 200, 400), in sibling order Easy, Normal,
			// Hard.
			Label(diffs, d + " " + (Difficulty)d, ((Difficulty)d).ToString()).transform.localPosition = new Vector3(200 * d, 0, 0);
		}
		var swipe = diffs.AddComponent<UIButton>();
		EventDelegate.Add(swipe.onClick, () => {
			var current = diff.Script.centeredObject;
			// The three labels are the only children of diffs, so the index wraps over them. With
			// nothing centred, it picks index 1 (Normal). With index 2 centred, (2 + 1) % 3 = 0
			// wraps back to Easy.
			int next = current == null ? 1 : (current.transform.GetSiblingIndex() + 1) % diffs.transform.childCount;
			diff.Script.CenterOn(diffs.transform.GetChild(next));
		});
		var dots = Add<DifficultyBogyeszManager>(screen, "Dots");
		// One dot per difficulty. Each dot's colour tween starts from Dim.
		dots.Bogyeszok = new TweenColor[3];
		for (int d = 0; d < 3; d++) {
			dots.Bogyeszok[d] = Tween<TweenColor>(Sprite(dots.gameObject, "Dot " + d, "Dot").gameObject, 0.3f);
			dots.Bogyeszok[d].from = Dim;
		}

		var progress = Add<MusicProgress>(screen, "Progress");
		// The progress component stays disabled until something enables it.
		progress.enabled = false;
		progress.IndicatorObject = Add<UIWidget>(progress.gameObject, "Indicator").gameObject;
		progress.ProgressFill = Sprite(progress.IndicatorObject, "Fill", "ProgressFill");
		progress.ProgressFill.type = UIBasicSprite.Type.Filled;
		progress.ProgressLabel = Label(progress.IndicatorObject, "Percent", "0%");
		progress.ProgressTween1 = Tween<TweenAlpha>(progress.IndicatorObject, 0.3f);
		// The indicator's alpha tween goes to 0 and its scale tween to 1.2.
		progress.ProgressTween1.to = 0;
		progress.ProgressTween2 = Tween<TweenScale>(progress.IndicatorObject, 0.3f);
		progress.ProgressTween2.to = Vector3.one * 1.2f;
		progress.Shadow = Obj("Shadow", progress.gameObject);
		var start = Button(screen, "Start", null, null, "Start").gameObject.AddComponent<StartGameButton>();
		start.Tween = Tween<TweenColor>(start.gameObject, 0.3f);
		start.Tween.from = Dim;
		// The progress component holds the start button, so its state can be tied to analysis
		// progress.
		progress.StartButton = start;

		var projection = Add<Projection2>(screen, "Projection");
		projection.ProjectionResolution = 100;
		projection.LineMaterial = new Material((Shader)null);
		projection.Size = 100;
		projection.LineSize = 2;
		projection.StartColor = Color.cyan;
		projection.EndColor = Color.blue;
	}

	/// <summary>
	/// Opaque mid-grey, used as the "from" colour of the tab, dot and start-button colour tweens.
	/// </summary>
	static readonly Color Dim = new Color(0.5f, 0.5f, 0.5f, 1f);
}
