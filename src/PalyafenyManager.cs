/*
 * Builds and runs the light rows. On Awake it assembles a row template from two copies of Element
 * and makes one mesh copy per colour. On Start it creates two Palyafeny trails from the prefab,
 * disables the second, and destroys the template after both pools were filled from it; only the
 * first trail is updated each frame. SetFenyColors paints the mesh copies along a gradient, and
 * rows switch between these shared meshes to change colour.
 */
using UnityEngine;

class PalyafenyManager : MonoBehaviour
{
    public static PalyafenyManager Current;
    public float DistanceFromCenter;
    public float DistanceFromGround;
    public float DistanceFromShip;
    public float DistanceBetweenRows;
    public float StretchMultiplier;
    public int NumberOfRows;
    public int ColorCount;
    public float SpeedMultiplier;
    public float StartingColorPhase;

    public float MinimumSpeed;
    public float SpeedReductionInterval;
    public float ColorChangeInterval;
    public float ForwardAccelerationInterval;
    public float ForwardEndSpeed;
    public float ForwardTravelDistance;
    public float AppearDistance;
    public float NextAnimationDelay;

    public float CatchupDistance;
    public float CatchupInterval;

    public bool ReevaluateCurves;

    public Transform VezerfenyExtra;

    public Mesh[] Meshes { get; set; }
    public PalyafenyChild RowTemplate { get; set; }

    public float GrowthInterval;
    public float MinimumSize;

    Color32[] _tempColors;

    public Palyafeny PalyafenyPrefab;
    Palyafeny _palyafeny;
    Palyafeny _animatingPalyafeny;
    float _lastAnimationTime;

    void Awake()
    {
        Current = this;
        var mesh = MakeRowPrefab();
        GenerateFenyMeshes(mesh);
    }

    void Start()
    {
        _palyafeny = MakePalyafeny();
        _palyafeny.gameObject.name = "Palyafeny 1";
        _animatingPalyafeny = MakePalyafeny();
        _animatingPalyafeny.gameObject.name = "Palyafeny 2";

        _animatingPalyafeny.Disable();
        
        // Both trails must be initialized before this, since their pools clone RowTemplate.
        Destroy(RowTemplate.gameObject);

        GameColorManager.Current.AddColor("palyafenyColor", new PalyafenyColor(
            new[] {
                (Color32)Color.cyan,
                new Color32(0, 255, 127, 255),
                new Color32(255, 220, 000, 255)
            }, new[] {
                new Color32(0, 00, 021, 255),
                new Color32(0, 00, 025, 255),
                new Color32(021, 00, 010, 255),
            }));
    }

    bool _isAnimating;

    void Update()
    {
        _palyafeny.ManualUpdate();
    }

    void OnDestroy()
    {
        Current = null;
    }

    Palyafeny MakePalyafeny()
    {
        var ret = Instantiate(PalyafenyPrefab);
        ret.transform.parent = transform;
        ret.Initialize(this);
        return ret;
    }

    void GenerateFenyMeshes(Mesh mesh)
    {
        // One buffer sized to the source mesh's vertex count is reused by SetFenyColors for every
        // colour mesh.
        _tempColors = new Color32[mesh.vertexCount];
        Meshes = new Mesh[ColorCount];
        for (int i = 0; i < ColorCount; i++)
        {
            Meshes[i] = (Mesh)Instantiate(mesh);
        }
    }

    public Transform Element;
    public GameObject RowPrefab;

    Mesh MakeRowPrefab()
    {
        // Both side elements share Element's mesh and sit mirrored at ±DistanceFromCenter, raised
        // by DistanceFromGround; that shared mesh is returned as the source for the colour copies.
        var row = (GameObject)Instantiate(RowPrefab);
        var mesh = Element.GetComponent<MeshFilter>().sharedMesh;
        var parentTransform = row.transform;

        var left = Utils.Instantiate(Element);
        left.GetComponent<MeshFilter>().sharedMesh = mesh;

        var right = Utils.Instantiate(Element);
        right.GetComponent<MeshFilter>().sharedMesh = mesh;

        left.parent = parentTransform;
        left.localPosition = new Vector3(-DistanceFromCenter, DistanceFromGround, 0);

        right.parent = parentTransform;
        right.localPosition = new Vector3(DistanceFromCenter, DistanceFromGround, 0);

        row.name = "PalyafenyPrefab";

        RowTemplate = row.GetComponent<PalyafenyChild>();
        return mesh;
    }

    public void SetFenyColors(Color32 start, Color32 end)
    {
        if (!enabled)
        {
            return;
        }

        // Mesh i gets the colour at i/(ColorCount−1) between start and end: with 3 meshes that is
        // 0, 0.5 and 1, so the first is start and the last is end.
        var count = ColorCount - 1f;
        for (int i = 0; i < ColorCount; i++)
        {
            var color = Color32.Lerp(start, end, i / count);
            for (int j = 0; j < _tempColors.Length; j++)
            {
                _tempColors[j] = color;
            }

            // Assigning colors32 copies the buffer into the mesh, so the same array can be
            // refilled for the next mesh.
            Meshes[i].colors32 = _tempColors;
        }
    }

    /// <summary>
    /// Given the root node of and object, create a clone that consists of a single mesh with the combined geometry of
    /// all the sub-objects.
    /// </summary>
    /// <param name="root">The object to clone.</param>
    /// <returns>A single mesh which contains all the geometry of the object and all its descendants.</returns>
    static Mesh CombineMeshes(GameObject root)
    {
        MeshFilter[] meshFilters = root.GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        for (int i = 0; i < combine.Length; i++)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            // Each part is baked with its world matrix, so the result is in world space, not
            // relative to root.
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
        }

        Mesh mesh = new Mesh();
        mesh.CombineMeshes(combine);

        return mesh;
    }
}
