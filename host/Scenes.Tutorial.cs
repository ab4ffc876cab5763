// The tutorial's part of the scenes: push registration under EntryPoint, the menu's hints, the tutorial level in the
// game scene, and the debug objects of both scenes.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	const string HintPrefab = "Prefabs/Menu/Tutorial/PlayHint";

	// Push registration lives with the persistent services; it uploads the token once Online.
	static partial void LauncherTutorial(GameObject entry)
	{
		entry.AddComponent<PushRegister>();
	}

	// The main menu's hint (shown until the tutorial quest is done) with its skip button; a tap on it hides it until the
	// menu loads it again.
	static partial void TutorialResources()
	{
		var hint = new GameObject("Play Hint");
		Collider(hint);
		hint.AddComponent<TapToClose>();
		Sprite(hint, "Arrow", "TutorialArrow");
		Label(hint, "Label", "Tap Select song, pick a song and fly your first run");
		SkipButton(hint);
		Resource(HintPrefab, hint);
	}

	static void SkipButton(GameObject parent)
	{
		var b = Button(parent, "Skip Tutorial", null, null, "Skip tutorial");
		EventDelegate.Add(b.onClick, new EventDelegate(b.gameObject.AddComponent<SkipTutorialButton>(), "SkipTutorialButtonClicked"));
	}

	// On the main menu: the hint (its prefab loaded while the tutorial quest is not done) and the overlay that dims the
	// menu until tapped. The NGUI debug helpers sit on their own widget beside the UI.
	static partial void MenuTutorial(GameObject ui)
	{
		var menu = ui.transform.Find("MainMenu Screen").gameObject;
		var hint = Add<TutorialObject>(menu, "Tutorial Hint");
		hint.PrefabPath = HintPrefab;
		hint.PrefsName = "TutorialQuest";
		hint.LockOfflineIndicator = ui.GetComponentInChildren<OfflineModeSprite>(true);
		var overlay = Add<TutorialOverlay>(menu, "Tutorial Overlay");
		Collider(overlay.gameObject).size = new Vector3(Screen.width, Screen.height, 0);
		var fade = Add<UITexture>(overlay.gameObject, "Fade");
		fade.color = new Color(0, 0, 0, 0.6f);
		fade.gameObject.SetActive(false);
		Set(overlay, "_fadeTexture", fade);

		var tools = Obj("Debug Tools", null);
		var probe = Sprite(tools, "Probe", "Probe");
		probe.gameObject.AddComponent<PrintPixelCoords>().target = probe.transform;
		tools.AddComponent<WidgetAlpha>();
		Sprite(probe.gameObject, "Bounds", "Bounds").gameObject.AddComponent<BoundsSprite>();
		// The test ad buttons: one per testad type, and the Chartboost tester set to show an ad on every tap.
		foreach (var type in new[] { "CBInterstitial", "HZInterstitial", "HZVideo" }) {
			StEnum(Button(tools, type, null, null, type).gameObject.AddComponent<testad>(), "Type", type);
		}
		Button(tools, "Chartboost Tester", null, null, "Chartboost").gameObject.AddComponent<ChartboostTester>().Chance = 100;
	}

	// A lesson panel: hidden by its own Start, faded in by TutorialLevel.
	static T Lesson<T>(GameObject parent, string name, string text) where T : TutorialInputPanel
	{
		var go = Obj(name, parent, typeof(UIPanel));
		Label(go, "Label", text);
		return go.AddComponent<T>();
	}

	// The game scene is the tutorial level until the tutorial quest is done (a new player's first run).
	static partial void GameTutorial(GameObject ui)
	{
		var tools = Obj("Debug Tools", null);
		var vfx = tools.AddComponent<VFXTest>();
		var beam = new GameObject("Beam");
		Obj("Ray", beam, typeof(LineRenderer), typeof(F3DBeam));
		vfx.VFXToSpawn = Prefab(beam).transform;
		vfx.Parent = tools.transform;
		vfx.Target = Obj("Target", tools).transform;
		vfx.Target.localPosition = new Vector3(0, 0, 100);
		// Off, as a debug scriptlet is left in a shipped scene: its Start logs through iOS's NSLog, which Android lacks.
		Obj("Ruler", tools, typeof(BoundsRuler)).GetComponent<BoundsRuler>().enabled = false;

		if (Settings.Tutorial.TutorialQuest) {
			return;
		}
		var root = Obj("Tutorial", ui);
		var level = root.AddComponent<TutorialLevel>();
		level.FirstGreenCubePlace = 6;
		level.GoodCubes = new Vector2(8, 22);
		level.BadCubes = new Vector2(26, 38);
		level.MixedCubes = new Vector2(42, 56);
		level.PanelAnimationSpeed = 2;
		level.TapOverlay = Lesson<TapPanel>(root, "Tap Lesson", "Tap the left or right side to change lanes");
		level.TapMagnetoOverlay = Lesson<TiltPanel>(root, "Magneto Lesson", "With Magneto the ship stays in the lane of the side you hold");
		var select = Lesson<ControlSelectPanel>(root, "Control Select", "Choose your controls");
		foreach (var mode in new[] { "Tap", "Magneto", "Tilt" }) {
			var b = Obj(mode, select.gameObject).AddComponent<ControlSelectButton>();
			Sprite(b.gameObject, "Icon", mode);
			Label(b.gameObject, "Label", mode);
			Collider(b.gameObject).size = new Vector3(200, 100, 0);
			b.Reciever = select;
			b.Tilt = mode == "Tilt";
			b.Magneto = mode == "Magneto";
		}
		level.ControlSelect = select;
		level.GoodCubeDescriptionOverlay = Lesson<TapToContinue>(root, "Good Cube", "Fly into the coloured cubes for points. Tap to continue");
		level.BadCubeDescriptionOverlay = Lesson<TapToContinue>(root, "Bad Cube", "Avoid the dark cubes. Tap to continue");
		Collider(level.GoodCubeDescriptionOverlay.gameObject).size = new Vector3(2000, 2000, 0);
		Collider(level.BadCubeDescriptionOverlay.gameObject).size = new Vector3(2000, 2000, 0);
		SkipButton(root);
	}
}
