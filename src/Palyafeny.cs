/*
 * Drives a trail of light rows that follows the ship along the track. The trail is a pool of rows
 * plus one detached head row, which is placed at the leading distance every frame.
 * PalyafenyManager calls Initialize once and then ManualUpdate each frame. Each update moves the
 * active rows by the frame's change in leading distance, scaled by each row's own speed, and
 * spawns a new row when the gap behind the head exceeds a speed-dependent spacing. Rows read their
 * size, speed and colour from curves built here, keyed on seconds since they spawned. Disable
 * hands every active row back to the pool and resets the distance bookkeeping for the next Enable.
 */
using System.Collections.Generic;
using LinqHack;
using UnityEngine;

class Palyafeny : MonoBehaviour
{
    /// <summary>
    /// Leading track distance without the speed-based lead that ManualUpdate adds: manager offset
    /// plus ship distance plus ForwardDistance, minus _catchupDistance.
    /// </summary>
    float TotalDistance
    {
        get { return _manager.DistanceFromShip + Ship.Current.Distance + ForwardDistance - _catchupDistance; }
    }

    PalyafenyChild _firstRow;
    float _lastSpawnDistance;

    PalyafenyManager _manager;
    float _lastDistance;

    public float ForwardDistance;

    float _catchupDistance;

    AnimationCurve _growthCurve;
    AnimationCurve _speedCurve;
    AnimationCurve _colorCurve;
    AnimationCurve _forwardSpeedCurve;
    AnimationCurve _catchupCurve;

    public void Initialize(PalyafenyManager manager)
    {
        _manager = manager;
        _pool = new RecyclingGameObjectPool<PalyafenyChild>(manager.NumberOfRows, _manager.RowTemplate, transform);

        // The head row is flagged, taken and detached from the pool before the rows are
        // initialized, so it is positioned through _firstRow instead of by the active-list loop.
        LinqUtils.First(_pool).IsVezer = true;
        _firstRow = _pool.Get();
        _pool.Detach(_firstRow);

        _firstRow.gameObject.name = "Vezerfeny";

        foreach (var meshFilter in _firstRow.GetComponentsInChildren<MeshFilter>())
        {
            meshFilter.mesh = _manager.Meshes[0];
        }

        foreach (var child in _pool)
        {
            child.Initialize(_manager, this);
        }

        // Setting parent keeps the copy's world pose, so the template's local position, rotation
        // and scale are copied afterwards to place it relative to the head row.
        var extra = Instantiate(_manager.VezerfenyExtra);
        extra.parent = _firstRow.transform;
        extra.localPosition = _manager.VezerfenyExtra.localPosition;
        extra.localRotation = _manager.VezerfenyExtra.localRotation;
        extra.localScale = _manager.VezerfenyExtra.localScale;

        ReevaluateCurves();
    }

    /// <summary>
    /// Keys are seconds since a row spawned: speed falls from 1 to MinimumSpeed over
    /// SpeedReductionInterval, size grows from MinimumSize to 1 over GrowthInterval, and colour
    /// phase climbs from StartingColorPhase to 1 over ColorChangeInterval; call again after
    /// changing these manager values.
    /// </summary>
    public void ReevaluateCurves()
    {
        _speedCurve = new AnimationCurve();
        _speedCurve.AddKey(new Keyframe(0f, 1f, 0f, 0f));
        _speedCurve.AddKey(_manager.SpeedReductionInterval, _manager.MinimumSpeed);

        _growthCurve = new AnimationCurve();
        _growthCurve.AddKey(new Keyframe(0, _manager.MinimumSize, 0f, 0f));
        _growthCurve.AddKey(_manager.GrowthInterval, 1f);

        _colorCurve = new AnimationCurve();
        _colorCurve.AddKey(new Keyframe(0, _manager.StartingColorPhase, 0f, 0f));
        _colorCurve.AddKey(_manager.ColorChangeInterval, 1f);

        _forwardSpeedCurve = new AnimationCurve();
        _forwardSpeedCurve.AddKey(new Keyframe(0f, 0f, 0f, 0f));
        _forwardSpeedCurve.AddKey(_manager.ForwardAccelerationInterval, _manager.ForwardEndSpeed);


        _catchupCurve = new AnimationCurve();
        _catchupCurve.AddKey(new Keyframe(_manager.CatchupInterval, 0f, 0f, 0f));
        _catchupCurve.AddKey(0f, _manager.CatchupDistance);
    }

    RecyclingGameObjectPool<PalyafenyChild> _pool;

    public void ManualUpdate()
    {
        // Spacing shrinks as speed rises: DistanceBetweenRows 2, StretchMultiplier 6 and speed 1
        // give 2·6/3 = 4, speed 2 gives 2; the lead on the next line grows instead, speed 3 adding
        // 6.
        var rowDistance = _manager.DistanceBetweenRows * (_manager.StretchMultiplier / (Ship.Current.Speed * 3f));
        var distance = TotalDistance + (Ship.Current.Speed / 3 * _manager.StretchMultiplier);
        var index = Ship.Current.IndexF;

        var child = _pool.ActiveList.First;

        while (child != null)
        {
            // A row moves by this frame's change in leading distance times both speed multipliers,
            // and stays put if that would carry it past the head; index carries the track search
            // forward from row to row.
            var newDistance = child.Value.Distance + (distance - _lastDistance) * _manager.SpeedMultiplier * child.Value.SecondSpeedMultiplier;

            if (newDistance <= distance)
            {
                index = child.Value.SetDistance(newDistance, index);
            }

            // Next is read first because the row's ManualUpdate can return it to the pool.
            var next = child.Next;
            child.Value.ManualUpdate();
            child = next;
        }

        index = _firstRow.SetDistance(distance, index);

        if (_pool.Active > 0)
        {
            _lastSpawnDistance = _pool.ActiveList.Last.Value.Distance;
        }

        // Stored before spawning so the next frame's delta starts from this distance.
        _lastDistance = distance;

        if (distance - _lastSpawnDistance > rowDistance)
        {
            _pool.Get().SetDistance(distance, index);
            _lastSpawnDistance = distance;
        }

    }

    public float EvaluateSpeed(float spawnTime)
    {
        return _speedCurve.Evaluate(Time.time - spawnTime);
    }

    public float EvaluateColor(float spawnTime)
    {

        return _colorCurve.Evaluate(Time.time - spawnTime);
    }

    public float EvaluateSize(float spawnTime)
    {
        return _growthCurve.Evaluate(Time.time - spawnTime);
    }

    public void Enable()
    {
        _lastDistance = _manager.DistanceFromShip + Ship.Current.Distance;
        gameObject.SetActive(true);
        _firstRow.gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
        ForwardDistance = 0f;
        _lastSpawnDistance = 0f;
        _lastDistance = 0f;
        _firstRow.gameObject.SetActive(false);

        // The next node is taken before Virtualize, which can unlink the current one.
        LinkedListNode<PalyafenyChild> lastnode = null;
        var node = _pool.ActiveList.First;
        while (node != null)
        {
            lastnode = node;
            node = lastnode.Next;
            _pool.Virtualize(lastnode.Value);
        }
    }

    public void Virtualize(PalyafenyChild child)
    {
        _pool.Virtualize(child);
    }
}
