// The scenes' after-run parts: the end screen and reward screens of the game, the toplist, highscores, quest and
// reward screens of the menu, and the quest manager both share.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using static SceneKit;

public static partial class Scenes
{
	// The quest manager counts the quest progress that the result upload sends, so it outlives the menu.
	static partial void LauncherAfterRun(GameObject entry)
	{
		// Obj with a parent makes QuestManager a child of entry and adds nothing else, so every
		// inspector field of the manager keeps the value its type gives it.
		Obj("QuestManager", entry, typeof(QuestManager));
	}

	static partial void AfterRunResources()
	{
		// Each name becomes both the clip's name and the tail of its resource path: a silent
		// two-second mono clip of 2 × 44100 = 88200 samples, returned by
		// Resources.Load("Audio/EndGameMusic/" + name).
		foreach (var name in new[] { "endgame-music-bestscore-level-b", "endgamemusic-currentscore" }) {
			Resource("Audio/EndGameMusic/" + name, Clip(name, 2f));
		}
	}

	static partial void GameAfterRun(GameObject ui)
	{
		var fix = Add<InGameRewardScreenFix>(ui, "Reward Screens");
		fix.RewardCamera = Add<Camera>(fix.gameObject, "Reward Camera");
		// The camera's object is switched off right after it is made, so the scene starts with the
		// reward camera inactive.
		fix.RewardCamera.gameObject.SetActive(false);
		// The menu scene calls this too, so each scene gets its own reward and unlock prefabs,
		// with bindings under ui.
		ArRewardScreens(ui);

		var root = Obj("EndGame Screen", ui, typeof(UIPanel));
		var end = root.AddComponent<EndGameScreenManager>();
		// ArFade finds the root's UIPanel as its UIRect instead of adding a widget, and sets its
		// alpha to 0 so the screen starts hidden.
		end.MainTweenAlpha = ArFade(root, 0f, 1f);
		end.Background = Sprite(root, "Background", "EndGameBackground");
		// This fade stops at 0.8, so the overlay only partly darkens what lies behind it.
		end.BlackOverlay = ArFade(Sprite(root, "BlackOverlay", "BlackOverlay").gameObject, 0f, 0.8f);
		// Keyframes (0, 0) and (1, 1) with tangents of 1 on both sides: a straight line whose
		// output equals its input.
		end.AnimationCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		end.TopWidget = Add<UIWidget>(root, "Top");
		end.TopTween = Tween<TweenPosition>(end.TopWidget.gameObject, 0.3f);
		end.ArtistAndTitleLabel = Label(end.TopWidget.gameObject, "ArtistAndTitle", "");
		end.BottomWidget = Add<UIWidget>(root, "Bottom");
		end.BottomTween = Tween<TweenPosition>(end.BottomWidget.gameObject, 0.3f);
		var middle = Add<UIWidget>(root, "Middle");
		// The middle widget starts with no height; MiddleOpener grows it from 0 to 400 over 0.3
		// seconds.
		middle.height = 0;
		end.MiddleOpener = Tween<TweenHeight>(middle.gameObject, 0.3f);
		end.MiddleOpener.from = 0;
		end.MiddleOpener.to = 400;
		end.MiddleSplitter = Sprite(middle.gameObject, "Splitter", "MiddleSplitter");
		end.MiddleSplitter.alpha = 0f;

		// Score against the best: one faded pair of labels per layout, the position tiers and the fireworks.
		var score = Add<EndGameScoreManager>(middle.gameObject, "Score");
		// Each ArPair makes a child holding a Score and a Position label and returns that child's
		// fade. Out arguments must be variables, so these label members are fields that the call
		// fills in directly.
		score.CurrentScoreAndPosition = ArPair(score.gameObject, "Current", out score.CurrentScoreLabel, out score.CurrentPositionLabel);
		score.BestScoreAndPosition = ArPair(score.gameObject, "Best", out score.BestScoreLabel, out score.BestPositionLabel);
		score.NewHighScoreAndPosition = ArPair(score.gameObject, "HighScore", out score.HighScoreLabel, out score.HighScorePositionLabel);
		score.OfflineScoreAndMaxScore = ArPair(score.gameObject, "Offline", out score.OfflineScoreLabel, out score.OfflineMaxScoreLabel);
		// One string serves as object name, sprite name and field name, e.g. "PositionFirst" and
		// "ScoreFirst". Ten sprites in all, each inactive; Set throws ArgumentException if
		// EndGameScoreManager has no field of that name.
		foreach (var tier in new[] { "TenToHundred", "FourToTen", "Third", "Second", "First" }) {
			foreach (var kind in new[] { "Position", "Score" }) {
				var go = Sprite(score.gameObject, kind + tier, kind + tier).gameObject;
				go.SetActive(false);
				Set(score, kind + tier, go);
			}
		}
		// The array is sized before the loop; each of the three firework objects holds a
		// ParticleSystem and starts inactive.
		score.particleSystems = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			score.particleSystems[i] = Obj("Firework " + i, score.gameObject, typeof(ParticleSystem));
			score.particleSystems[i].SetActive(false);
		}
		end.EndScoreManager = score;

		var level = Add<EndGameLevel>(middle.gameObject, "Level");
		level.Fader = ArFade(level.gameObject, 0f, 1f);
		level.LevelProgress = ArBar(level.gameObject, "LevelProgress");
		level.BoosterProgress = ArBar(level.gameObject, "BoosterProgress");
		level.LeftLvlLabel = Label(level.gameObject, "Left", "");
		level.RightLvlLabel = Label(level.gameObject, "Right", "");
		// "x2.5" is only the label's starting text.
		level.BoostedCoinLabel = Label(level.gameObject, "Boosted", "x2.5");
		level.BoostedIcon = Sprite(level.gameObject, "BoostedIcon", "Booster");
		level.BoostedColor = new Color(1f, 0.8f, 0.1f);
		end.Level = level;

		var coin = Add<EndGameCoin>(middle.gameObject, "Coins");
		coin.Fader = ArFade(coin.gameObject, 0f, 1f);
		coin.GainedCoins = Label(coin.gameObject, "Gained", "0");
		coin.BoostedCoins = Label(coin.gameObject, "Boosted", "+0");
		// The button's onClick calls coin.BoosterClicked, and Pulse is a scale tween on that same
		// button object, growing it to 1.2 × 1.2.
		coin.Pulse = Tween<TweenScale>(Button(coin.gameObject, "Booster", coin, "BoosterClicked").gameObject, 0.3f);
		coin.Pulse.to = new Vector3(1.2f, 1.2f, 1f);
		end.Coin = coin;

		var rank = Add<EndGameRank>(middle.gameObject, "Rank");
		rank.Fader = ArFade(rank.gameObject, 0f, 1f);
		rank.RankTexture = Add<UITexture>(rank.gameObject, "Medal");
		rank.RankIndicator = Add<UITexture>(rank.gameObject, "Indicator");
		rank.RankLabel = Label(rank.gameObject, "Rank", "");
		rank.RankNameLabel = Label(rank.gameObject, "RankName", "");
		end.Rank = rank;

		// Share, toplist and replay fade in once the upload has answered.
		var bottom = end.BottomWidget.gameObject;
		// These three buttons are not faded, so they start fully visible; their components are not
		// kept, only the faded ones below are handed to the manager.
		ArEndButton<EndGameQuitButton>(bottom, "Quit", false);
		ArEndButton<EndGameQuitToMenuButton>(bottom, "Menu", false);
		ArEndButton<EndGameRestartButton>(bottom, "Restart", false);
		end.ToplistButton = ArEndButton<EndGameToplistButton>(bottom, "Toplist", true);
		end.FBButton = ArEndButton<FacebookButton>(bottom, "Share", true);
		end.EPShareButton = ArEndButton<EndGameEveryPlayShareScript>(bottom, "Share Video", true);
		end.EPReplayButton = ArEndButton<EndGameEveryPlayWatchReplayScript>(bottom, "Replay", true);
	}

	static partial void MenuAfterRun(GameObject ui)
	{
		ArRewardScreens(ui);

		// The toplist of one track: the container must wake before its filters.
		var root = Obj("Toplist Screen", ui);
		// The screen and its container hold references to each other, set here in both directions.
		var screen = root.AddComponent<ToplistScreen>();
		var top = Add<ToplistContainer>(root, "Toplist");
		screen.Toplist = top;
		top.Toplistscreen = screen;
		screen.ToplistLoading = ArLoading(root);
		top.SongIDLabel = Label(root, "Song", "");
		top.DurationLabel = Label(root, "Duration", "");
		top.Odd = new Color32(40, 40, 60, 255);
		top.Even = new Color32(60, 60, 90, 255);
		// The view clips the list to 600 wide by 1000 tall.
		ArListView(top, 600);
		// A null parent makes the row a scene root. It is sized 600 × 90 before Collider, so the
		// box matches that size, and it is then kept out of the scene as the toplist's row prefab.
		var row = Sprite(null, "Row", "ToplistRow");
		row.width = 600;
		row.height = 90;
		Collider(row.gameObject);
		var rs = row.gameObject.AddComponent<HighscoreToplistRowScript>();
		rs.thisSprite = rs.Background = row;
		rs.widget = row;
		rs.Tween = Tween<TweenPosition>(row.gameObject, 0.3f);
		rs.PlaceLabel = Label(row.gameObject, "Place", "");
		rs.label = Label(row.gameObject, "Name", "");
		rs.ScoreLabel = Label(row.gameObject, "Score", "");
		Set(top, "Prefab", Prefab(row.gameObject).GetComponent<HighscoreToplistRowScript>());
		// Also made as a scene root and then turned into a prefab; the notice label slides over a
		// Distance of 600.
		var notice = Obj("NoResult", null).AddComponent<NoResultTween>();
		notice.Distance = 600f;
		notice.Tween = Tween<TweenPosition>(Label(notice.gameObject, "Notice", "No results").gameObject, 0.3f);
		top.NoResultPrefab = Prefab(notice.gameObject).GetComponent<NoResultTween>();
		var diffs = new[] { "Easy", "Normal", "Hard" };
		top.DiffIndicators = new TweenColor[diffs.Length];
		for (int i = 0; i < diffs.Length; i++) {
			// A lambda captures the variable itself, and the for loop has a single i, so without
			// this copy every tab would call SetDiff(3) once the loop ends.
			int d = i;
			var tab = Button(root, diffs[i], null, null);
			EventDelegate.Add(tab.onClick, () => top.SetDiff(d));
			top.DiffIndicators[i] = Tween<TweenColor>(tab.gameObject, 0.3f);
			top.DiffIndicators[i].to = new Color(1f, 0.9f, 0.2f);
		}
		top.Global = ArFilter(root, "Global", ToplistContainer.ToplistType.Global);
		top.Friends = ArFilter(root, "Friends", ToplistContainer.ToplistType.Friends);
		Sprite(root, "Back", "Back").gameObject.AddComponent<ToplistBackButton>();

		// The player's played tracks, newest first; a track opens its toplist.
		var hs = Obj("Highscores Screen", ui).AddComponent<HighscoresScreen>();
		var self = Sprite(hs.gameObject, "Self", "PlayerButton");
		Collider(self.gameObject);
		// The generic RowScript is closed over IUserProfile; the sprite gets a collider first so
		// taps reach it.
		hs.SelfButton = self.gameObject.AddComponent<RowScript<IUserProfile>>();
		hs.SelfButton.label = Label(self.gameObject, "Name", "");
		hs.PlayedList = Add<Container>(hs.gameObject, "Played");
		ArListView(hs.PlayedList, 600);
		// The track row gets its width of 600 before Collider, so the box is as wide as the list.
		var track = Sprite(null, "Track", "TrackRow");
		track.width = 600;
		Collider(track.gameObject);
		var tr = track.gameObject.AddComponent<HighscoresScreen.TrackRow>();
		tr.thisSprite = track;
		tr.widget = track;
		tr.label = Label(track.gameObject, "Title", "");
		Set(hs.PlayedList, "Prefab", Prefab(track.gameObject).GetComponent<HighscoresScreen.TrackRow>());
		var back = Sprite(hs.gameObject, "Back", "Back").gameObject;
		Collider(back);
		back.AddComponent<PreviousScreenButton>();

		// Today's quest: the button on the main menu and its screen.
		var qs = Obj("Quest Screen", ui, typeof(UIWidget));
		var quest = qs.AddComponent<QuestScreenManager>();
		Set(quest, "AlphaTween", ArFade(qs, 0f, 1f));
		Set(quest, "BG", Sprite(qs, "Background", "QuestBackground"));
		// Added switched off, so it holds no input until it is enabled.
		var blocker = Obj("Blocker", qs).AddComponent<BoxCollider>();
		blocker.enabled = false;
		Set(quest, "InputBlocker", blocker);
		var details = Obj("Details", qs);
		Set(quest, "QuestDetailsTween", ArFade(details, 0f, 1f));
		Set(quest, "TitleLabel", Label(details, "Title", ""));
		Set(quest, "ObjectiveLabel", Label(details, "Objective", ""));
		var cube = Sprite(details, "Cube", "QuestCube").gameObject;
		cube.SetActive(false);
		Set(quest, "QuestCube", cube);
		Set(quest, "Loading", ArLoading(qs));
		Button(qs, "Close", quest, "Close");
		// The quest screen is switched off only after all its children and fields are set.
		qs.SetActive(false);
		// Find with a plain name looks only among ui's direct children; if there is no "MainMenu
		// Screen", the quest button goes straight under ui.
		var menu = ui.transform.Find("MainMenu Screen");
		var qb = Sprite(menu != null ? menu.gameObject : ui, "Quest Button", "QuestButton");
		Collider(qb.gameObject);
		var highlight = Sprite(qb.gameObject, "Highlight", "QuestActive");
		var button = qb.gameObject.AddComponent<QuestButton>();
		Set(button, "QuestScreen", quest);
		// ArFade sets the sprite's alpha to 0.3 at once, so the button starts dimmed, not hidden.
		Set(button, "ButtonAlpha", ArFade(qb.gameObject, 0.3f, 1f));
		Set(button, "activateTween", ArFade(highlight.gameObject, 0f, 1f));

		// A toplist entry's details; its delete button shows on the player's own game.
		var popup = Obj("Highscore Popup", null).AddComponent<HighscorePopup>();
		// Built as a scene root with its blocker switched off, then turned into a prefab below.
		popup.Blocker = Obj("Blocker", popup.gameObject).AddComponent<BoxCollider>();
		popup.Blocker.enabled = false;
		popup.Background = Sprite(popup.gameObject, "Window", "PopupWindow");
		popup.PopupWindow = popup.Background.gameObject;
		popup.Tweens = new UITweener[] { ArFade(popup.PopupWindow, 0f, 1f) };
		popup.Title = Label(popup.PopupWindow, "Title", "");
		popup.Message = Label(popup.PopupWindow, "Message", "");
		// The delete button is a PopupButton subtype, so both fit one array; ArPopupKey makes each
		// label's localization key equal to the button's name.
		popup.Buttons = new PopupButton[] { ArPopupKey<PopupButton>(popup.PopupWindow, "Close"), ArPopupKey<DeleteGameButton>(popup.PopupWindow, "Delete") };
		Prefab(popup.gameObject);
		// Only a PopupBinder already in the loaded scene gets the popup; if none is found, the
		// prefab is made but nothing is given it.
		var binder = Object.FindObjectOfType<PopupBinder>();
		if (binder != null) {
			binder.HighscorePopupPrefab = popup;
		}
	}

	// The reward screen and unlock screen prefabs with their bindings, one pair per scene.
	static void ArRewardScreens(GameObject ui)
	{
		// Built as a scene root, faded to start at alpha 0, then turned into a prefab, whose
		// component goes to the binding.
		var reward = Obj("Reward Screen", null, typeof(UIWidget)).AddComponent<RewardScreenManager>();
		Set(reward, "ShowTween", ArFade(reward.gameObject, 0f, 1f));
		Set(reward, "Title", Label(reward.gameObject, "Title", ""));
		var box = Sprite(reward.gameObject, "Box", "RewardBox");
		Collider(box.gameObject);
		var tap = box.gameObject.AddComponent<RewardBoxTapScript>();
		tap.CoinLabel = Label(box.gameObject, "Coins", "0");
		tap.GemLabel = Label(box.gameObject, "Gems", "0");
		Set(reward, "_rewardAnimController", tap);
		Button(reward.gameObject, "Close", reward, "Close");
		// The binding's Prefab is set by reflection here but assigned directly on the unlock
		// binding below.
		Set(Add<RewardScreenBinding>(ui, "Reward Binding"), "Prefab", Prefab(reward.gameObject).GetComponent<RewardScreenManager>());

		var unlock = Obj("Unlock Screen", null, typeof(UIWidget)).AddComponent<UnlockScreen>();
		unlock.Fader = ArFade(unlock.gameObject, 0f, 1f);
		unlock.ItemNameLabel = Label(unlock.gameObject, "ItemName", "");
		unlock.ModelContainer = Obj("Model", unlock.gameObject);
		unlock.ItemContainer = Obj("Item", unlock.ModelContainer);
		Obj("FullScreen", unlock.gameObject, typeof(UIWidget), typeof(GoFullScreen));
		Button(unlock.gameObject, "Close", unlock, "CloseButtonClicked");
		Add<UnlockScreenBinding>(ui, "Unlock Binding").Prefab = Prefab(unlock.gameObject).GetComponent<UnlockScreen>();
	}

	// A tween as scenes hold them: off until played.

	// A widget faded from one alpha to another, starting at the first.
	static TweenAlpha ArFade(GameObject go, float from, float to)
	{
		// Reuses any UIRect already there, widget or panel, otherwise adds a UIWidget. The alpha
		// is set to from, so the object starts where its tween starts.
		var w = go.GetComponent<UIRect>() ?? go.AddComponent<UIWidget>();
		w.alpha = from;
		// Duration is always 0.3 seconds, and Tween adds the tween switched off.
		var t = Tween<TweenAlpha>(go, 0.3f);
		t.from = from;
		t.to = to;
		return t;
	}

	static TweenAlpha ArPair(GameObject parent, string name, out UILabel score, out UILabel position)
	{
		var go = Obj(name, parent);
		score = Label(go, "Score", "");
		position = Label(go, "Position", "");
		return ArFade(go, 0f, 1f);
	}

	static UIProgressBar ArBar(GameObject parent, string name)
	{
		var bar = Add<UIProgressBar>(parent, name);
		// The fill child is named "Fill", but its sprite name is the bar's name, e.g.
		// "LevelProgress".
		bar.foregroundWidget = Sprite(bar.gameObject, "Fill", name);
		return bar;
	}

	static T ArEndButton<T>(GameObject parent, string name, bool faded) where T : Component
	{
		var go = Sprite(parent, name, name).gameObject;
		Collider(go);
		if (faded) {
			// The returned fade is not kept; the button simply starts at alpha 0.
			ArFade(go, 0f, 1f);
		}
		return go.AddComponent<T>();
	}

	static LoadingRotation ArLoading(GameObject parent)
	{
		var spin = Sprite(parent, "Loading", "Spinner");
		var loading = spin.gameObject.AddComponent<LoadingRotation>();
		loading.Widget = spin;
		loading.Error = Sprite(spin.gameObject, "Error", "LoadingError");
		loading.Error.gameObject.SetActive(false);
		// The Error child is hidden first, then the spinner, so both start inactive until shown.
		spin.gameObject.SetActive(false);
		return loading;
	}

	// A vertical pooled list: a clipped scroll view holding the grid and the placeholder.
	static void ArListView(Container list, int width)
	{
		var view = Obj("View", list.gameObject, typeof(UIPanel));
		// baseClipRegion is (centre x, centre y, width, height): a window of width × 1000 centred
		// on the view's origin.
		view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, width, 1000f);
		Set(list, "ScrollView", view.AddComponent<UIScrollView>());
		Set(list, "GridStyle", Container.ContainerStyle.Vertical);
		list.Grid = Add<UIGrid>(view, "Grid");
		// Cells are 100 high, so the 90-high toplist rows leave a 10-unit gap between them.
		list.Grid.cellHeight = 100f;
		list.PlaceHolder = Add<UIWidget>(view, "PlaceHolder");
	}

	static ToplistFilter ArFilter(GameObject parent, string name, ToplistContainer.ToplistType type)
	{
		var go = Sprite(parent, name, name).gameObject;
		Collider(go);
		var filter = go.AddComponent<ToplistFilter>();
		filter.Type = type;
		filter.Tween = Tween<TweenColor>(go, 0.3f);
		// The same highlight colour the difficulty tabs tween to.
		filter.Tween.to = new Color(1f, 0.9f, 0.2f);
		return filter;
	}

	// A popup button: its label's localization key is what it reports.
	static T ArPopupKey<T>(GameObject parent, string key) where T : PopupButton
	{
		var go = Sprite(parent, key, key).gameObject;
		Collider(go);
		// Text puts key in the label both as its text and as its UILocalize key.
		Text(go, "Label", key);
		return go.AddComponent<T>();
	}
}
