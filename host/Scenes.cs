// The scene builders, one per build index, creating what each scene file would hold; and the settings the game reads.
using System;
using MeldeNor.Networking;
using UnityEngine;
using UnityEngine.Hosting;
using static SceneKit;

public static class Scenes
{
	// GAME_SERVER into WebServiceRequest2, then every scene registered. Call once before the first load.
	public static void Setup()
	{
		UseServer(Environment.GetEnvironmentVariable("GAME_SERVER"));
		Engine.RegisterScene(0, "Launcher", Launcher);
	}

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
		var tap = Button(ui, "TapToContinue", bench, "HandleTap", "Tap to continue");
		tap.gameObject.SetActive(false);
		bench.TapToContinueObj = tap.gameObject;

		// Awake order is component order: the factory first, the network and social parts before Settings,
		// EntryPoint (MusiLocalUser.Initialize) before Settings too.
		var entry = Obj("EntryPoint", null);
		entry.AddComponent<WorkFactory>();
		entry.AddComponent<NetworkController>();
		var social = entry.AddComponent<SocialConnect>();
		social.Facebook = Set(entry.AddComponent<FacebookPlatf>(), "_name", "Facebook");
		social.GameCenter = Set(entry.AddComponent<GameCenterPlatf>(), "_name", "GameCenter");
		social.Zalvora = Set(entry.AddComponent<ZalvoraPlatf>(), "_name", "Zalvora");
		var ep = entry.AddComponent<EntryPoint>();
		ep.TargetFramerate = 60;
		ep.GAPrefab = Prefab(new GameObject("GameAnalytics"));
		entry.AddComponent<Settings>();
		var audio = entry.AddComponent<PlayAudio>();
		audio.SoundEmitter = entry.AddComponent<AudioSource>();
		Set(audio, "AudioClips", Array.ConvertAll(Enum.GetNames(typeof(Sound)), n => Clip(n)));
	}
}
