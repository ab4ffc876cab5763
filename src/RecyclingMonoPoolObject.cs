/*
 * Gives each pooled object one linked-list node that holds the object itself;
 * RecyclingGameObjectPool moves these nodes within its list of active objects. Recycle runs the
 * OnRecycled hook when the pool reuses an active object.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

[SuppressMessage(Constants.Unity, Constants.UnityCallbackVisibility,
Justification = Constants.Usage.RecyclingPoolObjectAwakeBehaviour)]
abstract class RecyclingMonoPoolObject<T> : MonoPoolObject
{
    private LinkedListNode<T> _node;
    
    public RecyclingMonoPoolObject()
    {
        Initialize();
    }

    public LinkedListNode<T> Node {
        get {
            return _node;
        }
    }
    
    protected virtual void OnRecycled() {  }
    
    void Awake()
    {
        Initialize();
    }
    
    private void Initialize()
    {
        if(_node == null)
        {
            // Cast through object because T is unconstrained; this throws if T is not the concrete
            // subclass type. The null check means the node is created only once, whether the
            // constructor or Awake runs first.
            _node = new LinkedListNode<T>((T)(object)this);
        }
    }
    
    public void Recycle()
    {
        OnRecycled();
    }
}
