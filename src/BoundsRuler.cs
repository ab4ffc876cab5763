/*
 * Editor and play-mode measuring aid: it reads the bounds of its own transform's hierarchy through
 * Utils.GetBounds and shows their size, reciprocal size, center and radius as inspector fields.
 * The boolean fields act as one-frame buttons, cleared by CheckButton once read, except
 * AutoRefresh, which keeps recomputing every frame.
 */
using UnityEngine;

/// <summary>
/// Debug scriptlet that has a centered bounding box of its childs.
/// </summary>
[ExecuteInEditMode]
public class BoundsRuler : MonoBehaviour
{
    public float x, y, z;
    public float ix, iy, iz;
    public float CenterX, CenterY, CenterZ;
    public float Radius, SqrRadius;

    [SerializeField]
    private bool AutoRefresh;
    [SerializeField]
    private bool RefreshNow;
    [SerializeField]
    private bool NormalizeX;
    [SerializeField]
    private bool NormalizeY;
    [SerializeField]
    private bool NormalizeZ;

    private void Start()
    {
        // Forces AutoRefresh off on each start, even if it was saved as on.
        AutoRefresh = false;
        XCode.NSLog("WARNING: BoundsRuler active!");
    }

    private void Update()
    {
        // RefreshNow is always read and cleared first.
        if (!CheckButton(ref RefreshNow) && !AutoRefresh && !NormalizeX && !NormalizeY && !NormalizeZ)
        {
            return;
        }

        var b = Utils.GetBounds(transform, true);

        x = b.size.x;
        y = b.size.y;
        z = b.size.z;

        // A zero extent gives infinity here.
        ix = 1 / x;
        iy = 1 / y;
        iz = 1 / z;

        CenterX = b.center.x;
        CenterY = b.center.y;
        CenterZ = b.center.z;

        // This is the full box diagonal, not half of it; a 2×2×1 box gives 3.
        Radius = b.size.magnitude;
        SqrRadius = Radius * Radius;

        if (CheckButton(ref NormalizeX))
        {
            Utils.SetLocalScale(transform, ix, float.NaN, float.NaN);
        }

        if (CheckButton(ref NormalizeY))
        {
            var s = iy;
            Utils.SetLocalScale(transform, float.NaN, s, float.NaN);
        }

        if (CheckButton(ref NormalizeZ))
        {
            var s = iz;
            Utils.SetLocalScale(transform, float.NaN, float.NaN, s);
        }
    }

    private bool CheckButton(ref bool button)
    {
        var b = button;
        button = false;
        return b;
    }
}
