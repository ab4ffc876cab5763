using System;
using System.Collections.Generic;
using UnityEngine;

class PointCube : ICubeLogic
{
    public Mesh GetMesh(int lod)
    {
        if (lod == 0)
        {
            return DobozManager.Current.GoodCubeMesh;
        }

        return DobozManager.Current.GoodCubeMeshLod;
    }

    public void Collect(CubeScript cube)
    {
        TrackPoint.Add("PointCube", 1);
        PlayAudio.Current.Play(Sound.GoodCubeSound);
        HUDManagerScript.Current.PointCubeCollected();
        IngameInfo.Current.NumberOfPointCubeCollected++;
        // Points scale with combo level. For example, combo level 3 gives 30.
        ScoreManager.Current.AddPoints(10 * HUDManagerScript.Current.LeftBar.ComboLevel);
    }
}

class BlockCube : ICubeLogic
{
    public Mesh GetMesh(int lod)
    {
        if (lod == 0)
        {
            return DobozManager.Current.BadCubeMesh;
        }

        return DobozManager.Current.BadCubeMeshLod;
    }

    public void Collect(CubeScript cube)
    {
        // With god mode on, hitting a block cube has no effect.
        if (!MedalChange.Current.GodModeOn)
        {
            PlayAudio.Current.Play(Sound.BadCubeSound);
            HUDManagerScript.Current.GreyCubeCollected();
            IngameInfo.Current.NumberOfBlockCubeCollected++;
        }
    }
}

/// <summary>
/// Holds all dat data!
/// </summary>
internal class CubeScript : MonoPoolObject
{
    public float Radius;
    public float LODDistance;
    public bool WarningIssued;
    public bool HitTestVisible;
    public Transform ParentTransform;

    private MeshFilter _filter;
    private MeshRenderer _renderer;
    private ICubeLogic _logic;
    private float _currentIndex;
    private Transform _transform;
    private int _lodLevel;
    private Animation _animation;
    private AnimationState _animationState;


    /// <summary>
    /// animation curve for scale movement
    /// </summary>
    public AnimationCurve ScaleCurve;

    /// <summary>
    /// final distance of doboz
    /// </summary>
    [HideInInspector]
    public float DobozTime;

    /// <summary>
    /// The given lane of the current dobozdara.
    /// </summary>
    [HideInInspector]
    public int Lane;

    /// <summary>
    /// The Doboz datat that this cube holds 
    /// </summary>
    public DobozData DobozData;

    /// <summary>
    /// Read in Initialize, so it always matches the track that FinalDistance comes from.
    /// </summary>
    private PalyaData palya;

    /// <summary>
    /// Gets or sets the parent pool.
    /// </summary>
    /// <value>The pool.</value>
    public GameObjectPool<CubeScript> Pool { get; set; }

    /// <summary>
    /// Gets the real 3d Position.
    /// </summary>
    public Vector3 Position
    {
        get { return _transform.position; }
    }

    /// <summary>
    /// Gets the final doboz distance.
    /// </summary>
    public float FinalDistance { get; private set; }

    /// <summary>
    /// Gets the sqr hit radius.
    /// </summary>
    public float SqrHitRadius { get; private set; }

    /// <summary>
    /// Gets the hit radius.
    /// </summary>
    public float HitRadius { get; private set; }

    /// <summary>
    /// Gets the node.
    /// </summary>
    public LinkedListNode<CubeScript> Node { get; private set; }

    /// <summary>
    /// Gets the current distance.
    /// </summary>
    public float CurrentDistance
    {
        get { return MusicData.Current.Palya.Index2Distance(_currentIndex); }
    }

    /// <summary>
    /// Gets the child transform.
    /// </summary>
    public Transform ChildTransform
    {
        get { return _transform; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="CubeScript"/> is captured.
    /// </summary>
    /// <value><c>true</c> if visibility; otherwise, <c>false</c>.</value>
    public bool Captured { get; private set; }

    /// <summary>
    /// <see cref="MonoBehaviour"/>.
    /// Caches transform and creates the node.
    /// </summary>
    private void Awake()
    {
        try
        {
            Node = new LinkedListNode<CubeScript>(this);
            _transform = transform;
            _filter = GetComponent<MeshFilter>();
            _renderer = GetComponent<MeshRenderer>();
            _animation = GetComponent<Animation>();
            // The Animation component needs a clip named CubePickup.
            _animationState = _animation["CubePickup"];
        }
        catch (Exception ex)
        {
            XCode.NSLog(ex);
        }
    }

    /// <summary>
    /// <see cref="MonoPoolObject"></see>
    /// </summary>
    protected override void OnDevirtualized()
    {
    }

    /// <summary>
    /// Sets LOD to given level.
    /// </summary>
    /// <param name="lodLevel">the LOD value</param>
    private void SetLod(int lodLevel)
    {
        _lodLevel = lodLevel;
        _filter.sharedMesh = _logic.GetMesh(lodLevel);
    }

    /// <summary>
    /// This has to be implemented only for cubes
    /// </summary>
    public void OnCollision()
    {

        // Repeat collisions with a cube that is already captured are ignored.
        if (Captured)
        {
            return;
        }

        var canCapture = DobozManager.Current.SignalCubePickup(this);
        // A null result means ignore the hit entirely. False still plays the animation and flash
        // but does not collect. True collects.
        if (!canCapture.HasValue)
        {
            return;
        }

        _animation.Play();
        if (_logic is PointCube)
        {
            Ship.Current.Flash(Lane);
        }

        if (!canCapture.Value)
        {
            return;
        }

        Captured = true;
        _logic.Collect(this);

        // Each good cube, whether collected or missed, advances PointCubeIndex once.
        if (DobozData.Type == KockaType.Jo)
        {
            DobozManager.Current.PointCubeIndex++;
            IngamePositionIndicator.Current.RecalculatePlace();
        }

        // Reparented to the ship at its lane, so the pickup animation travels with the ship.
        ParentTransform.parent = Ship.Current.transform;
        ParentTransform.localPosition = new Vector3(GetLaneX(), 0, 0);
        ParentTransform.localRotation = Quaternion.identity;
        DobozManager.Current.SignalCubeAnimation(this);
    }

    /// <summary>
    /// MonoPoolObject
    /// </summary>
    public void VirtualizeCube()
    {
        // Detached from the ship before pooling, so a reused cube is not left moving with it.
        ParentTransform.parent = DobozManager.Current.Transform;
        Hide();
    }

    /// <summary>
    /// The update method should be submitted by hand.
    /// </summary>
    public void ManualUpdate()
    {
        if (_lodLevel == 1)
        {
            if (!FrameScheduler.Instance.ShouldRun(false, 2))
            {
                return;
            }

            // Once within LODDistance ahead of the ship it switches to the full mesh. Nothing here
            // switches it back, until Initialize sets LOD 1 again.
            if (MusicData.Current.Palya.Index2Distance(_currentIndex) - Ship.Current.Distance <= LODDistance)
            {
                SetLod(0);
            }
        }

        UpdatePosition();
    }

    /// <summary>
    /// Updates the position.
    /// </summary>
    private void UpdatePosition()
    {
        // A captured cube stays where it was parented on the ship.
        if (Captured)
        {
            return;
        }

        var speedFraction = DobozManager.Current.DobozSpeedFraction;
        // Pulls the cube toward the ship by speedFraction, but it always meets the ship at
        // FinalDistance. For example, final 500, ship 300 and fraction 0.5 give 400.
        var distance = FinalDistance - (FinalDistance - Ship.Current.Distance) * speedFraction;

        // The previous index is passed in as the search start, which is why Initialize resets it
        // to 0 first.
        _currentIndex = palya.Distance2IndexFast(distance, _currentIndex);

        ParentTransform.localRotation = palya.Index2RotationSnap(_currentIndex);
        ParentTransform.localPosition = palya.Index2PositionFast(_currentIndex);
    }

    public void Initialize(DobozData dd, ICubeLogic logic)
    {
        DobozData = dd;
        HitTestVisible = true;
        WarningIssued = false;
        _logic = logic;
        DobozTime = dd.Time;
        Lane = dd.Lane;
        palya = MusicData.Current.Palya;
        FinalDistance = palya.Time2Distance(dd.Time);
        HitRadius = Radius + DobozManager.Current.ShipRadius;
        SqrHitRadius = HitRadius * HitRadius;

        if (Captured)
        {
            Captured = false;
            // Samples the pickup clip once with its state enabled to put the pose back, then
            // disables it so nothing keeps playing.
            _animationState.enabled = true;
            _animation.Sample();
            _animationState.enabled = false;
        }

        _transform.localPosition = new Vector3(GetLaneX(), 1f, 0);
        _currentIndex = 0f;
        UpdatePosition();
        // Starts with the low-detail mesh; ManualUpdate raises it when the cube is near.
        SetLod(1);
        SetVisible(true);
    }

    /// <summary>
    /// Gets the lane x.
    /// </summary>
    /// <returns></returns>
    private float GetLaneX()
    {
        // Lane 1 sits at x = 0, with other lanes spaced evenly on either side. For example, lane 2
        // at PalyaScale 1 gives 14.838893.
        return (Lane - 1) * 10 * TerrainManager.Current.PalyaScale * 1.4838893f;
    }

    public void Hide()
    {
        // Returns the cube to the pool and removes it from DobozManager's list.
        Pool.Virtualize(this);
        DobozManager.Current.RemoveCube(this);
    }

    public void SetVisible(bool visible)
    {
        _renderer.enabled = visible;
    }

    private void OnBecameInvisible()
    {
        var active = gameObject.activeInHierarchy;
        // Only uncaptured cubes whose time has already passed are hidden when off screen; upcoming
        // ones stay.
        if ((!Captured && active && DobozTime < AudioSourcePlus.Current.playTime))
        {
            if (DobozData.Type == KockaType.Jo && !Captured)
            {
                DobozManager.Current.PointCubeIndex++;
                IngamePositionIndicator.Current.RecalculatePlace();
            }
            Hide();
        }

    }
}
