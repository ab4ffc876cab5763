// The run (scene 2): GameWorld makes the music, the track, the ship, the cubes and the HUD; GameLink joins them to
// the other parts of the scene. The meshes that the game's models would give are made here: the game's own code
// reshapes them (TerrainManager, RunwayAnimation, Lod0Builder) as it does the models, so each is made turned back
// by the turn that code gives it.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// Filled by GameWorld and read by GameLink, so GameWorld must run first. If a TutorialLevel
	/// exists and GameWorld has not run, GameLink dereferences a null gameTerrain. If the world is
	/// built twice, these hold the latest build.
	/// </summary>
	static TerrainManager gameTerrain;
	static StarEmitter gameStars;

	/// <summary>
	/// Builds the run's world under a root "Game" object. Several steps depend on what earlier ones
	/// made: the colour manager's materials feed the gates and the terrain, and the HUD's pause
	/// button is needed by the terrain step and by Control.
	/// </summary>
	static partial void GameWorld(GameObject ui)
	{
		var world = Obj("Game", null);
		// Set writes the field named by its string. Where Set calls are nested, each writes
		// another field on the same object.
		Set(Add<FrameScheduler>(world, "Frame Scheduler"), "framePartitions", 4);
		var music = Obj("Music", world, typeof(AudioSource), typeof(AudioSourcePlus));
		// GameSetup gets the AudioSource on the "Music" object, which also carries
		// AudioSourcePlus.
		Set(Add<GameSetup>(world, "Game Setup"), "MusicVolumeObj", music.GetComponent<AudioSource>());
		// IngameInfo records the run as the scene closes, reading ScoreManager: it goes first.
		Add<IngameInfo>(world, "Ingame Info");
		var scores = Add<ScoreManager>(world, "Score Manager");
		// The "Score Effect" object is made as a child of the score manager's own object.
		Set(scores, "AnimFab", Obj("Score Effect", scores.gameObject));

		// The HUD wakes before the ship, which reads AddonIndicator.
		var pause = GameHud(ui, scores);

		var ship = Add<Ship>(world, "Ship");
		// The three nested Set calls write the flash material and the two margins on the ship.
		Set(Set(Set(ship, "FlashMaterial", Mat("Flash")), "LeftMargin", -16.666668f), "RightMargin", 16.666664f);
		ship.MaxAngleDifferenceLerpSpeed = 10;
		ship.MaxAngleDifferences = new Vector3(20, 20, 20);
		// Three lane flashes, each on its own child of the ship. Each has a 0.5 s "LaneFlash" clip
		// whose event at its last moment calls AnimationEnded.
		ship.LaneFlash = new FlashScript[3];
		for (int i = 0; i < 3; i++) {
			var flash = Obj("Lane Flash " + i, ship.gameObject, typeof(MeshRenderer), typeof(Animation));
			flash.GetComponent<Animation>().AddState("LaneFlash", 0.5f);
			flash.GetComponent<Animation>().AddEvent("LaneFlash", 0.5f, "AnimationEnded");
			ship.LaneFlash[i] = flash.AddComponent<FlashScript>();
			ship.LaneFlash[i].Curve = AnimationCurve.Linear(0, 0, 1, 1);
		}
		var jet = Add<JetEngine>(ship.gameObject, "Jet Engine");
		jet.Engines = new[] { Add<ParticleSystem>(jet.gameObject, "Flame") };
		jet.Lights = new[] { Add<Light>(jet.gameObject, "Glow") };
		jet.LightClamp = new Vector2(0, 1);
		// Boost and MaxValue are both set to 1 by one chained assignment.
		jet.Boost = jet.MaxValue = 1;
		jet.minLength = 0.1f;
		jet.LightIntensity = AnimationCurve.Linear(0, 0, 1, 1);
		// The flame's SpectrumFlame is pointed back at this jet engine.
		jet.gameObject.AddComponent<SpectrumFlame>().Target = jet;

		// The skybox is chosen before GameColorManager takes it.
		Set(Add<SkyboxManager>(world, "Skybox"), "SkyboxMaterialPaths", new[] { "Skyboxes/Nebula", "Skyboxes/Dust", "Skyboxes/Stars" });
		// The loop below fills the colour manager's material fields. The gate and terrain setup
		// further down reads those fields back, so this block must stay above them.
		var colors = Add<GameColorManager>(world, "Colors");
		colors.LerpDuration = 1;
		colors.NumOfPhases = 3;
		// Each name is both the field on GameColorManager and the name given to a new shaderless
		// Material. A name that matches no field is left to Set.
		foreach (var f in new[] { "TrackFence", "TrackFenceLOD", "TrackSurface", "TrackSurfaceLOD", "TrackSkirt", "TrackFenceGlowMaterial", "RingMaterial", "RingMaterialLOD", "StarParticle", "SpectrumMaterial", "CubeMaterial" }) {
			Set(colors, f, Mat(f));
		}

		// The track: the LOD trees and the gates first, as TerrainManager.Awake builds with them.
		Add<AdvancedLodGroup>(world, "Track LODs");
		// The gates get three segment counts, 32, 16 and 8, and 80 segments for the detailed ring.
		// The gates share the ring materials that the colour manager holds.
		var rings = Add<RingMaker>(world, "Gates");
		rings.SegmentCount = new[] { 32, 16, 8 };
		rings.RingRadius = 30;
		rings.RingWidth = 2;
		rings.LodMaterial = colors.RingMaterialLOD;
		rings.DetailedMaterial = colors.RingMaterial;
		rings.DetailedRingSegmentCount = 80;
		// The terrain is also kept in gameTerrain so that GameLink can reach its start runway.
		var terrain = gameTerrain = Add<TerrainManager>(world, "Terrain");
		terrain.RingMaterial = colors.RingMaterial;
		terrain.RingMaterialLod = colors.RingMaterialLOD;
		terrain.ringGenerator = rings;
		terrain.EnableTunnel = terrain.EnableGates = terrain.HighPolyTrack = terrain.LowPolyTrack = true;
		terrain.SegmentsAhead = 8;
		terrain.SegmentLength = 16;
		// The LOD distances are written as squares: 1000 × 1000 = 1,000,000 and 400 × 400 =
		// 160,000. LodDivisors pairs 8 and 4 with them in the same order.
		terrain.LodDistances = new[] { 1000f * 1000f, 400f * 400f };
		terrain.LodDivisors = new[] { 8, 4 };
		terrain.LodCheckInterval = 0.5f;
		// A road of two halves with a fence and a skirt: rows one unit apart along z.
		terrain.palyafab2 = Model("Track Segment", Strip(new[] { -3f, 3, -1, -10, 1, -10, -1, 0, 1, 0, 3, 3 }, 11, new Vector3(0, 90, 0)), colors.TrackSurface);
		// Built as a live object with two LOD children and then turned into a prefab. Lod0 gets a
		// 12-point section on 2 rows, which gives 24 vertices and 11 quads. Lod1 has no mesh.
		var low = new GameObject("Low Poly Track");
		MeshObj("Lod0", low, Strip(new[] { -6f, 3, -5, 3, -4, 3, -3, 3, -2, 3, -1, 3, 1, 3, 2, 3, 3, 3, 4, 3, 5, 3, 6, 0 }, 2, new Vector3(90, 0, 0)), colors.TrackSurfaceLOD);
		MeshObj("Lod1", low, null, colors.TrackSurfaceLOD);
		terrain.LowPoly = Prefab(low).transform;
		// Eight points on a circle of radius 30, 45° apart. For example, i = 2 gives (30·cos 90°,
		// 30·sin 90°) ≈ (0, 30).
		var ring = new float[16];
		for (int i = 0; i < 8; i++) {
			ring[2 * i] = 30 * Mathf.Cos(i * Mathf.PI / 4);
			ring[2 * i + 1] = 30 * Mathf.Sin(i * Mathf.PI / 4);
		}
		// With 2 rows, the entrance has 16 vertices. The tunnel below has 11 rows, giving 88
		// vertices and 10 × 7 = 70 quads.
		terrain.TunnelEntrance = Model("Tunnel Entrance", Strip(ring, 2, new Vector3(0, 180, 0)), colors.TrackFence);
		terrain.Tunnel = Model("Tunnel", Strip(ring, 11, new Vector3(-90, 0, 0)), colors.TrackFence);
		// The start runway puts the ship at 0.1 and ends the camera at 1. The end runway starts
		// the ship at 0 and ends the camera at 0.9. Both end the ship at 1.
		terrain.StartRunway = Runway(terrain, "Start Runway", 0.1f, 1, colors.TrackSurface);
		terrain.EndRunway = Runway(terrain, "End Runway", 0, 0.9f, colors.TrackSurface);
		// Four empty children of the terrain object are given to the terrain's private parent
		// fields.
		Set(terrain, "_palyaParent", Obj("Segments", terrain.gameObject).transform);
		Set(terrain, "_lowPalyaParent", Obj("Low Segments", terrain.gameObject).transform);
		Set(terrain, "_ringParent", Obj("Rings", terrain.gameObject).transform);
		Set(terrain, "_staticRoot", Obj("Static", terrain.gameObject));
		// The pause button's start animation is the start runway made just above.
		Set(pause, "_startAnimation", terrain.StartRunway);

		var cubes = Add<DobozManager>(world, "Cubes");
		cubes.DobozSpawnDistance = 1500;
		cubes.DobozSpeedFraction = 0.5f;
		cubes.ShipRadius = 3;
		// CubeMesh and CubeMeshLod share one Box mesh.
		cubes.CubeMesh = cubes.CubeMeshLod = Box();
		var template = Prefab(new GameObject("Cube Template"));
		// Builds the chain Cube Template → Inner → Outer, where Inner and Outer each carry a
		// MeshFilter.
		Obj("Outer", Obj("Inner", template, typeof(MeshFilter)), typeof(MeshFilter));
		Set(cubes, "_cubeMeshTemplate", template.transform);
		// The cube prefab draws with the colour manager's CubeMaterial, so that material must
		// already be set.
		var cube = Prefab(Obj("Cube", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Animation)));
		cube.GetComponent<MeshRenderer>().sharedMaterial = colors.CubeMaterial;
		// The pickup flies the cube into the ship; at its end the cube goes back to the pool.
		cube.GetComponent<Animation>().AddState("CubePickup", 0.5f);
		// VirtualizeCube fires at 0.5 s, the clip's full length.
		cube.GetComponent<Animation>().AddEvent("CubePickup", 0.5f, "VirtualizeCube");
		var cs = cube.AddComponent<CubeScript>();
		cs.Radius = 3;
		cs.LODDistance = 300;
		// A linear curve from 1 to 1, which keeps the scale at 1 all the way through.
		cs.ScaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
		// The cube prefab's CubeScript and a buffer size of 16 go to the manager.
		Set(Set(cubes, "_cubePrefab", cs), "_cubeBufferSize", 16);

		var lights = Add<PalyafenyManager>(world, "Track Lights");
		lights.DistanceFromCenter = 27;
		lights.DistanceFromGround = 2;
		lights.DistanceFromShip = 50;
		lights.DistanceBetweenRows = 40;
		lights.StretchMultiplier = 3;
		lights.NumberOfRows = 12;
		lights.ColorCount = 4;
		// SpeedMultiplier and ForwardEndSpeed share the value 1. The interval chain below gives
		// three intervals 1 s each.
		lights.SpeedMultiplier = lights.ForwardEndSpeed = 1;
		lights.MinimumSpeed = 0.2f;
		lights.SpeedReductionInterval = lights.ForwardAccelerationInterval = lights.CatchupInterval = 1;
		lights.ColorChangeInterval = 2;
		lights.GrowthInterval = 0.5f;
		lights.MinimumSize = 0.1f;
		// Each element is a box prefab drawn with the StarParticle material.
		lights.Element = Model("Light", Box(), colors.StarParticle);
		lights.RowPrefab = Prefab(new GameObject("Light Row"));
		lights.RowPrefab.AddComponent<PalyafenyChild>();
		// The manager holds the Palyafeny component of this prefab, not its GameObject.
		lights.PalyafenyPrefab = Prefab(new GameObject("Light Rows")).AddComponent<Palyafeny>();
		lights.VezerfenyExtra = Prefab(new GameObject("Lead Light", typeof(Light))).transform;

		var stand = Add<CameraStand>(world, "Camera Stand");
		// The camera is a child of the stand, and the stand follows the ship's transform.
		Obj("Main Camera", stand.gameObject, typeof(Camera)).tag = "MainCamera";
		stand.followTrans = ship.transform;
		stand.RotationLerpSpeed = 5;
		stand.HeightLerpSpeed = 10;
		stand.HeightLerpTime = 0.1f;
		stand.MinHeight = 5;
		stand.MaxHeight = 30;
		stand.MinCameraCoords = new Vector2(5, -30);
		stand.MaxCameraCoords = new Vector2(12, -20);
		stand.MaxCameraFOV = 60;
		var dyn = Add<CameraDynamics>(world, "Camera Dynamics");
		dyn.Hud = ui;
		// Transform.Find looks only among the UI root's direct children. Without a child named
		// "Camera", Find returns null and GetComponent throws.
		dyn.HudCamera = ui.transform.Find("Camera").GetComponent<Camera>();
		// boost and boost2 are both set to 0.01.
		dyn.boost = dyn.boost2 = 0.01f;
		dyn.lerpValue = 0.1f;

		var spectrum = Add<SpectrumAnalyzer>(world, "Spectrum");
		spectrum.gameObject.AddComponent<MeshFilter>();
		// The spectrum draws with SpectrumMaterial, through a MeshFilter left empty here.
		spectrum.gameObject.AddComponent<MeshRenderer>().sharedMaterial = colors.SpectrumMaterial;
		spectrum.DistanceFromShip = 20;
		spectrum.ColumnWidth = 4;
		spectrum.SampleCount = 32;

		// The emitter is also kept in gameStars for GameLink.
		var stars = gameStars = Obj("Stars", world, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).AddComponent<StarEmitter>();
		// Six per-step caps on particle count, rising from 50 and ending in three 300s.
		stars.MaxParticles = new[] { 50, 100, 200, 300, 300, 300 };
		stars.DistanceFromShip = 2000;
		stars.MinRadius = 100;
		stars.MaxRadius = 400;
		stars.MinSize = 1;
		stars.MaxSize = stars.MaxParticleLength = 5;
		// One AnimationCurve object is shared by both fields.
		stars.Curve = stars.SpeedSizeCurve = AnimationCurve.Linear(0, 0, 1, 1);

		var planets = Add<PlaceTrackObjects>(world, "Planets");
		planets.MinDistance = 2;
		planets.MaxDistance = 4;
		planets.Sun = Planet(planets.gameObject, "Sun");
		// Two planet objects, made inactive by Planet, go into the list. The sun is made in the
		// same way.
		planets.Planets = new List<GameObject> { Planet(planets.gameObject, "Planet 1"), Planet(planets.gameObject, "Planet 2") };
		planets.fakeSunlight = Prefab(new GameObject("Sunlight", typeof(Light)));

		var control = Add<Control>(world, "Control");
		// Control holds the same pause button that GameHud returned.
		control.pb = pause;
		Set(control, "DefaultCullingDistance", 5000f);
	}

	// The HUD, the steering halves, the pause menu and the curtain under the UI root; returns the pause button.
	static PauseButton GameHud(GameObject ui, ScoreManager scores)
	{
		var hud = Obj("HUD", ui);
		var manager = hud.AddComponent<HUDManagerScript>();
		// One label serves three roles: the score manager's pontLabel, the top bar's _topLabel,
		// and the target of its scale tween.
		var score = scores.pontLabel = Label(hud, "Score", "0");

		var left = manager.LeftBar = Add<HUDLeftBarScript>(hud, "Combo Bar");
		var comboLabel = Label(left.gameObject, "Combo", "1x");
		// Bar adds the coloured, white and line sprites and their tweens to the left bar. It
		// returns the coloured sprite's object, and the colour tween is then placed on that
		// object.
		var bar = Bar(left, "NewHUDLineAnimation");
		Set(Set(Set(left, "_comboLabel", comboLabel), "_comboLabelTween", Tween<TweenScale>(comboLabel.gameObject)), "_comboBackground", Sprite(left.gameObject, "Combo Background", "ComboBackground"));
		Set(left, "_barColorTween", Tween<TweenColor>(bar));
		var right = manager.RightBar = Add<HUDRightBarScript>(hud, "Rank Bar");
		// The right bar gets the same Bar build with its own clip. Only its colour tween is kept
		// here.
		Set(right, "_barColorTween", Tween<TweenColor>(Bar(right, "RightBarAnimation")));
		Set(right, "_rankBackground", Sprite(right.gameObject, "Rank Background", "RankBackground"));
		var top = manager.TopBar = Add<HUDTopBarScript>(hud, "Progress Bar");
		top.ScaleTween = Tween<TweenScale>(score.gameObject);
		var progress = Add<Animation>(top.gameObject, "Progress");
		progress.AddState("TopBarAnimation", 1);
		Set(Set(Set(top, "_topLabel", score), "_barAnimation", progress), "_coloredBar", Sprite(top.gameObject, "Colored", "BarColored"));
		FillComponentFields(top);

		var gauge = Add<GaugeManager>(hud, "Gauge");
		gauge.GPS = Sprite(gauge.gameObject, "GPS", "GaugeGPS");
		gauge._Gauge = Sprite(gauge.gameObject, "Gauge", "Gauge");
		// Five combo boxes but only four gauge parts. The i < 4 test skips the part for the fifth
		// box.
		var boxes = new Animation[5];
		gauge.GaugeParts = new UISprite[4];
		for (int i = 0; i < boxes.Length; i++) {
			boxes[i] = Add<Animation>(gauge.gameObject, "Box " + i);
			boxes[i].AddState("ComboBoxGrow", 1);
			var alpha = boxes[i].gameObject.AddComponent<ComboBoxAlpha>();
			// The visibility thresholds 0, 0.25 and 0.5 and the highlight thresholds 0.5 and 1 are
			// set on each box before FillComponentFields.
			alpha.VisibleTreshold = new[] { 0f, 0.25f, 0.5f };
			alpha.Highlightedtreshold = new[] { 0.5f, 1f };
			FillComponentFields(alpha);
			if (i < gauge.GaugeParts.Length) {
				gauge.GaugeParts[i] = Sprite(gauge.gameObject, "Part " + i, "GaugePart");
			}
		}
		Set(gauge, "Boxes", boxes);
		var combo = Add<ComboChange>(hud, "Combo Change");
		var comboChangeLabel = Label(combo.gameObject, "Label", "1x");
		Set(Set(Set(combo, "_comboLabel", comboChangeLabel), "_alphaTween", Tween<TweenAlpha>(comboChangeLabel.gameObject)), "_scaleTween", Tween<TweenScale>(comboChangeLabel.gameObject));
		var medal = Add<MedalChange>(hud, "Medal");
		// The medal starts with the first name in MedalSpriteNames.
		medal.MedalSprite = Sprite(medal.gameObject, "Icon", ProgressionData.MedalSpriteNames[0]);
		medal.DisappearAnimation = Tween<TweenAlpha>(medal.MedalSprite.gameObject);
		medal.ShrinkAnimation = Tween<TweenScale>(medal.MedalSprite.gameObject);

		var points = Add<PointsPoolManager>(hud, "Points");
		// A gained point's label: as it flies up it counts its points into the score, then it goes back to the pool.
		var point = Prefab(new GameObject("Gained Point", typeof(Animation)));
		// Both mini-label clips last 1 s. Each calls EnableUpdate at 0 s and MakeVirtual at 1 s,
		// so a pooled label updates only while its clip plays.
		foreach (var clip in new[] { "MiniLabelAnimLeft", "MiniLabelAnimRight" }) {
			point.GetComponent<Animation>().AddState(clip, 1);
			point.GetComponent<Animation>().AddEvent(clip, 0, "EnableUpdate");
			point.GetComponent<Animation>().AddEvent(clip, 1, "MakeVirtual");
		}
		// The pooled object's Label is a UILabel on the same object. The pool manager holds the
		// GainedPointPoolObject component.
		point.AddComponent<GainedPointPoolObject>().Label = point.AddComponent<UILabel>();
		Set(points, "GainedPointPrefab", point.GetComponent<GainedPointPoolObject>());

		var position = Add<IngamePositionIndicator>(hud, "Position");
		position.PositionLabel = Label(position.gameObject, "Label", "");
		position.Tweener = Tween<TweenAlpha>(position.gameObject);
		position.Scaler = Tween<TweenScale>(position.PositionLabel.gameObject);
		// The position indicator gets an InvokeInterval of 1.
		position.InvokeInterval = 1;
		var feedback = Add<PerfoamnceFeedback>(hud, "Feedback");
		feedback.Panel = feedback.gameObject.AddComponent<UIPanel>();
		feedback.Positive = Label(feedback.gameObject, "Positive", "Great!").gameObject.AddComponent<Animation>();
		feedback.Negative = Label(feedback.gameObject, "Negative", "Come on!").gameObject.AddComponent<Animation>();
		// Both feedback labels get a 1 s "Show" clip and start at alpha 0.
		foreach (var shown in new[] { feedback.Positive, feedback.Negative }) {
			shown.AddState("Show", 1);
			shown.GetComponent<UILabel>().alpha = 0;
		}
		feedback.twoD = true;

		// The addon: its charge and ammo, and the trigger buttons that PressCast shows.
		var addon = Add<AddonIndicator>(hud, "Addon");
		addon.AmmoIndicator = Add<AmmoChargeRepresentation>(addon.gameObject, "Ammo");
		// The ammo indicator's label sits on the same object as AmmoChargeRepresentation.
		addon.AmmoIndicator.Label = addon.AmmoIndicator.gameObject.AddComponent<UILabel>();
		addon.FirstLine = Sprite(addon.gameObject, "Charge", "AddonCharge");
		addon.SecondLine = Sprite(addon.gameObject, "Charge Background", "AddonChargeBackground");
		var trigger = Add<TriggerButtonManager>(hud, "Trigger");
		// Both trigger buttons are made by Button with null arguments. A TriggerButton is then
		// added to each one's object.
		trigger.LeftButton = Button(trigger.gameObject, "Left", null, null).gameObject.AddComponent<TriggerButton>();
		trigger.RightButton = Button(trigger.gameObject, "Right", null, null).gameObject.AddComponent<TriggerButton>();

		// The screen's halves steer (tap mode); the pause button and its menu lie above them.
		var input = Obj("Input", ui);
		// Two 640 × 720 colliders, one per half. Left is true only for the "Left" object.
		foreach (var side in new[] { "Left", "Right" }) {
			var half = Obj(side, input, typeof(InputScript));
			half.GetComponent<InputScript>().Left = side == "Left";
			Collider(half).size = new Vector3(640, 720, 0);
		}
		var pause = Button(ui, "Pause", null, null).gameObject.AddComponent<PauseButton>();
		// The pulse tween on the pause button scales up to 1.1 in x and y, with z kept at 1.
		Set(pause, "PulseTween", Tween<TweenScale>(pause.gameObject)).GetComponent<TweenScale>().to = new Vector3(1.1f, 1.1f, 1);
		// The pause menu starts at alpha 0. Its fade-in starts from 0 and lasts 0.3 s.
		var menu = Obj("Pause Menu", ui, typeof(UIPanel));
		menu.GetComponent<UIPanel>().alpha = 0;
		var show = Tween<TweenAlpha>(menu);
		show.from = 0;
		show.duration = 0.3f;
		Set(Set(pause, "PauseMenuRoot", menu), "PauseMenuTweens", new UITweener[] { show });
		Button(menu, "Resume", null, null, "Resume").gameObject.AddComponent<ResumeButton>();
		Button(menu, "Restart", null, null, "Restart").gameObject.AddComponent<RestartButton>();
		Button(menu, "Quit", null, null, "Quit").gameObject.AddComponent<QuitButton>();
		// Every collider under the pause menu, including those of Resume, Restart and Quit, starts
		// disabled. This matches the panel's starting alpha of 0.
		foreach (var c in menu.GetComponentsInChildren<Collider>(true)) {
			c.enabled = false;
		}

		// The curtain over the scene: it opens as the scene starts and closes before Restart and Quit load.
		var hatter = Obj("Curtain", ui, typeof(UIPanel), typeof(IngameHatter));
		// The curtain's tween fades to alpha 0 over 0.5 s. IngameHatter gets the tween and one
		// UITexture image.
		var fade = Tween<TweenAlpha>(hatter);
		fade.to = 0;
		fade.duration = 0.5f;
		Set(Set(hatter.GetComponent<IngameHatter>(), "Tween", fade), "Images", new[] { Add<UITexture>(hatter, "Image") });
		return pause;
	}

	// A bar of HUDLeftBarScript/HUDRightBarScript: the coloured and white sprites, the line, the frozen clip, the tweens.
	static GameObject Bar(MonoBehaviour owner, string clip)
	{
		// Writes the coloured, white and line sprites and their alpha tweens into the owner's
		// private fields by name. The owner must declare each of those names.
		var go = owner.gameObject;
		var colored = Sprite(go, "Colored", "BarColored");
		var line = Sprite(go, "Line", "BarLine");
		Set(Set(Set(owner, "_coloredBar", colored), "_whiteBar", Sprite(go, "White", "BarWhite")), "_indicatorLine", line);
		Set(Set(owner, "_barAlphaTween", Tween<TweenAlpha>(colored.gameObject)), "_lineTweenAlpha", Tween<TweenAlpha>(line.gameObject));
		// The clip is added as a state with length 1 on an Animation placed on the coloured
		// sprite. The owner holds that Animation as _coloredAnimation.
		var anim = colored.gameObject.AddComponent<Animation>();
		anim.AddState(clip, 1);
		Set(owner, "_coloredAnimation", anim);
		return colored.gameObject;
	}

	// A tween as the scene holds it: off until the code plays it.

	static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

	/// <summary>
	/// A child of the parent, or a root object when parent is null. It gets a MeshFilter holding
	/// the shared mesh and a MeshRenderer holding the shared material. A null mesh or material is
	/// stored as given.
	/// </summary>
	static GameObject MeshObj(string name, GameObject parent, Mesh mesh, Material material)
	{
		var go = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().sharedMesh = mesh;
		go.GetComponent<MeshRenderer>().sharedMaterial = material;
		return go;
	}

	// A prefab with a mesh and a material.
	static Transform Model(string name, Mesh mesh, Material material) { return Prefab(MeshObj(name, null, mesh, material)).transform; }

	// A runway: RunwayAnimation on an object whose first child holds its mesh; the ship and camera ride along it.
	static RunwayAnimation Runway(TerrainManager terrain, string name, float shipStart, float cameraEnd, Material material)
	{
		var runway = Add<RunwayAnimation>(terrain.gameObject, name);
		// The runway section has 4 points on 2 rows, giving 8 vertices and 3 quads. It is made as
		// the runway's first child.
		MeshObj("Mesh", runway.gameObject, Strip(new[] { -1f, 0, -3, 3, 1, 0, 3, 3 }, 2, new Vector3(90, 0, 0)), material);
		runway.ShipStartPercentage = shipStart;
		runway.ShipEndPercentage = 1;
		runway.CameraEndPercentage = cameraEnd;
		runway.EndAlpha = 1;
		// The overlay curve falls linearly from 1 to 0.
		runway.OverlayCurve = AnimationCurve.Linear(0, 1, 1, 0);
		return runway;
	}

	// A planet for PlaceTrackObjects: a box collider, and a child "Planet" whose first child is its moon.
	static GameObject Planet(GameObject parent, string name)
	{
		var planet = Obj(name, parent, typeof(BoxCollider));
		// The planet is scaled to 150 on every axis. Its "Planet" child, a box mesh with no
		// material, holds "Moon" as its first child.
		planet.transform.localScale = new Vector3(150, 150, 150);
		Obj("Moon", MeshObj("Planet", planet, Box(), null), typeof(MeshRenderer));
		// The planet starts inactive.
		planet.SetActive(false);
		return planet;
	}

	// The cross-section (x, y pairs) on rows z = 0, 1, ..., joined by quads, and turned back by the game's turn.
	static Mesh Strip(float[] section, int rows, Vector3 turn)
	{
		// The inverse rotation undoes the game's later turn. Euler(0, 90, 0) maps (0, 0, 1) to (1,
		// 0, 0), so its inverse maps (1, 0, 0) back to (0, 0, 1).
		var back = Quaternion.Inverse(Quaternion.Euler(turn));
		// Points come in (x, y) pairs. With an odd-length section, the last float is ignored.
		int n = section.Length / 2;
		var v = new Vector3[n * rows];
		var tris = new List<int>();
		for (int r = 0; r < rows; r++) {
			for (int i = 0; i < n; i++) {
				v[r * n + i] = back * new Vector3(section[2 * i], section[2 * i + 1], r);
				// A quad joins point i−1 and point i on row r−1 with the same two points on row r.
				// For example, with n = 6, r = 1 and i = 1, a = 0, giving triangles (0, 6, 1) and
				// (1, 6, 7).
				if (r > 0 && i > 0) {
					int a = (r - 1) * n + i - 1;
					tris.AddRange(new[] { a, a + n, a + 1, a + 1, a + n, a + n + 1 });
				}
			}
		}
		// The UVs are all zero, one per vertex.
		return new Mesh { vertices = v, uv = new Vector2[v.Length], triangles = tris.ToArray() };
	}

	// A unit cube.
	static Mesh Box()
	{
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++) {
			// Bit 0 of i gives x, bit 1 gives y and bit 2 gives z. For example, i = 5 (binary 101)
			// gives (0.5, −0.5, 0.5).
			v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, (i >> 2) - 0.5f);
		}
		var mesh = new Mesh { vertices = v, uv = new Vector2[8] };
		// 36 indices make 12 triangles, two for each face of the cube.
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		mesh.RecalculateBounds();
		return mesh;
	}

	// What the parts of the scene need of each other: the rank bar's colours from the end screen, the tutorial's
	// runway and stars.
	static partial void GameLink(GameObject ui)
	{
		// The end screen's medal colours are filled only when the array is missing or shorter than
		// the medal name list. A long enough array is kept unchanged.
		var end = ui.GetComponentInChildren<EndGameScreenManager>(true);
		if (end != null && (end.MedalBackgroundColors == null || end.MedalBackgroundColors.Length < ProgressionData.MedalSpriteNames.Length)) {
			end.MedalBackgroundColors = new Color[ProgressionData.MedalSpriteNames.Length];
			for (int i = 0; i < end.MedalBackgroundColors.Length; i++) {
				// The colours are spread evenly from a brown to a gold. With four medals, i / 3
				// gives 0, 1/3, 2/3 and 1.
				end.MedalBackgroundColors[i] = Color.Lerp(new Color(0.55f, 0.35f, 0.2f), new Color(1f, 0.85f, 0.3f), i / (end.MedalBackgroundColors.Length - 1f));
			}
		}
		// The tutorial is looked up across the loaded scene, not under the UI root.
		var tutorial = Object.FindObjectOfType<TutorialLevel>();
		if (tutorial != null) {
			// Only an unset field is filled. The values come from the statics that GameWorld
			// stored.
			tutorial.startAnimation = tutorial.startAnimation ?? gameTerrain.StartRunway;
			tutorial.EmitterForStar = tutorial.EmitterForStar ?? gameStars;
		}
	}
}
