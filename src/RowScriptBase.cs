/*
 * Holds the container, widget and sprite references every row script shares.
 */
using System;

using UnityEngine;

class RowScriptBase : MonoBehaviour
{
    public Container Container;
    public UIWidget widget;
    public UISprite thisSprite;
}
