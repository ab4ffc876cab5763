/*
 * Base for pooled components. The pool calls VirtualizeObject and DevirtualizeObject through the
 * interface; they toggle the object through OwnerPool.EnableObject, run the subclass hooks and
 * keep the Virtualized flag that the pool checks. OwnerPool must be set, as PrepareObject does,
 * before any of these run.
 */
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

[SuppressMessage(Constants.Unity, Constants.ConvertTypeUseGenericVersion,
Justification = Constants.Usage.GenericConstraintErrorOtherwise)]
[SuppressMessage(Constants.Unity, Constants.NonSerializedField,
Justification = Constants.Usage.OwnerPoolNoInspectorMavigation)]
abstract class MonoPoolObject : MonoBehaviour, IMonoPoolObject
{
    public IGameObjectPool OwnerPool;
        
    /// <summary>
    /// True only while the hide and OnVirtualized run, so subclass code can tell when the pool is
    /// hiding the object.
    /// </summary>
    [HideInInspector]
    public bool Virtualizing = false;
    
    private bool _virtualized = false;
    
    void IMonoPoolObject.VirtualizeObject()
    {
        Virtualizing = true;
        
        OwnerPool.EnableObject(this, false);
        OnVirtualized();
        
        // Set after the hook, so Virtualized still reads false inside OnVirtualized.
        _virtualized = true;
        Virtualizing = false;
    }
    
    void IMonoPoolObject.DevirtualizeObject()
    {        
        OwnerPool.EnableObject(this, true);
        OnDevirtualized();
        
        _virtualized = false;
    }
    
    public bool Virtualized {
        get {
            return _virtualized;
        }
    }

    protected virtual void OnDevirtualized() {  }

    protected virtual void OnVirtualized() {  }
    
    /// <summary>
    /// Hands this object back to its owning pool.
    /// </summary>
    public void Virtualize()
    {
        OwnerPool.Virtualize(this);
    }
}
