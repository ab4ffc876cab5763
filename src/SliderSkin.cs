using UnityEngine;

/// <summary>
/// Resizes dynamically the slider based on screen size
/// </summary>
[ExecuteInEditMode]
public class SliderSkin : MonoBehaviour
{
    /// <summary>
    /// The left slider background
    /// </summary>
    [HideInInspector] public UISprite LeftSide = null;
    /// <summary>
    /// The middle slider background
    /// </summary>
    [HideInInspector] public GameObject Middle = null;
    /// <summary>
    /// The size of the left sprite
    /// </summary>
    [HideInInspector] public float LeftSpriteSize = 72;
    /// <summary>
    /// The right slider background
    /// </summary>
    [HideInInspector] public UISprite RightSide = null;
    /// <summary>
    /// The right side sprite size
    /// </summary>
    [HideInInspector] public float RightSpriteSize = 72;
    /// <summary>
    /// The target height
    /// </summary>
    [HideInInspector] public float TargetHeight = 0;
    /// <summary>
    /// The width of the middle background 
    /// </summary>
    [HideInInspector] public int MiddleWidth = 0;
    /// <summary>
    /// The size of the middle sprite
    /// </summary>
    public int MiddleSpriteWidth = 18;
    /// <summary>
    /// The stretch target
    /// </summary>
    public Transform StretchTarget = null;
    /// <summary>
    /// The slider
    /// </summary>
    public UISlider Slider = null;

    /// <summary>
    /// The number of times the middle background should occur
    /// </summary>
    [HideInInspector] public int MiddleTileCount
    {
        // Integer division drops any partial tile: a width of 100 with 18-pixel tiles gives 5. A
        // MiddleSpriteWidth of 0 throws DivideByZeroException.
        get { return (MiddleWidth / MiddleSpriteWidth); }
    }

    /// <summary>
    /// Restrains the slider size.
    /// </summary>
    public void RestrainSliderSize()
    {
        // The slider is only ever shrunk to fit the stretch target. It is never grown back when
        // the target widens.
        if (StretchTarget != null)
        {
            Bounds stretchTargetSize = NGUIMath.CalculateAbsoluteWidgetBounds(StretchTarget);
            Bounds mySize = NGUIMath.CalculateAbsoluteWidgetBounds(this.transform);
            if (mySize.size.x > stretchTargetSize.size.x)
            {
                Bounds leftSideSize = NGUIMath.CalculateAbsoluteWidgetBounds(LeftSide.transform);
                Bounds rightSideSize = NGUIMath.CalculateAbsoluteWidgetBounds(RightSide.transform);
                Bounds middleSize = NGUIMath.CalculateAbsoluteWidgetBounds(Middle.transform);

                // This is the width left for the middle strip once both end caps are placed.
                float availableSpace = stretchTargetSize.size.x - leftSideSize.size.x - rightSideSize.size.x;
                // The world width of one tile is measured from the current middle strip. For
                // example, 90 units across 5 tiles gives 18 per tile.
                float sizePerTile = middleSize.size.x / MiddleTileCount;
                // Flooring keeps the slider inside the target. For example, 80 units available at
                // 18 per tile gives 4 tiles, so MiddleWidth becomes 4 * 18 = 72.
                int newTileCount = Mathf.FloorToInt(availableSpace / sizePerTile);
                MiddleWidth = newTileCount * MiddleSpriteWidth;

                Calc();
            }
        }

        // The collider is checked on every call, even when no shrinking happened.
        ManageCollider();
    }

    private void Start()
    {
        if (Slider == null)
        {
            Slider = this.GetComponent<UISlider>();
        }

        Calc();
    }

    private void Update()
    {
        // Runs every frame, and also in the editor because of ExecuteInEditMode.
        RestrainSliderSize();
    }

    /// <summary>
    /// Manages the slider collider.
    /// </summary>
    private void ManageCollider()
    {
        if (Middle == null || Middle.transform == null || Slider == null || Slider.GetComponent<Collider>() == null)
        {
            return;
        }

        Bounds middleBounds = NGUIMath.CalculateAbsoluteWidgetBounds(Middle.transform);
        Bounds colliderBounds = Slider.GetComponent<Collider>().bounds;
        // Rebuilding only when the bounds differ avoids resetting the collider every frame.
        if (middleBounds != colliderBounds)
        {
            NGUITools.AddWidgetCollider(Slider.gameObject);
            BoxCollider collider = Slider.GetComponent<BoxCollider>();
            collider.center = Slider.transform.InverseTransformPoint(middleBounds.center);
            // BoxCollider size is in local space while the bounds are in world space, so each axis
            // is divided by the lossy scale.
            collider.size = Vector3.Scale(middleBounds.size, new Vector3(1f / Slider.transform.lossyScale.x, 1f / Slider.transform.lossyScale.y, 1f / Slider.transform.lossyScale.z));
            Slider.ForceUpdate();
        }
    }

    /// <summary>
    /// Performs actual resizing
    /// </summary>
    public void Calc()
    {
        // A TargetHeight of 0 means "use the left sprite's current height" for this pass only. It
        // is restored to 0 at the end, so the next call reads the height again.
        float tempHeight = TargetHeight;

        if (TargetHeight == 0)
        {
            TargetHeight = LeftSide.transform.localScale.y;
            tempHeight = 0;
        }

        Utils.SetLocalScale(LeftSide.transform, LeftSpriteSize, TargetHeight, float.NaN);

        // The width is rounded with the tile width before it is applied to the scale.
        MiddleWidth = MathUtils.RoundToNearestMultiple(MiddleWidth, MiddleSpriteWidth);

        Utils.SetLocalScale(Middle.transform, MiddleWidth, TargetHeight, float.NaN);
        Utils.SetLocalScale(RightSide.transform, RightSpriteSize, TargetHeight, float.NaN);

        TargetHeight = tempHeight;
    }
}
