using System;

using UnityEngine;

/// <summary>
/// Event data carrying the element of a clicked row.
/// </summary>
[Serializable]
public sealed class RowScriptClickedEventArgs : EventArgs
{
    public object TransferedData;

    public RowScriptClickedEventArgs(object o)
    {
        TransferedData = o;
    }
}

/// <summary>
/// Fields shared by all rows: the owning container, the root widget, and the background sprite that
/// PickerManager colours.
/// </summary>
class RowScriptBase : MonoBehaviour
{
    public Container Container;
    public UIWidget widget;
    public UISprite thisSprite;
}
