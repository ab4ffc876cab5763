/*
 * Builds and runs the track scene for the current song. On Awake it lays a ring of reusable
 * high-poly segments along MusicData's track and builds a low-poly LOD hierarchy registered with
 * AdvancedLodGroup. It then adds optional tunnels and gates, statically batches the results, and
 * starts a SegmentGenerator thread for later mesh data. On later frames, each time the ship's
 * track index reaches the next trigger, the oldest high-poly segment moves ahead and is refilled
 * from the generator. Objects near upcoming collision points are hidden and later shown again at
 * fixed index offsets. Current points to the instance from Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

using Debug = UnityEngine.Debug;
using Component = UnityEngine.Component;

using Random = UnityEngine.Random;

using Math = System.Math;
using Thread = System.Threading.Thread;

using LinqHack;

using LinqUtils = LinqHack.LinqUtils;

internal class TerrainManager : MonoBehaviour
{
    [UsedImplicitly]
    public Material RingMaterial, RingMaterialLod;
    [UsedImplicitly]
    public int RingSides = 80;
    [UsedImplicitly]
    public int RingSidesLod = 10;
    [UsedImplicitly]
    public float RingRadius = 25f;
    [UsedImplicitly]
    public float RingWidth = 2f;
    [UsedImplicitly] public float PalyaScale = 1f;
    [UsedImplicitly] public float MinSegmentDistance = 2f;
    /// <summary>
    /// Hiding starts once a collision index is below the ship index plus this value; with 300 and a
    /// collision at 1000, it starts from ship index 701.
    /// </summary>
    [UsedImplicitly] public int CollisionHideOffset = 300;
    /// <summary>
    /// Hidden objects return once the ship index reaches the collision index plus this value; with
    /// 100 and a collision at 1000, that is index 1100.
    /// </summary>
    [UsedImplicitly] public int CollisionShowOffset = 100;
    public Transform palyafab2;

    public Transform TunnelEntrance;
    public Transform Tunnel, gyuru;
    public Transform LowPoly;
    public RunwayAnimation StartRunway, EndRunway;
    [SerializeField]
    private Transform _palyaParent, _lowPalyaParent, _ringParent;
    [SerializeField]
    private GameObject _staticRoot;

    /// <summary>
    /// Ship track index at which Update next recycles a segment. palyagen3 sets it first, and
    /// afterwards it is taken from _placeIndices.
    /// </summary>
    private int _nextTriggerIndex = -1;
    public bool EnableTunnel;
    public bool EnableGates;
    public bool HighPolyTrack, LowPolyTrack;
    /// <summary>
    /// Pairs of a ship index for showing again and the object to show, handled in insertion order.
    /// </summary>
    private readonly Queue<Tuple<int, GameObject>> _reshowQueue = new Queue<Tuple<int, GameObject>>(10);
    private Queue<Transform> _segmentQueue, _lowSegmentQueue; 
    private Queue<GameObject> _hiddenQueue;
    private SegmentGenerator _generator;
    private int _nextPlaceIndex;
    public int SegmentsAhead;
    public int SegmentLength;
    public static TerrainManager Current;
    private VertexMapping _segmentMap;
    /// <summary>
    /// Place indices of queued segments. Update takes one and adds one per recycle, so the queue
    /// keeps the same length.
    /// </summary>
    private Queue<int> _placeIndices;
    /// <summary>
    /// Track indices where low-poly segments start, kept ascending for the binary search in Update
    /// and parallel to _segments.
    /// </summary>
    private BestList<int> _segmentIndices;
    private BestList<GameObject> _segments;
    private int _colliderIndex;
    /// <summary>
    /// List of distances from the boat, intended to be used with
    /// <see cref="LodDivisors"/>
    /// </summary>
    /// <remarks>descending</remarks>
    public float[] LodDistances;
    /// <summary>
    /// List of amounts to divide a track segment into on-demain, to create a
    /// more efficient track.
    /// </summary>
    public int[] LodDivisors;
    public float LodCheckInterval;

    public RingMaker ringGenerator;

    /// <summary>
    /// Current is set before anything else so that code run during the build can find this
    /// instance. The generator is created after palyagen3 because it needs the _nextPlaceIndex and
    /// _segmentMap that palyagen3 leaves. In the editor outside play mode, the build stops before
    /// any thread is started.
    /// </summary>
    private void Awake()
    {
        Current = this;
        _segmentQueue = new Queue<Transform>(SegmentsAhead);
        _placeIndices = new Queue<int>(SegmentsAhead);
        StartRunway.Data = MusicData.Current.Palya.StartRunway;
        StartRunway.Initialize();
        EndRunway.Data = MusicData.Current.Palya.EndRunway;
        EndRunway.Initialize();
        palyagen3();
        if (Utils.InEditor && !Application.isPlaying)
            return;
        _generator = new SegmentGenerator(5, _nextPlaceIndex, _segmentMap);
        _generator.CreateThread();
    }
    private void Update()
    {
        if (!Control.Current.ShouldUpdate)
            return;
        if (!FrameScheduler.Instance.ShouldRun(true, 2))
            return;
        // Nothing is left to place once the generator has finished and its buffer is drained.
        if (_generator.ReachedEnd && _generator.InBuffer == 0)
            return;
        if (_nextTriggerIndex <= Ship.Current.Index)
        {
            if (HighPolyTrack)
            {
                // Recycles the oldest segment: it moves to the next place index, its mesh is
                // refilled from the generator's current buffer entry, and it goes to the back of
                // the queue.
                var segment = _segmentQueue.Dequeue();
                segment.localPosition = MusicData.Current.Palya[_nextPlaceIndex].Position;
                AdvancedLodGroup.Current.NewHighPolyTrack(_nextPlaceIndex, true);
                segment.name = _nextPlaceIndex.ToString();
                var mesh = segment.GetComponent<MeshFilter>().mesh;
                var outPlaceIndex = _generator.GetData(mesh);
                mesh.RecalculateBounds();

                // The generator advances only after its data has been copied into the mesh.
                _generator.IncrementPointer();
                _segmentQueue.Enqueue(segment);
                // The trigger takes the oldest queued place index while the newest joins the back.
                _nextTriggerIndex = _placeIndices.Dequeue();
                _placeIndices.Enqueue(outPlaceIndex);
                _nextPlaceIndex = outPlaceIndex;
            }

            var colliders = MusicData.Current.Palya.Collisions;
            // Handles at most one collision entry per trigger, and only once it lies within
            // CollisionHideOffset indices ahead of the ship.
            if (_colliderIndex < colliders.Length && colliders[_colliderIndex].Index < Ship.Current.Index + CollisionHideOffset)
            {
                var ins = new GameObject[3];
                // -1 and -2 stand for the start and end runways. Any other value is a track index
                // resolved by search to a segment and its neighbours.
                foreach (var hide in colliders[_colliderIndex].ToHide)
                {
                    switch (hide)
                    {
                        case -1:
                            // start runway
                            ins[0] = StartRunway.gameObject;
                            break;
                        case-2:
                            // end runway
                            ins[0] = EndRunway.gameObject;
                            break;
                        default:
                            // On a miss, BinarySearch returns the complement of the insertion
                            // point, so ~ind gives the first segment starting after hide; with
                            // starts 0, 40, 80 and hide 50, ind becomes 2.
                            var ind = Array.BinarySearch(_segmentIndices.buffer, 0, _segmentIndices.size,
                                                         hide);
                            if (ind < 0)
                                ind = ~ind;
                            ins[1] = _segments.buffer[ind];
                            if (ind - 1 > 0)
                                ins[0] = _segments.buffer[ind - 1];
                            if (ind + 1 < _segments.buffer.Length)
                                ins[2] = _segments.buffer[ind + 1];
                            break;
                    }
                    for (int i = 0; i < ins.Length; i++)
                    {
                        if (ins[i] == null)
                            continue;

                        // Objects with an AdvancedLodItem are hidden through its flags, and others
                        // by deactivating the GameObject; reshowing uses the same choice.
                        var advItem = ins[i].GetComponent<AdvancedLodItem>();
                        if (advItem != null)
                        {
                            advItem.Hide = true;
                            advItem.HideRing = true;
                        }
                        else
                            ins[i].SetActive(false);
                        _reshowQueue.Enqueue(Tuple.Create(colliders[_colliderIndex].Index + CollisionShowOffset,
                                                          ins[i]));
                    }
                }
                _colliderIndex++;
            }
            // Stops at the first entry that is not yet due, so later entries wait behind it even
            // if their own index has passed.
            while (0 < _reshowQueue.Count && _reshowQueue.Peek().First <= Ship.Current.Index)
            {
                var o = _reshowQueue.Dequeue().Second;
                var advItem = o.GetComponent<AdvancedLodItem>();
                if (advItem != null)
                {
                    advItem.Hide = false;
                    advItem.HideRing = false;
                }
                else
                    o.SetActive(true);
            }
        }
    }

    private void OnDestroy()
    {
        // Stops the generator's thread before Current is cleared.
        _generator.Release(true);
        Current = null;
    }

    /// <summary>
    /// Builds one LOD level per call and recurses into two halves with half the divisor, until
    /// depth reaches LodDivisors.Length. The top call, with no lodParent, registers a root; deeper
    /// calls attach the new node as InnerLod1 for the left half or InnerLod2 for the right. Example
    /// with three levels, divisor 8 and j 0: 0–8, then 0–4 and 4–8, then 0–2, 2–4, 4–6 and 6–8.
    /// </summary>
    private void GenerateTrack(LodLevelBuilder builder, LodLevelBuilder2 builder2, int divisor, int j, int i,
                               PalyaData palya, Transform lpt, int depth, AdvancedLodItem lodParent, bool left, Transform lodRoot)
    {
        if (depth == LodDivisors.Length)
            return;
        var distance = LodDistances[depth];
        depth++;
        if (lodParent == null)
        {
            // Clamps both ends to the last segment so groups near the end of the track stay in
            // range. j and k are list positions, mapped to track indices through _segmentIndices.
            j = Mathf.Min(j, _segments.size - 1);
            var k = Math.Min(j + divisor, _segments.size - 1);
            var indexStart = _segmentIndices[j];
            var indexEnd = _segmentIndices[k];
            var renderer = builder.Place(palya[indexStart], palya[indexEnd]);
            renderer.transform.parent = lpt;
            var mid = VectorAvg(palya[indexStart].Position, palya[indexEnd].Position);
            renderer.gameObject.name = string.Format("{0}-{1} | {2}-{3}", indexStart, indexEnd, j, k);
            renderer.transform.parent = lodRoot;
            // depth was already incremented, so depth - 1 is the level whose distance was read
            // above.
            var track = AdvancedLodGroup.Current.AddTrack(renderer.gameObject, depth - 1, distance, mid, indexStart, indexEnd, true);
            GenerateTrack(builder, builder2, divisor / 2, j, i, palya, lpt, depth, track, true, lodRoot);
            GenerateTrack(builder, builder2, divisor / 2, j + divisor / 2, i, palya, lpt, depth, track, false, lodRoot);
        }
        else
        {
            j = Mathf.Min(j, _segments.size - 1);
            var k = Math.Min(j + divisor, _segments.size - 1);
            var indexStart = _segmentIndices[j];
            var indexEnd = _segmentIndices[k];
            MeshRenderer renderer;
            // The deepest level uses the second builder and replaces the entry in _segments, so
            // the hiding in Update acts on these objects.
            if (depth == LodDivisors.Length)
            {
                renderer = builder2.Place(palya[indexStart], palya[indexEnd]);
                _segments[j] = renderer.gameObject;
            }
            else
                renderer = builder.Place(palya[indexStart], palya[indexEnd]);
            renderer.transform.parent = lpt;
            var mid = VectorAvg(palya[indexStart].Position, palya[indexEnd].Position);
            renderer.gameObject.name = string.Format("{0}-{1} | {2}-{3}", indexStart, indexEnd, j, k);
            renderer.transform.parent = lodRoot;
            var track = AdvancedLodGroup.Current.AddTrack(renderer.gameObject, depth - 1, distance, mid, indexStart, indexEnd, false);
            if (left)
                lodParent.InnerLod1 = track;
            else
                lodParent.InnerLod2 = track;
            GenerateTrack(builder, builder2, divisor / 2, j, i, palya, lpt, depth, track, true, lodRoot);
            GenerateTrack(builder, builder2, divisor / 2, j + divisor / 2, i, palya, lpt, depth, track, false, lodRoot);
        }
    }
    public void palyagen3()
    {
        var tunnelGenParent = new GameObject("Alagutak").transform;
        tunnelGenParent.parent = transform;
        var palya = MusicData.Current.Palya;
        if (HighPolyTrack)
        {
            // The first segment prepares the shared VertexMapping, and every segment is bent onto
            // the track from _nextPlaceIndex, which Transform advances by ref.
            for (var i = 0; i < SegmentsAhead; i++)
            {
                var segment = Utils.Instantiate<Transform>(palyafab2, MusicData.Current.Palya[_nextPlaceIndex].Position,
                                      Quaternion.identity);
                segment.gameObject.layer = 11;
                segment.parent = _palyaParent;
                var mesh = segment.GetComponent<MeshFilter>().mesh;
                // The mapping is built twice: first to read the height that FixHighMesh uses, then
                // again, after ColorizeSkirt has moved the skirt, limited to vertices referenced
                // by submesh 0.
                if (i == 0)
                {
                    Utils.ModifyMesh(mesh, new Vector3(0, 90, 0), Vector3.one, 0);
                    _segmentMap = new VertexMapping(mesh, palya, PalyaScale, 0, null);
                    FixHighMesh(mesh, _segmentMap[0][3].Position.y, 0f, 50f);
                    ColorizeSkirt(mesh, -1f, 999f);
                    var indices = mesh.GetIndices(0);
                    var included = new bool[mesh.vertexCount];
                    foreach (var index in indices)
                    {
                        included[index] = true;
                    }
                    _segmentMap = new VertexMapping(mesh, palya, PalyaScale, 0, included);
                }
                // Place indices from the third segment onward are queued, and the start of the
                // fifth segment becomes the first trigger.
                if (1 < i)
                {
                    if (i == 4)
                        _nextTriggerIndex = _nextPlaceIndex;
                    _placeIndices.Enqueue(_nextPlaceIndex);
                }
                _segmentMap.Transform(mesh, ref _nextPlaceIndex);
                _segmentQueue.Enqueue(segment);
            }
        }
        if (LowPolyTrack)
        {
            BestList<DumbSegmentWrapper> wrappers;
            Vector3 min, max;
            using (var ltb = new LowPolyBuilder(PalyaScale, LowPoly)
            {
                SegmentsAhead = SegmentsAhead,
                SegmentLength = SegmentLength,
                Palya = palya,
            })
            {
                ltb.Initialize();
                ltb.Build(MinSegmentDistance, _lowPalyaParent);
                // Results are copied out before the using block disposes the builder.
                _segmentIndices = ltb.SegmentIndices;
                _segments = ltb.Segments;
                _hiddenQueue = ltb.HiddenQueue;
                _lowSegmentQueue = ltb.LowSegmentQueue; 
                wrappers = ltb.Wrappers;
                min = ltb.BoundsMin;
                max = ltb.BoundsMax;
                // done with LowPolyBuilder, release resources
            }
            using (var high = new LodLevelBuilder2(LowPoly))
            using (var low = new LodLevelBuilder(LowPoly))
            {
                // Sorting with two arrays orders LodDistances ascending and reorders LodDivisors
                // in step; reversing both gives descending distances, so {100, 400}/{2, 8} becomes
                // {400, 100}/{8, 2}.
                Utils.Assert(LodDistances.Length == LodDivisors.Length, "LodDistances.Length != LodDivisors.Length");
                Array.Sort(LodDistances, LodDivisors);
                Array.Reverse(LodDistances);
                Array.Reverse(LodDivisors);
                var octree = new Octleaf<SegmentWrapper>(Bounds2.FromMinMax(min, max), 4, 75f,
                                         new BestList<Octleaf<SegmentWrapper>>());
                var lodParent = new GameObject("Track lods");
                // The break ends the loop after its first pass, so the largest distance's divisor
                // sets the top group size and GenerateTrack derives deeper levels by halving.
                for (var div = 0; div < LodDistances.Length; div++)
                {
                    var distance = LodDistances[div];
                    var divisor = LodDivisors[div];
                    // create LOD groups from low poly to high poly
                    for (var j = 0; j < _segments.size; j += divisor)
                    {
                        var lod = new GameObject("LODGroup: " + j + "-" + (j + divisor));
                        lod.transform.parent = lodParent.transform;
                        GenerateTrack(low, high, divisor, j, div, palya, lodParent.transform, 0, null, true, lod.transform);
                    }
                    break;
                }
                BatchThenFree(lodParent);
            }
        }
        AdvancedLodGroup.Current.UpdateLodGroups();

        // Registers the first six low-poly start indices. These reads need LowPolyTrack to have
        // filled _segmentIndices with at least six entries.
        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[0], false);
        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[1], false);
        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[2], false);
        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[3], false);

        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[4], false);
        AdvancedLodGroup.Current.NewHighPolyTrack(_segmentIndices[5], false);
        if (EnableTunnel)
        {
            #region Menet transform

            var te = Utils.Instantiate<Transform>(TunnelEntrance);
            var tex = Utils.Instantiate<Transform>(te);
            var tun = Utils.Instantiate<Transform>(Tunnel);
            Utils.ModifyMesh(Utils.GetInstanceMesh(tun), new Vector3(-90, 0, 0), Vector3.one, 0);
            Utils.ModifyMesh(Utils.GetInstanceMesh(te), new Vector3(0, 180, 0), Vector3.one, 0);
            #endregion
            var entrances = new VertexMapping2(te, PalyaScale, 1);
            var tunnels = new VertexMapping2(tun, PalyaScale, 3);
            var exits = new VertexMapping2(tex, PalyaScale, 1);
            for (var i = 0; i < palya.Tunnels.Length; i++)
            {
                // Tunnel times become track indices. Place reports the index after the piece it
                // placed, so tunnel pieces are added until currentIndex comes within exits.Count
                // of t, and then the exit is placed.
                var s = (int) palya.Time2Index(palya.Tunnels[i].Start);
                var t = (int)palya.Time2Index(palya.Tunnels[i].End);
                int currentIndex;
                entrances.Place(s, s + "_entrance", out currentIndex).parent = tunnelGenParent;
                while (currentIndex < t - exits.Count)
                {
                    tunnels.Place(currentIndex, currentIndex + "_tunnel", out currentIndex).parent = tunnelGenParent;
                }
                exits.Place(currentIndex, currentIndex + "_exit", out currentIndex).parent = tunnelGenParent;
            }

            // The templates only served as sources for placement and are destroyed afterwards.
            Destroy(te.gameObject);
            Destroy(tex.gameObject);
            Destroy(tun.gameObject);
        }

        if (EnableGates)
        {
            ringGenerator.MakeRings(MusicData.Current.Palya);
        }
        BatchThenFree(_staticRoot);
    }

    /// <summary>
    /// Mesh references are collected before Combine, so the list holds the meshes the filters used
    /// before batching; those are destroyed afterwards, skipping null entries.
    /// </summary>
    private static void BatchThenFree(GameObject root)
    {
        var meshes = root
            .GetComponentsInChildren<MeshFilter>()
            .Select(mf => mf.sharedMesh)
            .ToArray();
        StaticBatchingUtility.Combine(root);
        foreach (var mesh in meshes.Where(m => null != m))
            Destroy(mesh);
    }

    public static void FixMesh(Transform trans, bool correctRotation = true)
    {
        FixMesh(trans.GetComponent<MeshFilter>().sharedMesh, correctRotation);
    }

    /// <summary>
    /// Optionally turns the mesh 90° about X, then shifts it along z so its lowest z becomes 0; z
    /// from -3 to 5 becomes 0 to 8.
    /// </summary>
    public static void FixMesh(Mesh mesh, bool correctRotation = true)
    {
        if (correctRotation)
            Utils.ModifyMesh(mesh, new Vector3(90, 0, 0), Vector3.one, 0);
        var vertices = mesh.vertices;
        var min = vertices.Min(v => v.z);
        for (var i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(vertices[i].x, vertices[i].y, vertices[i].z - min);
        }
        mesh.vertices = vertices;
        mesh.Optimize();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Moves each half sideways so the innermost vertices above y -50 sit at ±desiredWidth/2; with
    /// width 50, a left inner edge at -10 moves to -25. Vertices at x 0 count as the right half.
    /// Heights shift so that startingHeight lands on desiredHeight, and z starts at 0.
    /// </summary>
    public static void FixHighMesh(Mesh mesh, float startingHeight, float desiredHeight, float desiredWidth)
    {
        var vertices = mesh.vertices;
        var min = vertices.Min(v => v.z);
        var negXmax = vertices.Where(v => v.x < 0 && v.y > -50f).Max(v => v.x);
        var posXmin = vertices.Where(v => v.x > 0 && v.y > -50f).Min(v => v.x);
        for (var i = 0; i < vertices.Length; i++)
        {
            var x = vertices[i].x;
            if (x < 0)
                x = x - negXmax - desiredWidth / 2;
            else
                x = x - posXmin + desiredWidth / 2;
            vertices[i] = new Vector3(x, vertices[i].y - startingHeight + desiredHeight, vertices[i].z - min);
        }
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    /// <summary>
    /// Each indexed vertex with y inside [centerMin, centerMax] gets uv (1,0) and any other gets
    /// (0,0). Vertices below centerMin are also pulled to x 0, y -240. Vertices not referenced by
    /// submesh 0 keep their uv and position. palyagen3 passes -1 and 999, so everything below -1
    /// becomes the lowered skirt.
    /// </summary>
    public static void ColorizeSkirt(Mesh mesh, float centerMin, float centerMax)
    {
        var vertices = mesh.vertices;
        var uvs = mesh.uv;
        var indices = mesh.GetIndices(0);
        
        foreach (var index in indices)
        {
            var y = vertices[index].y;
            if (centerMin <= y && y <= centerMax)
                uvs[index] = new Vector2(1, 0);
            else
                uvs[index] = new Vector2(0, 0);
            if (y < centerMin)
            {
                vertices[index].y = -240f;
                vertices[index].x = 0;
            }
        }

        mesh.uv = uvs;
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    /// <summary>
    /// Midpoint of two points, used as the position of each LOD node.
    /// </summary>
    public static Vector3 VectorAvg(Vector3 first, Vector3 second)
    {
        return new Vector3((first.x + second.x) / 2 , (first.y + second.y) / 2 , (first.z + second.z) / 2 );
    }
} 
