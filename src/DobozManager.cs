/*
 * Spawns pooled cubes from the current level's cube list as the ship nears them, keeps the live
 * ones in a linked list, updates them and tests them against the ship. Awake builds four combined
 * meshes from a template and then pre-fills the pool. Update runs PlaceCube first; when Control
 * allows, it then runs each cube's ManualUpdate and DoHitTest. Cubes join the list in spawn order
 * and leave it through RemoveCube, which keeps ActiveCubes in step. Collision warnings, pickup
 * previews and animation starts go out as events. Once every entry is consumed and the music has
 * passed the last one, the end-game screen is started a single time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal class DobozManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the most recently awoken instance.
	/// </summary>
	public static DobozManager Current;

	public bool DisableCollision;

	public float DobozSpawnDistance;

	public float DobozSpawnDelay;

	public float CollisionWarningIncludeDistance = 0.2f;

	public float DobozSpeedFraction;

	public float ShipRadius;

	public bool ShowShipHitSphere;

	public bool ShowCubeHitSphere;

	public bool FullWidthCollision;

	[SerializeField]
	private Transform _cubeMeshTemplate;

	[SerializeField]
	private CubeScript _cubePrefab;

	[SerializeField]
	private int _cubeBufferSize;

	/// <summary>
	/// Index into the level's cube array of the next entry PlaceCube will consider; it only grows,
	/// by one per qualifying call.
	/// </summary>
	private int _nev;

	private float _lastDobozTime;

	private int _activeCubes;

	private GameObjectPool<CubeScript> _pool;

	[HideInInspector]
	public Mesh GoodCubeMesh;

	[HideInInspector]
	public Mesh GoodCubeMeshLod;

	[HideInInspector]
	public Mesh BadCubeMesh;

	[HideInInspector]
	public Mesh BadCubeMeshLod;

    [HideInInspector]
    public Transform Transform;

    /// <summary>
    /// Live cubes in spawn order; DoHitTest relies on this order for its early exit, and
    /// ActiveCubes mirrors its count.
    /// </summary>
    public readonly LinkedList<CubeScript> _kockak = new LinkedList<CubeScript>();

    public event EventHandler<CubePickupEventArgs> PreviewCubePickup;

    public event EventHandler<CubeEventArgs> CubeAnimationStarted;

    public event EventHandler<CollisionWarningEventArgs> CollisionWarning;

    public float CollisionWarningDistance;

    public float CollisionWarningTime;

    public CollisionWarningType CollisionWarningType;

    private PointCube _goodCube = new PointCube();

    private BlockCube _badCube = new BlockCube();

    public int ActiveCubes
    {
        get { return _activeCubes; }
    }

    public Mesh CubeMesh;

    public Mesh CubeMeshLod;

    public int PointCubeIndex;

    /// <summary>
    /// Latches the end-game step so it runs only once per manager instance.
    /// </summary>
    private bool LastTriggered;

    /// <summary>
    /// Order matters here. The meshes are built before the pool exists. Every instance the pool
    /// pre-creates gets its wrapper here, while later ones get it in spawn. The ship position is
    /// recorded so the first DoHitTest sweeps from a real point rather than from the origin.
    /// </summary>
    private void Awake()
    {
        Current = this;
        Transform = transform;

        PrepareCubes();
        _pool = new GameObjectPool<CubeScript>(_cubeBufferSize, _cubePrefab, transform);
        foreach (CubeScript item in _pool)
        {
            PrepareNewCube(item);
        }

        currentShipPosition = Ship.Current.AccuratePosition;
    }

    /// <summary>
    /// Gives a pooled cube its pool and puts a new wrapper transform between it and the manager;
    /// spawn renames this wrapper, not the cube itself.
    /// </summary>
    private void PrepareNewCube(CubeScript cube)
    {
        cube.Pool = _pool;
        var wrapperObject = cube.transform.WrapTransform(null);
        wrapperObject.parent = transform;
        cube.ParentTransform = wrapperObject;
    }

    /// <summary>
    /// Walks down the template copy's first-child chain and keeps the first two MeshFilters it
    /// finds as the inner and outer layer; deeper filters are ignored. Four meshes are then baked:
    /// ids 0 and 1, each with both layers from CubeMesh and an inner-only version from CubeMeshLod.
    /// Afterwards the copy's child subtree is destroyed and only its root is kept.
    /// </summary>
    private void PrepareCubes()
    {
        var template = Utils.Instantiate(_cubeMeshTemplate);
        var currCubePartTransform = template;
        MeshFilter innerFilter = null;
        MeshFilter outerFilter = null;
        while (0 < currCubePartTransform.childCount)
        {
            currCubePartTransform = currCubePartTransform.GetChild(0);
            var renderer = currCubePartTransform.GetComponent<MeshFilter>();
            if (renderer != null)
            {
                if (innerFilter == null)
                {
                    innerFilter = renderer;
                }
                else if (outerFilter == null)
                {
                    outerFilter = renderer;
                }
                else
                {
                    break;
                }
            }
        }

        // The id ends up in uv.y of every vertex of the baked mesh; meshNum 2 keeps both layers, 1
        // keeps only the inner one.
        GoodCubeMesh = PrepareCube(0, 2, CubeMesh, innerFilter, outerFilter);
        GoodCubeMeshLod = PrepareCube(0, 1, CubeMeshLod, innerFilter, outerFilter);
        BadCubeMesh = PrepareCube(1, 2, CubeMesh, innerFilter, outerFilter);
        BadCubeMeshLod = PrepareCube(1, 1, CubeMeshLod, innerFilter, outerFilter);

        Destroy(template.GetChild(0).gameObject);
        _cubeMeshTemplate = template;
    }

    /// <summary>
    /// Bakes one mesh. Copies of meshPrefab are colorized, assigned to the template's filters and
    /// placed by those filters' localToWorldMatrix, then merged into one new mesh. combines has
    /// meshNum slots, so with meshNum 1 only the inner layer is merged.
    /// </summary>
    private Mesh PrepareCube(int id, int meshNum, Mesh meshPrefab, MeshFilter inner, MeshFilter outer)
    {
        var combines = new CombineInstance[meshNum];

        // Belso
        var mesh = Utils.Instantiate(meshPrefab);

        ColorizeInnerCube(mesh, id);
        inner.mesh = mesh;
        combines[0].mesh = mesh;
        combines[0].transform = inner.transform.localToWorldMatrix;

        if (meshNum == 2)
        {
            // Kulso
            mesh = Utils.Instantiate(meshPrefab);

            // Flipping triangles
            var triangles = mesh.triangles;

            ColorizeOuterCube(mesh, id);
            outer.mesh = mesh;
            combines[1].mesh = mesh;
            combines[1].transform = outer.transform.localToWorldMatrix;
            // Reversing the whole index array flips each triangle's winding, so the outer faces
            // point the other way. The change lands before CombineMeshes reads it because
            // combines[1] holds this same Mesh object.
            Array.Reverse(triangles);
            mesh.triangles = triangles;
        }

        mesh = new Mesh();
        // mergeSubMeshes true yields a single submesh; useMatrices true bakes each layer's
        // transform into the vertices.
        mesh.CombineMeshes(combines, true, true);
        mesh.Optimize();

        return mesh;
    }

    /// <summary>
    /// Fills uv.x with each vertex's height, placed by InverseLerp between the tracked lowest and
    /// highest y (each padded by 0.01), and fills uv.y with id. Example: with min -0.51 and max
    /// 0.51, a vertex at y 0 gets uv.x 0.5.
    /// </summary>
    private void ColorizeInnerCube(Mesh mesh, int id)
    {
        var vertices = mesh.vertices;
        var uvs = new Vector2[vertices.Length];

        var minPos = float.MaxValue;
        var maxPos = float.MinValue;

        for (int i = 0; i < vertices.Length; i++)
        {
            if (vertices[i].y > maxPos)
            {
                maxPos = vertices[i].y + 0.01f;
            }
            else if (vertices[i].y < minPos)
            {
                minPos = vertices[i].y - 0.01f;
            }
        }

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i].x = Mathf.InverseLerp(minPos, maxPos, vertices[i].y);
            uvs[i].y = id;
        }

        mesh.uv = uvs;
    }

    /// <summary>
    /// The outer layer gets uv.x 0 everywhere, since the new array starts zeroed, and uv.y id.
    /// </summary>
    private void ColorizeOuterCube(Mesh mesh, int id)
    {
        var uvs = new Vector2[mesh.vertexCount];

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i].y = id;
        }

        mesh.uv = uvs;

    }

    void OnDestroy()
    {
        Current = null;
    }

    /// <summary>
    /// Takes a cube from the pool; a freshly created one still needs its wrapper. The wrapper is
    /// named after the logic type, the cube is initialized from level entry index, and it is
    /// appended to the list, so list order stays spawn order.
    /// </summary>
    public void spawn(int index, ICubeLogic script)
    {
        bool isNew;
        CubeScript cube = _pool.Get(out isNew);
        if (isNew)
        {
            PrepareNewCube(cube);
        }
        cube.ParentTransform.gameObject.name = script.GetType().ToString();

        cube.Initialize(MusicData.Current.Palya.Cubes[index], script);
        _kockak.AddLast(cube.Node);
        _activeCubes++;
    }

    private void Update()
    {
        // An exception from PlaceCube ends the frame, so cube updates and hit tests are skipped
        // for it.
        try
        {
            PlaceCube();
        }
        catch
        {
            return;
        }
        if (!Control.Current.ShouldUpdate)
        {
            return;
        }
        // Hit testing runs only after every cube's ManualUpdate.
        foreach (CubeScript cube in _kockak)
        {
            cube.ManualUpdate();
        }

        DoHitTest();
    }

    /// <summary>
    /// Runs only on frame-scheduler slots 0 or 3 and handles at most one level entry per call.
    /// </summary>
    private void PlaceCube()
    {
        if (!FrameScheduler.Instance.ShouldRun(true, 0) && !FrameScheduler.Instance.ShouldRun(true, 3))
        {
            return;
        }

        cubes = MusicData.Current.Palya.Cubes;

        if (_nev < cubes.Length)
        {
            var data = MusicData.Current.Palya;
            _lastDobozTime = cubes[_nev].Time;
            // An entry becomes due when its distance, taken at its time minus DobozSpawnDelay,
            // lies less than DobozSpawnDistance ahead of the ship.
            if (data.Time2Distance(_lastDobozTime - DobozSpawnDelay) - Ship.Current.Distance < DobozSpawnDistance)
            {
                // Entries already more than 2 s behind the music are consumed without spawning.
                // For example, at playTime 10 an entry at 7.5 is skipped and one at 8.5 is
                // spawned.
                if (_lastDobozTime >= AudioSourcePlus.Current.playTime - 2.0f)
                {
                    // Jo entries share one PointCube logic and Gonosz entries one BlockCube. None
                    // consumes the entry without a cube, and any other type fails the assert and
                    // is consumed too.
                    switch (cubes[_nev].Type)
                    {
                        case KockaType.Jo:
                            spawn(_nev, _goodCube);
                            break;

                        case KockaType.Gonosz:
                            spawn(_nev, _badCube);
                            break;
                        case KockaType.None:
                            break;
                        default:
                            Utils.Assert(false, string.Format("Ismeretlen doboztípus: {0}", cubes[_nev].Type));
                            break;
                    }
                }
                _nev++;
            }
        }
        else if (LinqHack.LinqUtils.Last(cubes).Time < AudioSourcePlus.Current.playTime - 0.5f && !LastTriggered)
        {
            LastTriggered = true;
            Work<EndGameUploadResult> work = null;
            var gamedata = new PlayedGameData();
            bool doContinue = false;
            // If the tutorial flag is unset, it is set, a scene-loading handler is hooked that
            // unhooks itself when the next scene is Menu, and the end screen is told to continue
            // with no upload. Otherwise results are uploaded when the game data allows it, and the
            // local user's quest is refreshed afterwards. work stays null when nothing is
            // uploaded.
            if (!Settings.Tutorial.TutorialQuest)
            {
                Settings.Tutorial.TutorialQuest = true;
                EventHandler<SceneLoadingEventArgs> handler = null;
                handler = (sender, e) =>
                {
                    if (e.NextScene == Scene.Menu)
                    {
                        movingscript.SceneLoading -= handler;
                    }
                };
                movingscript.SceneLoading += handler;
                doContinue = true;
            }
            else if (gamedata.CanUpload)
            {
                work = WebService.UploadResults(gamedata).ContinueWith(arg => MusiLocalUser.LocalUser.ForceUpdateQuest());
            }

            EndGameScreenManager.Current.PlayAnimation(work, doContinue);
        }
    }

    /// <summary>
    /// Only removes a cube whose node is in this list, so a repeated call leaves both the list and
    /// ActiveCubes unchanged.
    /// </summary>
    public void RemoveCube(CubeScript cubescript)
    {
        if (cubescript.Node.List == _kockak)
        {
            _kockak.Remove(cubescript.Node);
            _activeCubes--;
        }
    }

    /// <summary>
    /// The ship's movement since the last hit test is treated as a segment from lastShipPosition to
    /// currentShipPosition, so a fast ship cannot skip past a cube between two tests.
    /// </summary>
    private void DoHitTest()
    {
        lastShipPosition = currentShipPosition;
        currentShipPosition = Ship.Current.AccuratePosition;
        node = _kockak.First;
        while (node != null)
        {
            // next is read before the cube is handled, so the walk can continue even if handling
            // takes the current node out of the list.
            next = node.Next;
            cube = node.Value;

            if (cube.HitTestVisible)
            {
                IssueWarning(cube);

                //Only check hit area if the cube is near enough

                // We can escape on the broad phase if both conditions are true
                if (cube.HitRadius < (cube.FinalDistance - Ship.Current.Distance) && (((CollisionWarningType & CollisionWarningType.Distance) != CollisionWarningType.Distance) || CollisionWarningDistance < cube.CurrentDistance - Ship.Current.Distance))
                {
                    break;
                }


                // FullWidthCollision counts every checked cube as hit. Otherwise the squared
                // distance from the cube to the swept segment is compared with the squared hit
                // radius, which avoids a square root.
                if (FullWidthCollision || MathUtils.SegmentPointSqrDistance(lastShipPosition, currentShipPosition, cube.Position) <= cube.SqrHitRadius)
                {
                    // A zero threshold stops IssueWarning from firing that warning early, so it is
                    // raised here at the moment of collision instead; DistanceAndTime needs both
                    // thresholds at zero.
                    switch (CollisionWarningType)
                    {
                        case CollisionWarningType.Distance:
                            if (CollisionWarningDistance == 0)
                            {
                                Utils.Raise(CollisionWarning, this, new CollisionWarningEventArgs(cube));
                            }
                            break;
                        case CollisionWarningType.Time:
                            if (CollisionWarningTime == 0)
                            {
                                Utils.Raise(CollisionWarning, this, new CollisionWarningEventArgs(cube));
                            }
                            break;
                        case CollisionWarningType.DistanceAndTime:
                            if (CollisionWarningDistance == 0 && CollisionWarningTime == 0)
                            {
                                Utils.Raise(CollisionWarning, this, new CollisionWarningEventArgs(cube));
                            }
                            break;
                    }

                    cube.OnCollision();
                }
            }
            node = next;
        }
    }

    /// <summary>
    /// Raises at most one warning per cube, because WarningIssued latches. It fires only when
    /// warnings are on and the ship's precise lane is within CollisionWarningIncludeDistance of the
    /// cube's lane: lanes 1.1 and 1 differ by 0.1, inside the default 0.2. For DistanceAndTime,
    /// either check is enough.
    /// </summary>
    private void IssueWarning(CubeScript cube)
    {
        if (cube.WarningIssued || CollisionWarningType == CollisionWarningType.None || CollisionWarningIncludeDistance < Mathf.Abs(Ship.Current.LanePrecise - cube.Lane))
        {
            return;
        }

        switch (CollisionWarningType)
        {
            case CollisionWarningType.Distance:
                if (!CheckDistance(cube))
                {
                    return;
                }
                break;
            case CollisionWarningType.Time:
                if (!CheckTime(cube))
                {
                    return;
                }
                break;
            case CollisionWarningType.DistanceAndTime:
                if (!CheckDistance(cube) && !CheckTime(cube))
                {
                    return;
                }
                break;
        }

        cube.WarningIssued = true;
        Utils.Raise(CollisionWarning, this, new CollisionWarningEventArgs(cube));
    }

    /// <summary>
    /// A zero CollisionWarningDistance turns this check off. Otherwise it is true while the cube is
    /// closer than that limit, for example 7 ahead with a limit of 10.
    /// </summary>
    private bool CheckDistance(CubeScript cube)
    {
        return CollisionWarningDistance != 0 && cube.CurrentDistance - Ship.Current.Distance < CollisionWarningDistance;
    }

    /// <summary>
    /// Same rule in seconds against the music's play time: zero disables it; otherwise it is true
    /// while the cube's time is less than CollisionWarningTime away.
    /// </summary>
    private bool CheckTime(CubeScript cube)
    {
        return CollisionWarningTime != 0 && cube.DobozTime - AudioSourcePlus.Current.playTime < CollisionWarningTime;
    }

    /// <summary>
    /// PreviewCubePickup handlers may veto or alter the pickup through Allow, which starts as true;
    /// whatever value is left after all handlers is returned.
    /// </summary>
    public bool? SignalCubePickup(CubeScript cube)
    {
        var args = new CubePickupEventArgs(cube);
        Utils.Raise(PreviewCubePickup, this, args);
        return args.Allow;
    }

    public void SignalCubeAnimation(CubeScript cube)
    {
        Utils.Raise(CubeAnimationStarted, this, new CubeEventArgs(cube));
    }


    /// <summary>
    /// Scratch state for PlaceCube and DoHitTest, kept across frames; the two positions carry the
    /// ship's sweep from one hit test to the next.
    /// </summary>
    private DobozData[] cubes;

    private CubeScript cube;

    private LinkedListNode<CubeScript> node;

    private LinkedListNode<CubeScript> next;

    private Vector3 lastShipPosition;

    private Vector3 currentShipPosition;
}

internal class CubeEventArgs : EventArgs
{
    public CubeScript Cube;

    public CubeEventArgs(CubeScript cube)
    {
        Cube = cube;
    }
}

internal class CubePickupEventArgs : CubeEventArgs
{

    /// <summary>
    /// Defaults to true, so a pickup that no handler touches is allowed.
    /// </summary>
    public bool? Allow = true;
    public CubePickupEventArgs(CubeScript cube)
        : base(cube)
    {
    }
}

internal class CollisionWarningEventArgs : EventArgs
{
    public float TimeDifference;
    public float DistanceDifference;
    public CubeScript Cube;

    /// <summary>
    /// Both gaps are taken when the args are created, so handlers see the state at the moment of
    /// the warning; they are positive while the cube is still ahead.
    /// </summary>
    public CollisionWarningEventArgs(CubeScript cube)
    {
        Cube = cube;
        TimeDifference = cube.DobozTime - AudioSourcePlus.Current.playTime;
        DistanceDifference = cube.CurrentDistance - Ship.Current.Distance;
    }
}
