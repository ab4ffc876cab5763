/*
 * Draws a spectrum visualiser as one dynamic mesh of columns along both sides of the track ahead
 * of the ship. `Start` sets up the audio spectrum and builds a fixed triangle list over four
 * vertices per sample. Each `Update` rebuilds every vertex position from the current spectrum and
 * the track frame at that column's distance. Column heights rise at once but fall at a limited
 * rate.
 */
#region using

using System;
using UnityEngine;

#endregion

internal class SpectrumAnalyzer : MonoBehaviour
{
    public static SpectrumAnalyzer Current;
    public float XOffset = 21f;
    public float DistanceFromShip;
    public float MaxHeight = 10f;
    public float ColumnWidth;
    public float FalloffSpeed = 100;
    public float Multiplier = 900;
    public int SampleCount;
    public float YOffset;
    public float CurrentAverage;

    //Other
    private float[] _samples;
    private float[] _lastValues;
    private Vector3[] _vertices;
    private Vector2[] _uv;
    private Mesh _mesh;
    /// <summary>
    /// Set by a field initializer at construction, so `MusicData.Current` must already be set by
    /// then.
    /// </summary>
    private PalyaData pdata = MusicData.Current.Palya;

    private float _lastTrackDistance;
    private AudioSource _audio;

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    private void Start()
    {
        MusicData.Current.Player.InitSpectrum(SampleCount);
        _lastValues = new float[SampleCount];
        _mesh = new Mesh();
        _vertices = new Vector3[SampleCount*4];
        _uv = new Vector2[_vertices.Length];
        _lastTrackDistance = MusicData.Current.Palya.Distances[MusicData.Current.Palya.Count - 1];
        // Two quads, one per side, join each pair of neighbouring samples: 12 indices per gap. The
        // second side's corners are listed in reverse order, which mirrors the winding.
        var triangles = new int[(SampleCount - 1) * 6 * 2];

        int triIndex = 0;
        for (int i = 0; i < SampleCount - 1; i++)
        {
            triangles[triIndex++] = GetPeak(i + 1, 0);
            triangles[triIndex++] = GetPeak(i, 0);
            triangles[triIndex++] = GetFoot(i, 0);
            triangles[triIndex++] = GetFoot(i + 1, 0);
            triangles[triIndex++] = GetPeak(i + 1, 0);
            triangles[triIndex++] = GetFoot(i, 0);
            triangles[triIndex++] = GetFoot(i, 1);
            triangles[triIndex++] = GetPeak(i, 1);
            triangles[triIndex++] = GetPeak(i + 1, 1);
            triangles[triIndex++] = GetFoot(i, 1);
            triangles[triIndex++] = GetPeak(i + 1, 1);
            triangles[triIndex++] = GetFoot(i + 1, 1);
        }

        //foot.x is always 0
        for (int i = 0; i < SampleCount; i++)
        {
            _uv[GetFoot(i, 0)] = _uv[GetFoot(i, 1)] = Vector2.zero;
        }

        _mesh.MarkDynamic();
        _mesh.vertices = _vertices;
        _mesh.uv = _uv;
        _mesh.triangles = triangles;
        _mesh.Optimize();

        GetComponent<MeshFilter>().mesh = _mesh;
        _audio = AudioSourcePlus.Current.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Four vertices per sample: peak and foot on side 0, then peak and foot on side 1. Sample 2
    /// uses 8, 9, 10 and 11.
    /// </summary>
    private int GetPeak (int number, int side)
    {
        return number*4 + 2*side;
    }

    private int GetFoot (int number, int side)
    {
        return number*4 + 1 + 2*side;
    }

    private void Update()
    {
        _samples = AudioSourcePlus.Current.Spectrum;

        if (!Control.Current.ShouldUpdate || _samples == null)
        {
            return;
        }

        var shipDistance = Ship.Current.Distance;
        float lastIndex = Ship.Current.Index;

        int a;
        var currAv = 0f;
        // Columns are spaced by `ColumnWidth` from `DistanceFromShip` ahead of the ship. The loop
        // stops at the track's end, leaving later vertices where they were. Each index search
        // starts from the previous result.
        for (int i = a = 0; i < SampleCount; i++)
        {
            var distance = shipDistance + DistanceFromShip + ColumnWidth*i;
            if (_lastTrackDistance < distance)
                break;

            lastIndex = pdata.Distance2IndexFast(distance, lastIndex);
            var before = pdata[(int) lastIndex];
            var position = pdata.Index2PositionNoCheck(Math.Min(lastIndex, pdata.Count - 2));

            var sampleVolume = (_samples[i])*Multiplier;
            var newHeight = Math.Min((sampleVolume), MaxHeight);
            currAv += sampleVolume;

            var oldHeight = _lastValues[i];
            // A rise takes effect at once, and a fall is capped at FalloffSpeed × deltaTime.
            // Example: old 8, new 2, rate 100, dt 0.02 gives 8 − 2 = 6.
            var height = _lastValues[i] = oldHeight - Math.Min(oldHeight - newHeight, FalloffSpeed*Time.deltaTime);

            var t = height/MaxHeight;

            // Peaks sit `height` units inward from feet at ±XOffset. XOffset 21 and height 6 put
            // the peak at ±15.
            height = XOffset - height;

            _uv[a].x = t;
            Offset(ref _vertices[a++], -height, before, ref position);
            Offset(ref _vertices[a++], -XOffset, before, ref position);

            _uv[a].x = t;
            Offset(ref _vertices[a++], height, before, ref position);
            Offset(ref _vertices[a++], XOffset, before, ref position);
        }

        // Sums the uncapped scaled values but divides by the full spectrum length, including
        // columns skipped past the track end.
        CurrentAverage = currAv/_samples.Length;

        _mesh.vertices = _vertices;
        _mesh.uv = _uv;
        _mesh.RecalculateBounds();
    }

    /// <summary>
    /// Moves the point sideways along the track point's right vector, then lifts it by `YOffset`
    /// along its up vector.
    /// </summary>
    private void Offset(ref Vector3 result, float right, TrackPosition before, ref Vector3 position)
    {
        result.x = position.x + right*before.RightX + YOffset*before.UpX;
        result.y = position.y + right*before.RightY + YOffset*before.UpY;
        result.z = position.z + right*before.RightZ + YOffset*before.UpZ;
    }
}
