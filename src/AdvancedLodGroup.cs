/*
 * Switches track meshes on and off by distance. SegmentWrapper nodes form a tree over mesh
 * renderers. AtDistance compares the squared viewer distance with each node's threshold: a far
 * node shows itself and tells its children they are covered, while a near node hides and lets its
 * children decide. Each node counts how many of its parents are currently shown. TrackMeasurer
 * runs a background thread that queries an octree at points spaced along the track and fills a
 * fixed ring of result lists, which the main thread drains with GetNext and MarkRead.
 * ComponentEnabler wraps a MeshRenderer or LODGroup so that Unity is touched only when the
 * requested state changes.
 */
using System;
using System.Linq;

using UnityEngine;

using Math = System.Math;

using Debug=UnityEngine.Debug;

using LinqUtils = LinqHack.LinqUtils;

/// <summary>
/// Leaf of the tree: it shows when asked to decide by distance and hides whenever a parent reports
/// that it is shown.
/// </summary>
internal class DumbSegmentWrapper
{
    public ComponentEnabler Component;
    /// <summary>
    /// Number of parents currently shown; the Enabled setter on each parent changes it by one per
    /// real toggle.
    /// </summary>
    public int EnabledParentCount;
    protected DumbSegmentWrapper() { }
    public DumbSegmentWrapper(UnityEngine.LODGroup component)
    {
        Component = ComponentEnabler.Create(component);
    }
    public virtual void AtDistance(Vector3 position)
    {
        Component.SetEnabled(true);
    }
    public virtual void ParentEnabled(Vector3 position)
    {
        Component.SetEnabled(false);
    }
}

internal class SegmentWrapper : DumbSegmentWrapper
{
    /// <summary>
    /// Nodes that this one hands the decision down to, either leaves or deeper SegmentWrappers.
    /// </summary>
    public readonly BestList<DumbSegmentWrapper> Children = new BestList<DumbSegmentWrapper>();
    public Vector3 Position;
    /// <summary>
    /// Compared with the squared distance from MathUtils.SqrDistance, so it is in squared units: a
    /// value of 400 matches 20 world units.
    /// </summary>
    public float Distance;
    /// <summary>
    /// Starts true to match ComponentEnabler's initial state, which is why SetParent counts each
    /// new parent as already enabled.
    /// </summary>
    private bool _enabled = true;
    /// <summary>
    /// Total parents registered through SetParent; an EnabledParentCount below this means at least
    /// one parent is hidden.
    /// </summary>
    private int _parentCount;

    public SegmentWrapper(MeshRenderer renderer, float distance, Vector3 position)
    {
        Component = ComponentEnabler.Create(renderer);
        Distance = distance;
        Position = position;
    }

    /// <summary>
    /// The early return on no change makes each child's count move exactly once per real toggle, up
    /// by one when this node turns on and down by one when it turns off.
    /// </summary>
    protected bool Enabled {
        get { return _enabled;}
        set {
            if(value == _enabled) return;
            _enabled = value;
            Component.SetEnabled(value);
            var change = value ? 1 : -1;
            Component.Name += string.Format(" Parent count: {0} enabledPCount: {1}, Enabled: {2} RealEnabled: {3}", _parentCount, EnabledParentCount, Enabled, Component.RealEnabled);
            Children.ForEach(c => c.EnabledParentCount += change);
        }
    }

    /// <summary>
    /// Example: with Distance 400 and the viewer 10 units away, 100 &lt; 400, so this node hides
    /// and its children run their own test. At 30 units, 900 ≥ 400, so it shows and tells every
    /// child it is covered. Any enabled parent also forces the hiding branch.
    /// </summary>
    public override void AtDistance(Vector3 position)
    {
        var distance = MathUtils.SqrDistance(position, Position);
        if(distance < Distance || 0 < EnabledParentCount)
        {
            Enabled = false;
            foreach (var child in Children)
            {
                child.AtDistance(position);
            }
        }
        else
        {
            Enabled = true;
            foreach (var child in Children)
            {
                child.ParentEnabled(position);
            }
        }
    }

    /// <summary>
    /// Hidden because a parent is shown. If some other parent is hidden, the children still run the
    /// distance test; otherwise they are told they are covered too.
    /// </summary>
    public override void ParentEnabled(Vector3 position)
    {
        Enabled = false;
        if (EnabledParentCount < _parentCount)
        {
            foreach (var child in Children)
            {
                child.AtDistance(position);
            }
        }
        else
        {
            foreach (var child in Children)
            {
                child.ParentEnabled(position);
            }
        }
    }

    /// <summary>
    /// Both counters rise together because a parent starts enabled, so call this before any
    /// toggling to keep the counts in step.
    /// </summary>
    public void SetParent(SegmentWrapper parent)
    {
        _parentCount++;
        EnabledParentCount++;
        parent.Children.Add(this);
    }

    public static DumbSegmentWrapper Create(LODGroup group)
    {
        return new DumbSegmentWrapper(group);
    }
}

internal class TrackMeasurer
{
    private readonly object _lock = new object();
    private int _checkInterval;
    private int _bufferSize;
    private Octleaf<SegmentWrapper> _octree;
    private System.Threading.Thread _thread;
    private BestList<SegmentWrapper>[] _resultBuffer;
    private System.Threading.AutoResetEvent _blocker;
    /// <summary>
    /// _head is the next slot the worker writes and _tail the next slot the reader takes. _inBuffer
    /// is the filled count, guarded by _lock, and _nextTrigger is the track index of the next
    /// query.
    /// </summary>
    private int _inBuffer, _nextTrigger, _head, _tail;
    private Bounds2 _queryBounds;
    /// <summary>
    /// Track index on the reader side that matches the entry returned by GetNext; MarkRead advances
    /// it by the same step the worker uses.
    /// </summary>
    public int NextTriggerIndex;
    private BestList<OctObject<SegmentWrapper>> _results;
    private bool _enabled = true;

    public TrackMeasurer(int bufferSize, float checkInterval, Octleaf<SegmentWrapper> octree)
    {
        _bufferSize = bufferSize;
        // Converted to a step in track indices: 0.5 becomes 50.
        _checkInterval = (int) (checkInterval * 100);
        _octree = octree;
        _blocker = new System.Threading.AutoResetEvent(false);
        _resultBuffer = new BestList<SegmentWrapper>[bufferSize];
        for(var i = 0; i < _resultBuffer.Length;i++)
        {
            _resultBuffer[i] = new BestList<SegmentWrapper>(100);
        }
        _results = new BestList<OctObject<SegmentWrapper>>(100);
        // The box is recentred on each queried track point. Its second argument is twice the
        // square root of the first LodDistances entry, so 10000 gives 200 on each axis.
        _queryBounds = new Bounds2(UnityEngine.Vector3.zero, UnityEngine.Vector3.one * Mathf.Sqrt(LinqUtils.First(TerrainManager.Current.LodDistances)) * 2f);
    }

    public int InBuffer
    {
        get { return _inBuffer; }
    }

    /// <summary>
    /// Returns the oldest filled slot without taking the lock. It is only meaningful when InBuffer
    /// is above zero, and the worker does not write it until MarkRead frees it.
    /// </summary>
    public BestList<SegmentWrapper> GetNext()
    {
        return _resultBuffer[_tail];
    }

    /// <summary>
    /// The slot is freed under the lock and the event is signalled afterwards, which wakes the
    /// worker if it was waiting on a full ring.
    /// </summary>
    public void MarkRead()
    {
        lock (_lock)
        {
            _inBuffer--;
            if (++_tail == _bufferSize)
                _tail = 0;
        }
        _blocker.Set();
        NextTriggerIndex += _checkInterval;
    }

    public void StartThread()
    {
        _thread = new System.Threading.Thread(ThreadWorker);
        _thread.Start();
    }

    private void ThreadWorker()
    {
        try
        {
            do
            {
                // Fills slots until the ring is full, then sleeps on _blocker until MarkRead or
                // Release signals it.
                while (_inBuffer < _bufferSize)
                {
                    lock (_lock)
                    {
                        var segmentPosition = MusicData.Current.Palya[_nextTrigger].Position;
                        _queryBounds.SetCenter(segmentPosition);
                        _results.Clear();
                        _octree.Query(_queryBounds, _results);
                        var buffer = _resultBuffer[_head];
                        // Grows the slot only when it is too small, then copies the octree objects
                        // into it so that the reader sees plain wrappers.
                        if(buffer.Capacity < _results.size)
                        {
                            buffer.Capacity = _results.size;
                        }
                        buffer.size = _results.size;
                        for (var i = 0; i < _results.size; i++)
                        {
                            buffer.buffer[i] = _results.buffer[i].Object;
                        }
                        _nextTrigger += _checkInterval;
                        _inBuffer++;
                        if(++_head == _bufferSize)
                            _head = 0;
                        // Once the step passes the end of the track the worker stops for good;
                        // slots already filled stay readable.
                        if (MusicData.Current.Palya.Count <= _nextTrigger)
                        {
                            _enabled = false;
                            return;
                        }
                    }
                }
                _blocker.WaitOne();
            } while (_enabled);
            _enabled = false;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
        finally
        {
            // Passes false so the worker never tries to join itself.
            Release(false);
        }
    }

    public void Release(bool join = true)
    {
        // Second and later calls do nothing.
        if (!_enabled)
            return;
        _enabled = false;
        _blocker.Set();
        if (_thread != null)
        {
            // Waits up to one second for the worker, then aborts it.
            if (join && !_thread.Join(1000))
            {
                _thread.Abort();
                XCode.NSLog("Thread join timeout, aborting instead.");
            }
            _thread = null;
        }
        if (_blocker != null)
        {
            _blocker.Close();
            _blocker = null;
        }
    }
}

internal abstract class ComponentEnabler
{
    /// <summary>
    /// Reads the Unity component's actual state, which can differ from the cached flag if something
    /// else changed it.
    /// </summary>
    public abstract bool RealEnabled { get; }

    /// <summary>
    /// Last requested state. It starts true, so a first SetEnabled(true) touches nothing.
    /// </summary>
    private bool _enabled = true;
    public string Name {
        get { return GetComponent().gameObject.name; }
        set { GetComponent().gameObject.name = value; }
    }
    public abstract Component GetComponent();

    public virtual void SetEnabled(bool value)
    {
        if (_enabled == value) return;
        SetEnabledImpl(value);
        _enabled = value;
    }

    protected abstract void SetEnabledImpl(bool value);

    public static ComponentEnabler Create(MeshRenderer renderer)
    {
        return new MeshRendererEnabler(renderer);
    }

    public static ComponentEnabler Create(LODGroup group)
    {
        return new LodGroupEnabler(group);
    }

    private class MeshRendererEnabler : ComponentEnabler
    {
        private readonly MeshRenderer _component;

        public MeshRendererEnabler(MeshRenderer component)
        {
            _component = component;
        }

        public override bool RealEnabled { get { return _component.enabled; } }

        public override Component GetComponent()
        {
            return _component;
        }

        protected override void SetEnabledImpl(bool value)
        {
            _component.enabled = value;
        }
    }

    private class LodGroupEnabler : ComponentEnabler
    {
        private readonly LODGroup _component;

        public LodGroupEnabler(LODGroup component)
        {
            _component = component;
        }

        public override bool RealEnabled
        {
            get { return _component.enabled; }
        }

        public override Component GetComponent()
        {
            return _component;
        }

        protected override void SetEnabledImpl(bool value)
        {
            _component.enabled = value;
        }
    }
}
