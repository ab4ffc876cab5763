using UnityEngine;

class ScrollViewDistanceScale : MonoBehaviour {
    /// <summary>
    /// The target
    /// </summary>
    public Transform Target;
    /// <summary>
    /// The minimum scale
    /// </summary>
    public Vector3 MinimumScale;
    /// <summary>
    /// The maximum scale
    /// </summary>
    public Vector3 MaximumScale;
    /// <summary>
    /// The minimum position
    /// </summary>
    public Vector3 MinimumPosition;
    /// <summary>
    /// The maximum position
    /// </summary>
    public Vector3 MaximumPosition;
    /// <summary>
    /// The scaling curve
    /// </summary>
    public AnimationCurve ScalingCurve;
    /// <summary>
    /// The positioning curve
    /// </summary>
    public AnimationCurve PositioningCurve;
    /// <summary>
    /// The scroll view
    /// </summary>
    public UIScrollView ScrollView;
    /// <summary>
    /// The last pos
    /// </summary>
    private Vector3 LastPos;

    /// <summary>
    /// Gets ratio of the screen between the center of the screen an this object
    /// </summary>
    /// <param name="size">The size.</param>
    /// <returns></returns>
    private Vector2 GetRatio(Vector2 size)
    {
        size = Utils.Abs(size);

        // The item's position is the sum of the scroll view, parent and own local positions. It is
        // measured against DistanceObj.
        var distance = Vector2.Distance((Vector2)ScrollView.transform.localPosition + (Vector2)this.transform.parent.localPosition + (Vector2)this.transform.localPosition, (Vector2)StoreScrollViewManager.Current.DistanceObj.transform.localPosition);
        // InverseLerp clamps to 0..1. The ratio is 0 at DistanceObj and 1 at half the clip width
        // or beyond, so a width of 600 at distance 150 gives 0.5.
        var ratio = new Vector2(Mathf.InverseLerp(0, size.x / 2, distance), Mathf.InverseLerp(0, size.x / 2, distance));

        return ratio;
    }
    /// <summary>
    /// Update is called once per frame
    /// </summary>
    public void Update()
    {
        // Nothing is recomputed while the position is unchanged since the last update.
        if (Target == null || LastPos == this.transform.position)
        {
            return;
        }
        LastPos = transform.position;
        // In NGUI, z and w of baseClipRegion are the clip width and height.
        var sizeVI = ScrollView.panel.baseClipRegion;
        var ratio = GetRatio(new Vector2(sizeVI.z, sizeVI.w));
                
        // Ratio 0 gives MaximumScale and 1 gives MinimumScale. Position runs the other way, from
        // MinimumPosition to MaximumPosition.
        Target.localScale = Vector3.Lerp(MaximumScale, MinimumScale, ratio.x);
        Target.localPosition = Vector3.Lerp(MinimumPosition, MaximumPosition, ratio.x);
    }
}
