/*
 * A pool that never clones after construction. It keeps the objects it hands out in a linked list,
 * oldest first. When no idle object is left, Get takes the oldest active one, moves it to the end
 * of the list and calls Recycle on it. Each object carries its own list node, so moving it
 * allocates nothing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

using UnityEngine;

using LinqHack;

[SuppressMessage(Constants.Unity, Constants.ComponentNeverUsed,
Justification = Constants.Usage.Inherits)]
class RecyclingGameObjectPool<T> : GameObjectPool<T>
where T : RecyclingMonoPoolObject<T>
{
    public RecyclingGameObjectPool(T prefab, Transform parent) : this(prefab, parent, DisableMode.GameObject)
    {  }
    
    public RecyclingGameObjectPool(T prefab, Transform parent, DisableMode mode) :
        base(prefab, parent, mode)
    {  }
    
    public RecyclingGameObjectPool(int bufferSize, T prefab, Transform parent) :
        this(bufferSize, prefab, parent, DisableMode.GameObject)
    {  }
    
    public RecyclingGameObjectPool(int bufferSize, T prefab, Transform parent, DisableMode mode) :
        base(bufferSize, prefab, parent, mode)
    {  }
    
    private LinkedList<T> _activeObjects = new LinkedList<T>();
    
    public int Active {
        get {
            return _activeObjects.Count;
        }
    }
    
    public LinkedList<T> ActiveList {
        get {
            return _activeObjects;
        }
    }
    
    /// <summary>
    /// isNew is always false, because this pool never clones inside Get.
    /// </summary>
    public override T Get(out bool isNew)
    {
        isNew = false;
        
        return Get();
    }
    
    public override T Get()
    {
        T obj;
        
        if(Pool.Count > 0)
        {
            bool isNew;
            
            // base.Get never clones here, since the queue is known to be non-empty.
            obj = base.Get(out isNew);
            _activeObjects.AddLast(obj.Node);
        }
        else
        {
            // Requires at least one active object; with nothing idle and nothing active, First is
            // null.
            obj = _activeObjects.First.Value;
            
            _activeObjects.RemoveFirst();
            _activeObjects.AddLast(obj.Node);
            
            obj.Recycle();
        }

        return obj;
    }

    public override void Virtualize(T obj)
    {
        if(obj.Virtualized)
        {
            return;
        }
        
        // Dropped from the active list before the base class hides it and queues it.
        _activeObjects.Remove(obj.Node);
        
        base.Virtualize(obj);
    }

    /// <summary>
    /// Stops tracking obj and queues a fresh clone, so the pool keeps its size; obj still holds
    /// this pool as its owner.
    /// </summary>
    public void Detach(T obj)
    {
        _activeObjects.Remove(obj.Node);
        EnqueueNew();
    }
}
