/*
 * A lighter search box base: Initialize, run from Awake when AutoAwake is set, hooks the
 * subclass's HandleOnChange to the input's change event. Clearing, change handling and list choice
 * are left to subclasses.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

abstract class SearchBoxScript2 : MonoBehaviour
{

    internal Container mContainer;
    public UILocalize SearchboxLocalize;
    public UIInput Input;

    public abstract void Clear();
    protected abstract void HandleOnChange();

    public virtual void Initialize()
    {
        if (Input != null)
        {
            EventDelegate.Add(Input.onChange, HandleOnChange);
        }
    }

    public bool AutoAwake = true;

    protected void Awake()
    {
        if (AutoAwake)
        {
            Initialize();
        }
    }

    protected abstract IList GetList();
}
