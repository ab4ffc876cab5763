/*
 * Blends game-wide colors between three phases chosen from the ship's normalized speed. When the
 * phase changes, each GameColor gets SetTarget; the mixers use it to snapshot their current color
 * as the blend start. Each GameColor then gets SetLerpPhase with an eased value that blends toward
 * the target phase's entry and pushes the result to material properties, callbacks or
 * PalyafenyManager. The manager registers all colors in Awake and starts them at full blend in
 * Start. In Update it picks the phase and advances the blend while it is below 1, and a nested
 * colorizer drives two skybox shader floats the same way.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// Base for anything driven by the phase blend; SetTarget is optional, so pure callbacks can ignore
/// phase changes.
/// </summary>
internal abstract class GameColor
{
    public abstract void SetLerpPhase(float lerpPhase);

    public virtual void SetTarget(int phase) { }
}

internal class ActionFloat : GameColor
{
    private Action<float> _updateAction;


    public ActionFloat(Action<float> action)
    {
        _updateAction = action;
    }

    /// <summary>
    /// Passes the raw blend value straight to the callback; it keeps no target of its own.
    /// </summary>
    public override void SetLerpPhase(float lerpPhase)
    {
        _updateAction(lerpPhase);
    }
}


/// <summary>
/// Blends from the color shown when the last target was set toward the target phase's entry in
/// colors, so the array needs an entry for every phase used (three in this manager).
/// </summary>
internal class ColorMixer : GameColor
{
    protected Color32 _previousColor;

    private Color32[] _colors;

    private int _targetPhase = 0;

    public Color32 Color;

    

    public ColorMixer(Color32[] colors)
    {
        _colors = colors;
    }

    public override void SetTarget(int phase)
    {
        _targetPhase = phase;
        // Snapshotting Color rather than the old target lets a change mid-blend continue from what
        // is currently shown, without a jump.
        _previousColor = Color;
    }

    public override void SetLerpPhase(float lerpPhase)
    {
        // Color32.Lerp clamps its factor, so any blend value of 1 or more gives exactly the target
        // color.
        Color = Color32.Lerp(_previousColor, _colors[_targetPhase], lerpPhase);
    }
}

internal class ActionColor : ColorMixer
{
    private Action<Color32> _updateAction;

    public ActionColor(Action<Color32> action, Color32[] colors)
        : base(colors)
    {
        _updateAction = action;

    }

    public override void SetLerpPhase(float lerpPhase)
    {
        // Mixes first so the callback receives this step's color.
        base.SetLerpPhase(lerpPhase);
        _updateAction(Color);
    }
}

/// <summary>
/// Writes the same blended color to every registered material property; the colors-only constructor
/// starts with no targets, and AddMPC supplies them later.
/// </summary>
internal class MaterialColor : ColorMixer
{
    private List<MatPropContainer> MatProps;

    public MaterialColor(List<MatPropContainer> matProps, Color32[] colors)
        : base(colors)
    {
        MatProps = matProps;
    }

    public MaterialColor(Material mat, string name, Color32[] colors)
        : base(colors)
    {
        MatProps = new List<MatPropContainer>();
        MatProps.Add(new MatPropContainer(mat, name));
    }

    public MaterialColor(Color32[] colors)
        : base(colors)
    {
        MatProps = new List<MatPropContainer>();
    }

    public override void SetLerpPhase(float lerpPhase)
    {
        base.SetLerpPhase(lerpPhase);
        foreach (var item in MatProps)
        {
            item.Mat.SetColor(item.PropId, Color);
        }
    }

    public void AddMPC(MatPropContainer matProp)
    {
        MatProps.Add(matProp);
    }
}

internal class MatPropContainer
{
    public Material Mat;
    public int PropId;

    /// <summary>
    /// The property name is turned into its ID once, so each blend step sets colors without another
    /// string lookup.
    /// </summary>
    public MatPropContainer(Material mat, string name)
    {
        Mat = mat;
        PropId = Shader.PropertyToID(name);
    }
}

/// <summary>
/// Two mixers share one blend value and one target, and their pair of colors goes to
/// PalyafenyManager on every step.
/// </summary>
internal class PalyafenyColor : GameColor
{
    private ColorMixer startMixer;
    private ColorMixer endMixer;

    public PalyafenyColor(Color32[] start, Color32[] end)
    {
        startMixer = new ColorMixer(start);
        endMixer = new ColorMixer(end);

    }

    public override void SetLerpPhase(float lerpPhase)
    {
        startMixer.SetLerpPhase(lerpPhase);
        endMixer.SetLerpPhase(lerpPhase);
        PalyafenyManager.Current.SetFenyColors(startMixer.Color, endMixer.Color);
    }

    public override void SetTarget(int phase)
    {
        startMixer.SetTarget(phase);
        endMixer.SetTarget(phase);
    }
}

internal class GameColorManager : MonoBehaviour
{
    public static GameColorManager Current;

    public Material TrackFence;

    public Material TrackFenceLOD;

    public Material TrackSurface;

    public Material TrackSurfaceLOD;

    public Material TrackSkirt;

    public Material TrackFenceGlowMaterial;

    public Material RingMaterial;

    public Material RingMaterialLOD;

    public Material StarParticle;

    public Material SpectrumMaterial;

    public Material CubeMaterial;

    public List<GameColor> Colors;

    public Dictionary<string, GameColor> NamedColors;

    public int StartingPhase;

    public float LerpDuration;

    /// <summary>
    /// Starts at -1, so the first assignment, even of 0, passes the unchanged check in TargetPhase.
    /// </summary>
    private int _target = -1;

    public int NumOfPhases;

    /// <summary>
    /// Blend progress toward the current target: 0 right after a target change; colors stop
    /// updating once it reaches 1.
    /// </summary>
    private float _currentLerpPhase;

    /// <summary>
    /// SmoothDamp velocity, carried from one call to the next.
    /// </summary>
    private float _currentVelocity;

    private float _secPhase;

    private float _thirdPhase;

    public int TargetPhase
    {
        get { return _target; }
        set
        {
            // Ignoring an unchanged value keeps Update's per-frame assignment from restarting the
            // blend.
            if (value == _target)
            {
                return;
            }

            _currentLerpPhase = 0;
            _target = value;

            foreach (var item in Colors)
            {
                item.SetTarget(value);
            }

            _skybox.SetTarget(value);
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate name before the color reaches the list; Colors keeps
    /// registration order, which is also the update order.
    /// </summary>
    public void AddColor(string name, GameColor color)
    {
        NamedColors.Add(name, color);
        Colors.Add(color);
    }

    /// <summary>
    /// Every registered color has three entries, one for each phase 0 to 2. Colors built from an
    /// array alone get their material targets through AddMPC right after registration. The ship
    /// entries bind to Ship.Current, which must already exist here.
    /// </summary>
    void Awake()
    {
        Current = this;
        Colors = new List<GameColor>();
        NamedColors = new Dictionary<string, GameColor>();

        _thirdPhase = MedianOfMedians.selection_algorithm(MusicData.Current.Palya.Speeds, 0.7f);
        _secPhase = MedianOfMedians.selection_algorithm(MusicData.Current.Palya.Speeds, 0.38f);

        _skybox = new SkyboxColorizer(RenderSettings.skybox);

        AddColor("pointCube", new MaterialColor(CubeMaterial, "_Color11", new Color32[] { new Color32(0x00, 0xE2, 0xFF, 0xFF), new Color32(0x00, 0xFF, 0x7F, 0xFF), new Color32(0xFF, 0xE2, 0x00, 0xFF) }));
        AddColor("cubeGlow", new MaterialColor(CubeMaterial, "_Color12", new Color32[] { new Color32(0x0, 0x32, 0x32, 0xFF), new Color32(0x0, 0x32, 0x32, 0xFF), new Color32(0x32, 0x0, 0x32, 0xFF) }));
        AddColor("trackSurface", new MaterialColor(new Color32[] { new Color32(0x00, 0x00, 0x15, 0xFF), new Color32(0x00, 0x00, 0x19, 0xFF), new Color32(0x15, 0x00, 0x0A, 0xFF) }));
        ((MaterialColor)NamedColors["trackSurface"]).AddMPC(new MatPropContainer(TrackFence, "_FogColor"));
        ((MaterialColor)NamedColors["trackSurface"]).AddMPC(new MatPropContainer(SpectrumMaterial, "_Color1"));
        ((MaterialColor)NamedColors["trackSurface"]).AddMPC(new MatPropContainer(TrackSurface, "_Color"));

        AddColor("trackSkirt", new MaterialColor(TrackSkirt, "_Color1", new Color32[] { new Color32(0x00, 0xE2, 0xFF, 0xFF), new Color32(0x00, 0xE2, 0xFF, 0xFF), new Color32(0xFF, 0xCE, 0x00, 0xFF) }));

        HudColor = new MaterialColor(SpectrumMaterial, "_Color2", new Color32[] { Color.cyan, new Color32(0x00, 0xFF, 0x7F, 0xFF), new Color32(0xFF, 0xDC, 0x00, 0xFF) });
        AddColor("hudColor", HudColor);
        AddColor("trackFence", new MaterialColor(TrackFence, "_Color", new Color32[] { new Color32(0xB4, 0xC5, 0xC7, 0xFF), new Color32(0x64, 0xAF, 0xFF, 0xFF), new Color32(0xCE, 0x35, 0x3C, 0xFF) }));
        AddColor("lane", new MaterialColor(new Color32[] { Color.white, new Color32(0xC8, 0xFF, 0xFF, 0xFF), new Color32(0xFF, 0xF0, 0xBE, 0xFF) }));
        ((MaterialColor)NamedColors["lane"]).AddMPC(new MatPropContainer(StarParticle, "_Color"));
        ((MaterialColor)NamedColors["lane"]).AddMPC(new MatPropContainer(TrackSurface, "_DecalColor"));
        AddColor("fog", new MaterialColor(new Color32[] { new Color32(0x33, 0x33, 0x33, 0xFF), new Color32(0x34, 0x0E, 0x4A, 0xFF), new Color32(0x31, 0x00, 0x25, 0xFF) }));
        ((MaterialColor)NamedColors["fog"]).AddMPC(new MatPropContainer(TrackSkirt, "_Color2"));
        ((MaterialColor)NamedColors["fog"]).AddMPC(new MatPropContainer(TrackSurfaceLOD, "_Color"));
        AddColor("gateInner", new MaterialColor(new Color32[] { new Color32(0x3C, 0x3C, 0x3C, 0x0B), new Color32(0x00, 0x1E, 0xE5, 0x0B), new Color32(0x6A, 0x00, 0xC8, 0x0B) }));
        ((MaterialColor)NamedColors["gateInner"]).AddMPC(new MatPropContainer(RingMaterial, "_Color1"));
        ((MaterialColor)NamedColors["gateInner"]).AddMPC(new MatPropContainer(RingMaterialLOD, "_Color1"));
        AddColor("gateOuter", new MaterialColor(new Color32[] { new Color32(0x00, 0xE8, 0xFF, 0xFF), new Color32(0x00, 0xDF, 0xFF, 0xFF), new Color32(0xFF, 0xC8, 0x3C, 0xFF) }));
        ((MaterialColor)NamedColors["gateOuter"]).AddMPC(new MatPropContainer(RingMaterial, "_Color2"));
        ((MaterialColor)NamedColors["gateOuter"]).AddMPC(new MatPropContainer(RingMaterialLOD, "_Color2"));
        ((MaterialColor)NamedColors["gateOuter"]).AddMPC(new MatPropContainer(TrackFenceGlowMaterial, "_Color"));

        AddColor("trackFenceFog", new MaterialColor(TrackFenceLOD, "_Color", new Color32[] { new Color32(0x06, 0x0C, 0x21, 0xFF), new Color32(0x20, 0x16, 0x2B, 0xFF), new Color32(0x15, 0x00, 0x0A, 0xFF) }));

        AddColor("shipOutside", new ActionColor(Ship.Current.SetOutsideColor, new Color32[] { new Color32(0x00, 0xE2, 0xFF, 0xFF), new Color32(0x00, 0xFF, 0x7F, 0xFF), new Color32(0xFF, 0xE2, 0x00, 0xFF) }));
        AddColor("shipSurface", new ActionColor(Ship.Current.SetSurfaceColor, new Color32[] { new Color32(0x00, 0x00, 0x15, 0xFF), new Color32(0x00, 0x00, 0x19, 0xFF), new Color32(0x15, 0x00, 0x0A, 0xFF) }));


        AddColor("fogColor", new ActionColor(color => { RenderSettings.fogColor = color; }, new Color32[] { new Color32(0x33, 0x33, 0x33, 0xFF), new Color32(0x34, 0x0E, 0x4A, 0xFF), new Color32(0x31, 0x00, 0x25, 0xFF) }));
    }

    private void Start()
    {
        // Because _target starts at -1, this always runs the setter. Forcing the blend to 1 then
        // makes the first UpdateColors start at full blend instead of fading in from default
        // colors.
        TargetPhase = 0;
        _currentLerpPhase = 1;
        UpdateColors();
    }

    void OnDestroy()
    {
        Current = null;
    }

    void Update()
    {
        if (!Control.Current.ShouldUpdate)
        {
            return;
        }
        // Above 0.8 picks phase 2, above 0.7 phase 1, otherwise 0; for example, 0.75 gives phase 1
        // and exactly 0.8 also gives phase 1.
        var speed = Ship.Current.NormalizedSpeed;
        if (speed > 0.8f)
        {
            TargetPhase = 2;
        }
        else if (speed > 0.7f)
        {
            TargetPhase = 1;
        }
        else
        {
            TargetPhase = 0;
        }

        // Colors advance only on scheduler slot 3 and only while the blend is below 1.
        if (_currentLerpPhase < 1 && FrameScheduler.Instance.ShouldRun(true, 3))
        {
            UpdateColors();
        }
    }

    private void UpdateColors()
    {
        // SmoothDamp eases the blend toward FramePartitions over roughly LerpDuration seconds;
        // values past 1 act as 1 because the lerps clamp.
        _currentLerpPhase = Mathf.SmoothDamp(_currentLerpPhase, FrameScheduler.Instance.FramePartitions, ref _currentVelocity, LerpDuration);
        foreach (var item in Colors)
        {
            item.SetLerpPhase(_currentLerpPhase);
        }
        _skybox.SetPhase(_currentLerpPhase);
    }

    private SkyboxColorizer _skybox;

    public MaterialColor HudColor;

    /// <summary>
    /// Blends the skybox material's _Lerp1 and _Lerp2 floats: phase 0 targets 0 and 0, phase 1
    /// targets 1 and 0, and phase 2 targets 1 and 1.
    /// </summary>
    private class SkyboxColorizer
    {
        private float _lastLerp1;
        private float _lerp1;
        private float _targetLerp1;

        private float _lastLerp2;
        private float _lerp2;
        private float _targetLerp2;

        private Material _material;

        public SkyboxColorizer(Material mat)
        {
            _material = mat;
        }

        public void SetTarget(int target)
        {
            // The current values become the blend start; any other target value keeps the previous
            // targets.
            _lastLerp1 = _lerp1;
            _lastLerp2 = _lerp2;
            switch (target)
            {
                case 0:
                    _targetLerp1 = 0;
                    _targetLerp2 = 0;
                    // change skybox target 0
                    break;
                case 1:
                    _targetLerp1 = 1;
                    _targetLerp2 = 0;
                    // change skybox target 1
                    break;
                case 2:
                    _targetLerp1 = 1;
                    _targetLerp2 = 1;
                    // change skybox target 2
                    break;
            }
        }

        /// <summary>
        /// Mathf.Lerp clamps, so both floats sit at their targets once the blend reaches 1.
        /// </summary>
        public void SetPhase(float value)
        {
            _lerp1 = Mathf.Lerp(_lastLerp1, _targetLerp1, value);
            _material.SetFloat("_Lerp1", _lerp1);
            _lerp2 = Mathf.Lerp(_lastLerp2, _targetLerp2, value);
            _material.SetFloat("_Lerp2", _lerp2);
        }
    }
}
