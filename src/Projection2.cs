/*
 * Builds a downsampled 3D outline of the current track and draws it as a VectorLine. Points are
 * sampled from MusicData.Current.Palya or rebuilt from uploaded bytes, then centered and scaled so
 * the largest half-extent equals Size. PrepareDataToUpload turns the segments into per-axis values
 * in 0–255, and MakeProjectionFromData rebuilds and redraws a line from such data. Update redraws
 * every frame once ProjectionData has the expected length, optionally spinning the object.
 */
using UnityEngine;

public class Projection2 : MonoBehaviour
{
    /// <summary>
    /// ProjectionData holds one more point than this, and index 0 is the origin.
    /// </summary>
    public int ProjectionResolution;
    public Material LineMaterial;

    public static Projection2 Current;


    public Vector3[] ProjectionData;
    public Color StartColor;
    public Color EndColor;
    public float Size;
    public float LineSize;



    private static Color[] projectionColors;
    public GameObject CurrentProjection;
    private VectorLine vLine;
    public bool Rotate;
    public float RotationSpeed;

    public Shader NormalShader;
    public Shader ToFrontShader;

    private Vector3 _farest;
    private Vector3 _farestNegative;

    /// <summary>
    /// Largest single-axis step between consecutive points, used to quantize uploads. Reset leaves
    /// it unchanged.
    /// </summary>
    private float farestDelta = 0;

    public void ToFront()
    {
        LineMaterial.shader = ToFrontShader;
    }

    private void Awake()
    {
        Current = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The shader is set after DrawProjection, which always switches to NormalShader, so the
    /// toFront choice wins.
    /// </summary>
    public void DrawProjection(Vector3 position, bool toFront)
    {
        this.gameObject.SetActive(true);
        this.transform.position = position;
        DrawProjection();
        if (toFront)
        {
            LineMaterial.shader = ToFrontShader;
        }
        else
        {
            LineMaterial.shader = NormalShader;
        }
    }

    /// <summary>
    /// Replaces any previous line object with a new VectorLine built from ProjectionData.
    /// </summary>
    public void DrawProjection()
    {
        if (CurrentProjection != null)
        {
            Destroy(CurrentProjection);
        }

        LineMaterial.shader = NormalShader;

        vLine = new VectorLine("Projection", ProjectionData, LineMaterial, LineSize);
        CurrentProjection = vLine.vectorObject;
    }

    private void Reset()
    {
        _farest = Vector3.zero;
        _farestNegative = Vector3.zero;

        ProjectionData = new Vector3[ProjectionResolution + 1];
        ProjectionData[0] = Vector3.zero;
    }

    public void GetProjectionFromTrackData()
    {

        Reset();
        // With 1000 track points and resolution 100, each is 10 and points 9, 18, …, 900 are
        // sampled. With 150 points, each is 1 and the fallback i*149/100 ends at index 149.
        int each = Mathf.FloorToInt((float)MusicData.Current.Palya.Count / ProjectionResolution);


        for (int i = 1; i < ProjectionData.Length; i++)
        {
            int sampleIndex = each > 1 ? i * (each - 1) : i * (MusicData.Current.Palya.Count - 1) / ProjectionResolution;
            var newPoint = MusicData.Current.Palya[sampleIndex].Position;

            // Bounds start at zero, so the box always contains the origin point at index 0.
            UpdateBounds(newPoint);

            //ezzel a módszerrel az egy darabon belüli minimum és maximum delta pont meghatározható
            var deltaToPrevious = newPoint - ProjectionData[i-1];
            var deltaToPreviousPositive = new Vector3(Mathf.Abs(deltaToPrevious.x), Mathf.Abs(deltaToPrevious.y), Mathf.Abs(deltaToPrevious.z));
            float greatestComponent = GreatestComponent(deltaToPreviousPositive);
            if (greatestComponent > farestDelta)
            {
                farestDelta = greatestComponent;
            }

            ProjectionData[i] = newPoint;
        }


        ScaleProjection();
    }

    /// <summary>
    /// Centers the points on the middle of the bounding box and divides by the ratio that brings
    /// the largest positive half-extent to Size. For example, x from -10 to 30 gives a center of 10
    /// and half-extent 20; with Size 5 the ratio is 4, so x maps to -5…5.
    /// </summary>
    private void ScaleProjection()
    {
        var middlePoint = new Vector3((_farest.x+_farestNegative.x)/2, (_farest.y+_farestNegative.y)/2, (_farest.z+_farestNegative.z)/2);
        _farest = Translate(_farest, middlePoint);
        _farestNegative = Translate(_farestNegative, middlePoint);

        float currentRatio = GreatestComponent(_farest) / Size;
        // Scaled by the same ratio so it stays in the units of the scaled points.
        farestDelta /= currentRatio;

        for (int i = 0; i < ProjectionData.Length; i++)
        {
            var moved = ProjectionData[i];
            ProjectionData[i] = new Vector3((moved.x - middlePoint.x)/currentRatio, (moved.y - middlePoint.y)/currentRatio, (moved.z - middlePoint.z)/currentRatio);
        }
    }

    private void UpdateBounds(Vector3 newPoint)
    {
        if (newPoint.x < _farestNegative.x)
        {
            _farestNegative.x = newPoint.x;
        }
        if (newPoint.x > _farest.x)
        {
            _farest.x = newPoint.x;
        }
        if (newPoint.y < _farestNegative.y)
        {
            _farestNegative.y = newPoint.y;
        }
        if (newPoint.y > _farest.y)
        {
            _farest.y = newPoint.y;
        }
        if (newPoint.z < _farestNegative.z)
        {
            _farestNegative.z = newPoint.z;
        }
        if (newPoint.z > _farest.z)
        {
            _farest.z = newPoint.z;
        }
    }

    /// <summary>
    /// Maps each segment's delta components from -farestDelta…farestDelta to 0…255 with clamping,
    /// so 0 becomes 127.5 and farestDelta becomes 255. The buffer holds three bytes per segment.
    /// </summary>
    public byte[] PrepareDataToUpload()
    {
        tempArray = new Vector3[ProjectionResolution];
        for (int i = 1; i < ProjectionData.Length; i++)
        {
            var delta = ProjectionData[i] - ProjectionData[i - 1];
            tempArray[i-1] = new Vector3(Mathf.InverseLerp(-farestDelta, farestDelta, delta.x) * 255, Mathf.InverseLerp(-farestDelta, farestDelta, delta.y) * 255, Mathf.InverseLerp(-farestDelta, farestDelta, delta.z) * 255);
        }
        byte[] data = new byte[ProjectionResolution * 3];
        int index = 0;
        PalyaData.PalyaDataSerializer.VectorsToBytes(tempArray, data, ref index);
        return data;
    }

    /// <summary>
    /// Adds decoded steps shifted by -127.5, undoing the center of the upload mapping. The original
    /// step size is lost, but ScaleProjection renormalizes the result to Size. pData needs at least
    /// 3*ProjectionResolution bytes.
    /// </summary>
    public void MakeProjectionFromData(byte[] pData)
    {
        Reset();
        int index = 0;
        vectors = PalyaData.PalyaDataSerializer.BytesToVectors(pData, (pData.Length / 3), ref index);
        Vector3 offset = new Vector3(-127.5f, -127.5f, -127.5f);
        for (int i = 1; i < ProjectionData.Length; i++)
        {
            var next = ProjectionData[i - 1] + vectors[i - 1] + offset;
            ProjectionData[i] = next;
            UpdateBounds(next);
            
        }
        ScaleProjection();
        DrawProjection();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Keeps the separate line object's visibility in step with this component.
    /// </summary>
    void OnDisable()
    {
        if (CurrentProjection != null)
        {
            CurrentProjection.SetActive(false);
        }
    }

    void OnEnable()
    {
        if (CurrentProjection != null)
        {
            CurrentProjection.SetActive(true);
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Largest component rather than largest absolute value; the callers here pass non-negative
    /// vectors.
    /// </summary>
    public float GreatestComponent(Vector3 targetVector)
    {
        float maxTmp = (targetVector.x > targetVector.y) ? targetVector.x : targetVector.y;
        return ((maxTmp > targetVector.z) ? maxTmp : targetVector.z);
    }

    public Vector3 Translate(Vector3 targetVector, Vector3 translateVector)
    {
        return new Vector3(targetVector.x - translateVector.x, targetVector.y - translateVector.y, targetVector.z - translateVector.z);
    }

    public Vector3[] tempArray;
    public Vector3[] vectors;

    void Update()
    {
        // Draws only while ProjectionData length matches the current resolution, as set by Reset.
        if (ProjectionData.Length == ProjectionResolution + 1)
        {
            if (Rotate)
            {
                transform.Rotate(new Vector3(0, RotationSpeed*Time.deltaTime, 0));
            }
            vLine.Draw3D(transform);
        }
    }
}
