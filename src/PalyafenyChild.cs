/*
 * One light row. It follows a distance on the track and grows, slows and steps through the colour
 * meshes as its owner's curves advance. It returns itself to the pool when its colour phase runs
 * out or its visibility signaller reports a repeat. The owner supplies distance through
 * SetDistance and calls ManualUpdate each frame, and pool reuse resets the timing state.
 */
using System.Collections.Generic;
using LinqHack;
using UnityEngine;

class PalyafenyChild : RecyclingMonoPoolObject<PalyafenyChild>, IVisibilityTarget
{
    [HideInInspector]
    public float Distance;

    public float SecondSpeedMultiplier;
    public float ColorPhase;

    float _spawnTime;
    MeshFilter[] _meshfilter;

    int _colorCount;
    int _currentColor;
    Mesh[] _meshes;

    Transform _transform;
    Transform[] _childTransforms;

    PalyafenyManager _manager;
    Palyafeny _owner;

    void Awake()
    {
        _transform = transform;
        // The own transform is excluded, so only child elements are scaled and recoloured; the
        // first child transform gets the VisibilitySignaller.
        _meshfilter = LinqUtils.ToArray(LinqUtils.Where(GetComponentsInChildren<MeshFilter>(), m => !ReferenceEquals(m.transform, _transform)));
        _childTransforms = LinqUtils.ToArray(LinqUtils.Where(GetComponentsInChildren<Transform>(), t => !ReferenceEquals(t, _transform)));
        if (_childTransforms.Length > 0)
        {
            _childTransforms[0].gameObject.AddComponent<VisibilitySignaller>().Target = this;
        }
    }

    /// <summary>
    /// Beyond the track's last distance the row is not moved and keeps its old Distance, and the
    /// last index is returned so later rows search from the track end.
    /// </summary>
    public float SetDistance(float distance, float startIndex)
    {
        var palya = MusicData.Current.Palya;
        var index = 0f;
        if (distance <= palya.LastDistance)
        {
            index = palya.Distance2Index(distance, startIndex);
            _transform.position = palya.Index2PositionFast(index);
            _transform.rotation = palya.Index2RotationSnap(index);
            Distance = distance;

            return index;
        }

        return palya.Count - 1;
    }

    public void Initialize(PalyafenyManager man, Palyafeny owner)
    {
        _manager = man;
        _owner = owner;
        _meshes = man.Meshes;
        _colorCount = _manager.ColorCount;
    }

    private HashSet<VisibilitySignaller> _signallers = new HashSet<VisibilitySignaller>();

    public bool IsVezer;

    /// <summary>
    /// Resetting _spawnTime restarts every curve for a reused row; the IsVezer row keeps the mesh
    /// its owner assigned.
    /// </summary>
    protected override void OnDevirtualized()
    {
        _signallers.Clear();
        _currentColor = 0;
        _spawnTime = Time.time;
        ColorPhase = 0f;
        SecondSpeedMultiplier = 1f;

        if (!IsVezer)
        {
            SetMesh(0);
        }
    }

    protected override void OnRecycled()
    {
        OnDevirtualized();
    }

    void EvaluateCurves()
    {
        var size = _owner.EvaluateSize(_spawnTime);

        // Scale is written only while below 0.99, not on every frame after growth ends.
        if (size < 0.99f)
        {
            foreach (var child in _childTransforms)
            {
                child.localScale = new Vector3(size, size, size);
            }
        }

        SecondSpeedMultiplier = _owner.EvaluateSpeed(_spawnTime);
        ColorPhase = _owner.EvaluateColor(_spawnTime);
    }

    public void ManualUpdate()
    {
        EvaluateCurves();

        // ColorCount 4 and phase 0.55 give 2.2, so a row on colour 0 jumps straight to mesh 2;
        // phase 1 gives 4, which is not below ColorCount, so the row is virtualized.
        float nextColor = _colorCount * ColorPhase;
        if(nextColor >= _currentColor + 1)
        {
            if (nextColor < _colorCount)
            {
                int colorIndex = Mathf.FloorToInt(nextColor);
                SetMesh(colorIndex);
                _currentColor = colorIndex;
            }
            else
            {
                _owner.Virtualize(this);
            }
        }
    }

    void SetMesh(int index)
    {
        // Only the first two mesh filters are switched, matching the two side elements of the
        // built row.
        _meshfilter[0].mesh = _meshes[index];
        _meshfilter[1].mesh = _meshes[index];
    }

    public void SignalInvisible(VisibilitySignaller source)
    {
        if (Node != null && _owner != default(Palyafeny))
        {
            // Add returns false for a source already recorded. The row leaves only on such a
            // repeat, and only while it has a pool node and an owner.
            if (!_signallers.Add(source))
            {
                _owner.Virtualize(this);
            }
        }
    }
}
