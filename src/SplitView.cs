/*
 * Lays out two side-by-side widget groups so one keeps its size and the other is scaled to fill
 * the rest of the camera's width. ScaleLeft picks which side is resized. Split measures both sides
 * unless bounds are passed in, then scales the resized side to the remaining width at the fixed
 * side's height. It returns the resized side's far edge and the seam point. Move can then
 * reposition the right side.
 */
using UnityEngine;
public class SplitView : MonoBehaviour
{
    [HideInInspector]
    public GameObject LeftSide;
    [HideInInspector]
    public GameObject RightSide;
    [HideInInspector]
    public bool ScaleRight = true;
    [HideInInspector]
    public float LeftSidePercent;
    [HideInInspector]
    public float RightSidePercent;
    [HideInInspector]
    public bool ScaleLeft;
    [HideInInspector]
    public Camera Camera;

    private void Awake()
    {
        Camera = Camera.main;
    }

    public Vector3Pair Split(Bounds notGoingToBeResizedBounds = new Bounds(), Bounds goingToBeResizedBounds = new Bounds(), bool move = false, bool scale = true)
    {
        Transform notToBeResized = ScaleLeft ? RightSide.transform : LeftSide.transform;
        Transform toBeResized = ScaleLeft ? LeftSide.transform : RightSide.transform;
        // A default-constructed Bounds argument means none was given, so the bounds are measured
        // from the widgets.
        if (notGoingToBeResizedBounds == new Bounds())
        {
            notGoingToBeResizedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(notToBeResized);
        }
        if (goingToBeResizedBounds == new Bounds())
        {
            goingToBeResizedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(toBeResized);
        }
        if (Camera == null) Camera = Camera.main;
        Bounds globalBounds = Utils.GetCameraBounds(Camera);
        Vector3 notToBeResizedMiddlePoint = new Vector3((notGoingToBeResizedBounds.max.x + globalBounds.max.x) / 2, notGoingToBeResizedBounds.center.y);
        // Target width is camera width minus fixed width: camera 10 and fixed 4 give 6, so a
        // 3-wide side at scale 1 gets scale 2.
        Vector3 finalScale = new Vector3(globalBounds.size.x - notGoingToBeResizedBounds.size.x, notGoingToBeResizedBounds.size.y);
        Vector3 newScale = new Vector3(
            toBeResized.localScale.x * (finalScale.x / goingToBeResizedBounds.size.x),
            toBeResized.localScale.y * (finalScale.y / goingToBeResizedBounds.size.y),
            1f);
        if (scale)
        {
            toBeResized.localScale = newScale;
        }

        // Measured again after scaling, so the returned edge uses the new size.
        goingToBeResizedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(toBeResized);
        Vector3 centerOriginalPosition = new Vector3(notGoingToBeResizedBounds.max.x, notGoingToBeResizedBounds.center.y);
        Vector3 newAnchorPoint = new Vector3(centerOriginalPosition.x + goingToBeResizedBounds.size.x, centerOriginalPosition.y, centerOriginalPosition.z);

        if (move) Move();
        return new Vector3Pair(newAnchorPoint, centerOriginalPosition);
    }

    private void Move()
    {
        BoundsCorners leftBounds = BoundsCorners.Create(LeftSide.transform, Camera.main);
        BoundsCorners rightBounds = BoundsCorners.Create(RightSide.transform, Camera.main);

        Vector3 Top = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Bounds rightToLeftBounds = NGUIMath.CalculateAbsoluteWidgetBounds(RightSide.transform);
        Vector3 temp = Camera.main.ScreenToWorldPoint(leftBounds.PixelTopRight);
        temp.x = 0;
        temp.y -= rightToLeftBounds.extents.y;
        RightSide.transform.position = temp;
    }
} 
