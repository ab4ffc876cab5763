// The scene builders, one per build index, creating what each scene file would hold; and the settings the game reads.
using System;
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using static SceneKit;

// One part of a scene per file: Scenes.<Part>.cs implements the partial methods below that it owns.
public static partial class Scenes
{
	// GAME_SERVER into WebServiceRequest2, then every scene and resource registered. Call once before the first load.
	public static void Setup()
	{
		UseServer(Environment.GetEnvironmentVariable("GAME_SERVER"));
		Engine.RegisterScene(0, "Launcher", Launcher);
		Engine.RegisterScene((int)Scene.Menu, "Menu", Menu);
		Engine.RegisterScene((int)Scene.Game, "Game", Game);
		Engine.RegisterScene((int)Scene.Loading, "Loading", Loading);
		CoreResources();
		PickerResources();
		GameResources();
		AfterRunResources();
		StoreResources();
		TutorialResources();
	}

	static partial void CoreResources();
	static partial void PickerResources();
	static partial void GameResources();
	static partial void AfterRunResources();
	static partial void StoreResources();
	static partial void TutorialResources();

	// Scene 1: the menu. MenuCore makes MenuManager and the main menu, MenuAccount the first start and the settings; MenuLink joins the screens at the end.
	public static void Menu()
	{
		var ui = UI("UI Root");
		MenuCore(ui);
		MenuAccount(ui);
		MenuPicker(ui);
		MenuStore(ui);
		MenuAfterRun(ui);
		MenuTutorial(ui);
		MenuLink(ui);
	}

	static partial void MenuCore(GameObject ui);
	static partial void MenuAccount(GameObject ui);
	static partial void MenuPicker(GameObject ui);
	static partial void MenuStore(GameObject ui);
	static partial void MenuAfterRun(GameObject ui);
	static partial void MenuTutorial(GameObject ui);
	static partial void MenuLink(GameObject ui);

	// Scene 2: the run. GameWorld makes the track, ship, music and HUD; the others add their screens.
	public static void Game()
	{
		var ui = UI("UI Root");
		GameWorld(ui);
		GameAfterRun(ui);
		GameStore(ui);
		GameTutorial(ui);
		GameLink(ui);
	}

	static partial void GameWorld(GameObject ui);
	static partial void GameAfterRun(GameObject ui);
	static partial void GameStore(GameObject ui);
	static partial void GameTutorial(GameObject ui);
	static partial void GameLink(GameObject ui);

	// Scene 3: the loading scene that movingscript passes through.
	public static void Loading()
	{
		LoadingScene();
	}

	static partial void LoadingScene();

	// "http://host:port/path" or "https://...": UseSSL from the scheme, _url the rest.
	public static void UseServer(string url)
	{
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		int scheme = url.IndexOf("://", StringComparison.Ordinal);
		WebServiceRequest2.UseSSL = scheme >= 0 && url.StartsWith("https", StringComparison.OrdinalIgnoreCase);
		WebServiceRequest2._url = (scheme >= 0 ? url.Substring(scheme + 3) : url).TrimEnd('/');
	}

	// Scene 0: the benchmark screen that loads the menu, and the persistent EntryPoint object.
	public static void Launcher()
	{
		var cam = Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";

		var ui = UI("UI Root");
		var bench = Obj("Benchmark", ui).AddComponent<Benchmark_android>();
		bench.PerTestTime = 300;
		bench.DelayTest = 100;
		FillComponentFields(bench);
		// The prompt lets the menu in, and its TapToAgree takes it away (outside menu and game, that is all it does).
		var tap = Button(ui, "TapToContinue", bench, "HandleTap", "Tap to continue");
		Set(tap.gameObject.AddComponent<TapToAgree>(), "_gameObjectToDelete", tap.gameObject);
		tap.gameObject.SetActive(false);
		bench.TapToContinueObj = tap.gameObject;

		// Awake order is component order: the factory first, NetworkController, SocialConnect and EntryPoint
		// (MusiLocalUser.Initialize) before Settings; the platforms after it, as ZalvoraPlatf takes its user
		// (name and stored id) from Settings.
		var entry = Obj("EntryPoint", null);
		entry.AddComponent<WorkFactory>();
		entry.AddComponent<NetworkController>();
		var social = entry.AddComponent<SocialConnect>();
		var ep = entry.AddComponent<EntryPoint>();
		ep.TargetFramerate = 60;
		ep.GAPrefab = Prefab(new GameObject("GameAnalytics"));
		entry.AddComponent<Settings>();
		social.Facebook = Set(entry.AddComponent<FacebookPlatf>(), "_name", "Facebook");
		social.GameCenter = Set(entry.AddComponent<GameCenterPlatf>(), "_name", "GameCenter");
		social.Zalvora = Set(entry.AddComponent<ZalvoraPlatf>(), "_name", "Zalvora");
		var audio = entry.AddComponent<PlayAudio>();
		audio.SoundEmitter = entry.AddComponent<AudioSource>();
		Set(audio, "AudioClips", Array.ConvertAll(Enum.GetNames(typeof(Sound)), n => Clip(n)));

		// The managers that menu and game share live under EntryPoint, which outlives scene changes.
		LauncherCore(entry);
		LauncherPicker(entry);
		LauncherGame(entry);
		LauncherAfterRun(entry);
		LauncherStore(entry);
		LauncherTutorial(entry);
	}

	static partial void LauncherCore(GameObject entry);
	static partial void LauncherPicker(GameObject entry);
	static partial void LauncherGame(GameObject entry);
	static partial void LauncherAfterRun(GameObject entry);
	static partial void LauncherStore(GameObject entry);
	static partial void LauncherTutorial(GameObject entry);
}
