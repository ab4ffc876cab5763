// The core part of the scenes: what login needs beside EntryPoint, the menu's frame (MenuManager, the main menu and its ring), the joining of the menu's screens, and the loading scene.
using System;
using MeldeNor.Advertisement;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// Login saves the ad-free flag through AdManager (with its ad networks as children); the ring's Everyplay button needs EveryplayController.
	static partial void LauncherCore(GameObject entry)
	{
		var ads = Obj("AdManager", entry);
		Obj("Chartboost", ads, typeof(AdProviderChartBoost));
		Obj("HeyZap", ads, typeof(AdProviderHeyZap));
		Obj("AerServ", ads, typeof(AdProviderAerServ));
		ads.AddComponent<AdManager>();
		entry.AddComponent<EveryplayController>();
	}

	// MenuManager with its input blocker and MenuManagerExtend; the "MainMenu Screen" (fading in and out) with the ring, the currencies and the menu music.
	static partial void MenuCore(GameObject ui)
	{
		Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		var perspective = Obj("PerspectiveCamera", null, typeof(Camera));
		perspective.SetActive(false);

		var go = Obj("MenuManager", ui);
		var manager = go.AddComponent<MenuManager>();
		manager.InputBlocker = Add<BoxCollider>(go, "InputBlocker");
		manager.InputBlocker.size = new Vector3(Screen.width, Screen.height, 0);
		manager.InputBlocker.enabled = false;
		var extend = go.AddComponent<MenuManagerExtend>();
		extend.PerspectiveCamera = perspective.GetComponent<Camera>();
		extend.NoUserImage = new Texture2D(2, 2) { name = "NoUserImage" };

		var screen = Obj("MainMenu Screen", ui, typeof(UIPanel));
		var fade = Tween<TweenAlpha>(screen, 0.25f);
		fade.from = 0;
		fade.to = 1;
		screen.AddComponent<TweenAnimatedScreen>().Tweens = new UITweener[] { fade };
		manager.StartScreen = screen.GetComponent<MenuScreen>();

		var menu = screen.AddComponent<MainMenu>();
		menu.BGM = screen.AddComponent<AudioSource>();
		menu.BGM.clip = Clip("MenuMusic", 60);
		menu.BGM.loop = true;
		menu.rota = Ring(screen);
		menu.StoreBadge = menu.rota.Badges[(int)MainMenuButtonType.Store].GetComponent<TweenAlpha>();

		var money = Add<MainMenuCurrencies>(screen, "Currencies");
		money.Container = Add<UIWidget>(money.gameObject, "Container");
		Sprite(money.Container.gameObject, "CoinIcon", "coin");
		money.CoinLabel = Label(money.Container.gameObject, "Coins", "0");
		Sprite(money.Container.gameObject, "CrystalIcon", "crystal");
		money.CrystalLabel = Label(money.Container.gameObject, "Crystals", "0");
	}

	static readonly string[] RingLabels = { "Select song", "Store", "Toplist", "Settings", "Everyplay" };

	// The five buttons in MainMenuButtonType order; each plays the click sound, and all but Everyplay switch to a screen (MenuLink sets which).
	static EllipseRotation Ring(GameObject screen)
	{
		var ring = Add<EllipseRotation>(screen, "Ring");
		var names = Enum.GetNames(typeof(MainMenuButtonType));
		int n = names.Length;
		ring.Buttons = new Transform[n];
		ring.Backgrounds = new UITexture[n];
		ring.Icons = new UIBasicSprite[n];
		ring.Lights = new UIBasicSprite[n];
		ring.Circles = new UISprite[n];
		ring.PulseLights = new UISprite[n];
		ring.Labels = new UILabel[n];
		ring.Reflections = new UIWidget[n];
		ring.Badges = new UIWidget[n];
		ring.Colliders = new BoxCollider[0];
		for (int i = 0; i < n; i++) {
			var b = Obj(names[i], ring.gameObject);
			b.AddComponent<BoxCollider>().size = new Vector3(200, 200, 0);
			ring.Buttons[i] = b.transform;
			ring.Backgrounds[i] = Add<UITexture>(b, "Background");
			ring.Icons[i] = Sprite(b, "Icon", names[i]);
			ring.Lights[i] = Sprite(b, "Light", "ButtonLight");
			ring.Circles[i] = Sprite(b, "Circle", "ButtonCircle");
			ring.PulseLights[i] = Sprite(b, "PulseLight", "PulseLight");
			var pulse = Tween<TweenColor>(ring.PulseLights[i].gameObject);
			pulse.from = Color.white;
			pulse.to = new Color(1, 1, 1, 0);
			pulse.style = UITweener.Style.PingPong;
			ring.Labels[i] = Label(b, "Label", RingLabels[i]);
			ring.Reflections[i] = Sprite(b, "Reflection", "ButtonReflection");
			b.AddComponent<OnClickPlaySound>().SoundToPlay = Sound.ClickSound;
			if (i == (int)MainMenuButtonType.Everyplay) {
				b.AddComponent<EveryplayButton>();
			} else {
				b.AddComponent<SwitchScreenButton>();
			}
		}
		var badge = Sprite(ring.Buttons[(int)MainMenuButtonType.Store].gameObject, "Badge", "NewBadge");
		var show = Tween<TweenAlpha>(badge.gameObject);
		show.from = 0;
		show.to = 1;
		badge.alpha = 0;
		ring.Badges[(int)MainMenuButtonType.Store] = badge;

		Set(ring, "ButtonMoveCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
		ring.YPosition = new Vector2(60, -40);
		ring.LightBlue = new Color(0.3f, 0.7f, 1f);
		ring.Grey = new Color(0.5f, 0.5f, 0.5f);
		Set(ring, "IconGrey", new Color(0.6f, 0.6f, 0.6f));
		Set(ring, "IconYellow", new Color(1f, 0.85f, 0.2f));
		Set(ring, "CircleGrey", new Color(0.5f, 0.5f, 0.5f));
		Set(ring, "CircleWhite", Color.white);
		return ring;
	}

	// After every part: the screens into MenuManager, the known ones by type, the ring's buttons to theirs, the store badge to the store.
	static partial void MenuLink(GameObject ui)
	{
		var manager = ui.GetComponentInChildren<MenuManager>(true);
		manager.AllScreens = ui.GetComponentsInChildren<MenuScreen>(true);
		var screens = manager.Screens;
		screens.Store = ui.GetComponentInChildren<StoreScreen>(true);
		// The ring's toplist opens the player's played tracks; a track there opens its ToplistScreen.
		screens.Toplist = ui.GetComponentInChildren<HighscoresScreen>(true);
		screens.Picker = ui.GetComponentInChildren<PickerScreen>(true);
		screens.Settings = ui.GetComponentInChildren<SettingsScreen>(true);

		var menu = ui.GetComponentInChildren<MainMenu>(true);
		MenuScreen[] targets = { screens.Picker, screens.Store, screens.Toplist, screens.Settings };
		for (int i = 0; i < targets.Length; i++) {
			menu.rota.Buttons[i].GetComponent<SwitchScreenButton>().TargetScreen = targets[i];
		}
		if (screens.Store != null && ((StoreScreen)screens.Store).StoreBadge == null) {
			((StoreScreen)screens.Store).StoreBadge = menu.StoreBadge;
		}
	}

	// Scene 3: movingscript with its backdrop and the two atlases it frees; its Start loads the scene asked for.
	static partial void LoadingScene()
	{
		var ui = UI("UI Root");
		var loading = Obj("Loading", ui).AddComponent<movingscript>();
		Set(loading, "Images", new[] { Add<UITexture>(ui, "Background") });
		Set(loading, "MenuAtlas", new Texture2D(2, 2) { name = "MenuAtlas" });
		Set(loading, "InGameAtlas", new Texture2D(2, 2) { name = "InGameAtlas" });
		Label(ui, "Label", "Loading...");
	}
}
