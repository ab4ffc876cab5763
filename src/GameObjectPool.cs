/*
 * Keeps a queue of idle instances of a pooled component, either cloned from a prefab up front or
 * adopted from the existing children of a parent transform. Get takes one from the queue, or
 * clones a new one when the queue is empty, and shows it again through the object's devirtualize
 * call. Virtualize hides the object and puts it back in the queue. Mode decides whether hiding
 * deactivates the whole GameObject or only turns off the behaviour. PrepareObject gives each
 * pooled object a back reference to this pool, and the object uses it to call EnableObject and
 * Virtualize.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LinqHack;

using Object = UnityEngine.Object;

// Represents GameObject pool.
[SuppressMessage(Constants.Unity, Constants.ComponentNeverUsed,
Justification = Constants.Usage.Inherits)]
class GameObjectPool<T> : IEnumerable, IGameObjectPool, IEnumerable<T>
where T : MonoPoolObject
{
    /// <summary>
    /// Cloned by MakeNew; its local scale is also copied onto every prepared object.
    /// </summary>
    private T _prefab;
    
    /// <summary>
    /// Holds only idle objects; objects handed out by Get are not in it until Virtualize returns
    /// them.
    /// </summary>
    protected Queue<T> Pool;
    
    /// <summary>
    /// Read on every toggle, so changing it later leaves objects already hidden the other way still
    /// hidden that way.
    /// </summary>
    public DisableMode Mode = DisableMode.GameObject;
    
    private Transform _parent;
    
    public GameObjectPool(int bufferSize, T prefab, Transform parent) :
        this(bufferSize, prefab, parent, DisableMode.GameObject)
    {  }
    
    public GameObjectPool(int bufferSize, T prefab, Transform parent, DisableMode mode)
    {
        Pool = new Queue<T>(bufferSize);
        
        _prefab = prefab;
        _parent = parent;
        
        Mode = mode;
        
        // A bufferSize of zero leaves the queue empty, so the first Get has to clone.
        for(int i = 0; i < bufferSize; i++)
        {
            EnqueueNew();
        }
    }
    
    public GameObjectPool(T prefab, Transform parent) : this(prefab, parent, DisableMode.GameObject)
    {  }
    
    public GameObjectPool(T prefab, Transform parent, DisableMode mode)
    {
        Pool = new Queue<T>(parent.childCount);
                
        _prefab = prefab;
        _parent = parent;
        
        Mode = mode;
        
        // GetComponent yields null for a child without T, so every child of parent is expected to
        // carry the component.
        var children = from Transform trans in parent select trans.GetComponent<T>();
        
        // Adopted children are hidden and queued in child order, so the first child is the first
        // one Get hands out.
        foreach(var child in children.ToArray())
        {
            PrepareObject(child);
            Pool.Enqueue(child);
        }
    }
    
    void IGameObjectPool.Virtualize(MonoPoolObject obj)
    {
        // The cast throws InvalidCastException if obj is not a T.
        Virtualize(((T)obj));
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Pool.GetEnumerator();
    }
    
    void IGameObjectPool.EnableObject(MonoPoolObject obj, bool enable)
    {
        // A Mode value other than the two handled cases toggles nothing.
        switch(Mode)
        {
            case DisableMode.GameObject:
                ((Component)obj).gameObject.SetActive(enable);
                break;
            
            case DisableMode.Script:
                ((Behaviour)obj).enabled = enable;
                break;
        }
    }
    
    public int InBuffer {
        get {
            return Pool.Count;
        }
    }
    
    protected void PrepareObject(T gobj)
    {
        EnableObject(gobj, false);
        
        gobj.OwnerPool = this;
        
        // The parent setter keeps the world position; local scale is then forced to the prefab's,
        // whatever the parent's scale.
        gobj.transform.parent = _parent;   
        gobj.transform.localScale = _prefab.transform.localScale;
    }
    
    private T MakeNew()
    {
        T gobj = Object.Instantiate(_prefab) as T;
        PrepareObject(gobj);
        
        return gobj;
    }
    
    protected void EnqueueNew()
    {
        Pool.Enqueue(MakeNew());
    }
    
    public virtual T Get()
    {
        bool isNew;
        return Get(out isNew);
    }
    
    /// <summary>
    /// isNew is true only when the queue was empty and a fresh clone was made.
    /// </summary>
    public virtual T Get(out bool isNew)
    {
        T gobj;
        
        // An empty queue grows the pool instead of failing; the clone joins the queue only once
        // Virtualize returns it.
        if(Pool.Count == 0)
        {
            gobj = MakeNew();
            isNew = true;
        }
        else
        {
            gobj = Pool.Dequeue();
            isNew = false;
        }
        
        ((IMonoPoolObject)gobj).DevirtualizeObject();
        
        return gobj;
    }
    
    public virtual void Virtualize(T obj)
    {
        // Guards against queueing the same object twice, which would let two later Get calls hand
        // out one instance.
        if(obj.Virtualized)
        {
            return;
        }
        
        ((IMonoPoolObject)obj).VirtualizeObject();
        // Queued at the tail, so idle objects are reused in first-in, first-out order.
        Pool.Enqueue(obj);
    }
    
    public IEnumerator<T> GetEnumerator()
    {
        return Pool.GetEnumerator();
    }
    
    /// <summary>
    /// Routes through the explicit interface implementation, so the pool and its objects share one
    /// Mode switch.
    /// </summary>
    protected void EnableObject(MonoPoolObject obj, bool enable)
    {
        (this as IGameObjectPool).EnableObject(obj, enable);
    }
}
