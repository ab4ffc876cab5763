/*
 * Plays the runway intro or outro of a track. The runway mesh is stretched between the start and
 * end points computed by RunwayData.Calculate. The ship and camera move between fixed fractions of
 * that line, following the cumulative-distance lookup indexed by elapsed hundredths of a second.
 * The call order is Initialize, then Prepare and Play, then ManualUpdate each frame until
 * Finished.
 */
using System;
using System.Linq;
using UnityEngine;

class RunwayAnimation : MonoBehaviour
{
    public float ShipStartPercentage;
    public float ShipEndPercentage;
    public float CameraStartPercentage;
    public float CameraEndPercentage;
    public bool DisableWhenFinished = true;
    [HideInInspector]
    public bool Finished = false;
    public float StartAlpha;
    public float EndAlpha;
    private float _startingTime;
    private float _timeSlice;
    private Vector3 _shipStartPosition;
    private Vector3 _shipEndPosition;
    private Vector3 _cameraStartPosition;
    private Vector3 _cameraEndPosition;
    public TweenAlpha Overlay;
    public UIPanel BlackOverlay;
    public AnimationCurve OverlayCurve;
    public RunwayData Data;

    public void Initialize()
    {
        UpdateUV();
        SetPosition();
    }

    void UpdateUV()
    {
        Transform child = transform.GetChild(0);
        var meshfilter = child.GetComponent<MeshFilter>();
        Mesh mesh = meshfilter.mesh;
        mesh.name = gameObject.name;

        TerrainManager.FixMesh(child, true);
        var mapping = new VertexMapping(mesh, null, 1, 0, null);

        TerrainManager.FixHighMesh(mesh, mapping[0][0].Position.y, 0, 50);

        var vertices = mesh.vertices;
        var uvs = mesh.uv;
        PalyaData palya = MusicData.Current.Palya;

        for (int i = 0; i < uvs.Length; i++)
        {
            // The u coordinate is split by side: 0 for vertices left of centre and 1 for the rest.
            uvs[i].x = vertices[i].x < 0 ? 0 : 1;
            // The mesh is flattened to a unit depth (z = 0 or 1), and SetPosition stretches it to
            // the runway length through localScale.z.
            if (vertices[i].z > 0.1f)
            {
                vertices[i].z = 1;
                uvs[i].y = palya[i].Distance;
            }
            else
            {
                vertices[i].z = 0;
                // Near-end vertices get v coordinates Data.Length lower than far-end ones, so the
                // texture spans the runway's length.
                uvs[i].y = palya[i].Distance - Data.Length;
            }
        }

        mesh.uv = uvs;
        mesh.vertices = vertices;

        mesh.RecalculateBounds();
    }

    public void Prepare()
    {
        Ship.Current.transform.localRotation = Data.Rotation;
        Ship.Current.transform.localPosition = _shipStartPosition;
        CameraStand.Current.UpdatePosition(Data.Rotation, _cameraStartPosition);
    }

    public void Play()
    {
        _startingTime = Time.time;
        if (Overlay != null)
        {
            Overlay.duration = 2f;
            Overlay.Play(false);
        }

		if(EveryplayController.Instance.enabled)
			EveryplayController.Instance.StartRecording();
    }

    public void ManualUpdate()
    {
        if (null == PauseButton.Current)
            return;

        if (PauseButton.Current.IsPaused)
        {
            // While paused, the start time moves forward with each frame, which freezes elapsed
            // time and resumes without a jump.
            _startingTime += Time.deltaTime;

            return;
        }

        // Both lerps use the same phase, so the ship and camera keep their spacing along the
        // runway.
        Vector3 shipPosition = Vector3.Lerp(_shipStartPosition, _shipEndPosition, GetPhase());
        Vector3 cameraPos = Vector3.Lerp(_cameraStartPosition, _cameraEndPosition, GetPhase());
        Ship.Current.transform.localPosition = shipPosition;
        CameraStand.Current.UpdatePosition(Data.Rotation, cameraPos);

        if (null != BlackOverlay)
        {
            // The factor is elapsed hundredths over RunwayTime*100-1, roughly the fraction of the
            // run completed, and it is mapped through OverlayCurve.
            BlackOverlay.alpha = OverlayCurve.Evaluate(MathUtils.Lerp(StartAlpha, EndAlpha, (Time.time - _startingTime) * 100 / ((Data.RunwayTime * 100) - 1)));
        }

        // Finished is set 0.025 s before RunwayTime elapses.
        if (_startingTime + Data.RunwayTime - 0.025f < Time.time)
        {
            if (Overlay != null)
                Overlay.duration = 0.5f;

            Finished = true;
        }
    }

    public void SetPosition()
    {
        Transform me = transform;
        me.localPosition = Data.StartPosition;
        // The scale's z is the runway length, because UpdateUV flattened the mesh to a depth of 1.
        me.localScale = new Vector3(1, 1, Vector3.Distance(Data.StartPosition, Data.EndPosition));
        me.localRotation = Data.Rotation;

        // The percentages are fractions of the way from StartPosition to EndPosition; for example,
        // 0.5 places the point at the runway's midpoint.
        _shipStartPosition = Vector3.Lerp(Data.StartPosition, Data.EndPosition, ShipStartPercentage);
        _shipEndPosition = Vector3.Lerp(Data.StartPosition, Data.EndPosition, ShipEndPercentage);
        _cameraStartPosition = Vector3.Lerp(Data.StartPosition, Data.EndPosition, CameraStartPercentage);
        _cameraEndPosition = Vector3.Lerp(Data.StartPosition, Data.EndPosition, CameraEndPercentage);
    }

    float GetPhase()
    {
        // SpeedLookup holds cumulative distance and its last entry equals Length, so the phase
        // rises toward 1.
        return Data.SpeedLookup[ElapsedTime()] / Data.Length;
    }

    public int ElapsedTime()
    {
        // Elapsed time is counted in hundredths of a second and clamped to the lookup's range.
        // With RunwayTime = 3 the index runs from 0 to 299, and 1.234 s gives 123.
        return (int)Mathf.Clamp(Math.Min((Time.time - _startingTime) * 100, Data.RunwayTime * 100 - 1), 0, (int)(Data.RunwayTime * 100 - 1));
    }
}
