/*
 * Sets the clip range of the UIPanel on this object to the rectangle of a target widget transform,
 * once at Start and whenever Clip is called. The target's local scale is used as the rectangle
 * size. Its pivot decides how far its local position is shifted to reach the rectangle centre.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;


[ExecuteInEditMode]
public class Clipper : MonoBehaviour {

    public Transform t;
    public bool ForceClip;
    public bool DelayedClip;
    public int ClipDelay;
    void Start () {
        Clip();
    }

    /// <summary>
    /// Returns the applied range as (centre x, centre y, width, height). When t is null it returns
    /// Vector4.zero and leaves the panel unchanged. Example: pivot TopLeft at (10, 20) with scale
    /// (100, 40) gives centre (10 + 50, 20 - 20) = (60, 0).
    /// </summary>
    public Vector4 Clip() {
        if (t != null) {
            // Needs a UIWidget on t, since its pivot selects the case below.
            UIWidget.Pivot pivot = t.GetComponent<UIWidget>().pivot;
            float posx = float.NaN, posy = float.NaN;
            switch (pivot) {
                case UIWidget.Pivot.Bottom:
                    posx = t.localPosition.x;
                    posy = t.localPosition.y + t.localScale.y / 2;
                    break;
                case UIWidget.Pivot.BottomLeft:
                    posx = t.localPosition.x + t.localScale.x / 2;
                    posy = t.localPosition.y + t.localScale.y / 2;
                    break;
                case UIWidget.Pivot.BottomRight:
                    posx = t.localPosition.x - t.localScale.x / 2;
                    posy = t.localPosition.y + t.localScale.y / 2;
                    break;
                case UIWidget.Pivot.Center:
                    posx = t.localPosition.x;
                    posy = t.localPosition.y;
                    break;
                case UIWidget.Pivot.Left:
                    posx = t.localPosition.x + t.localScale.x / 2;
                    posy = t.localPosition.y;
                    break;
                case UIWidget.Pivot.Right:
                    posx = t.localPosition.x - t.localScale.x / 2;
                    posy = t.localPosition.y;
                    break;
                case UIWidget.Pivot.Top:
                    posx = t.localPosition.x;
                    posy = t.localPosition.y - t.localScale.y / 2;
                    break;
                case UIWidget.Pivot.TopLeft:
                    posx = t.localPosition.x + t.localScale.x / 2;
                    posy = t.localPosition.y - t.localScale.y / 2;
                    break;
                case UIWidget.Pivot.TopRight:
                    posx = t.localPosition.x - t.localScale.x / 2;
                    posy = t.localPosition.y - t.localScale.y / 2;
                    break;
            }
            Vector4 result = new Vector4(posx, posy, t.localScale.x, t.localScale.y);
            GetComponent<UIPanel>().clipRange = result;
            return result;
        }
        return Vector4.zero;
    }

}
