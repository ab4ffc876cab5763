using UnityEngine;

/// <summary>
/// A utily class to find and print the location of a widget relative to the main camera.
/// (attach to a widget and assign the main camera as cam)
/// Note: use it for debugging purposes.
/// </summary>
[ExecuteInEditMode]
public class PrintPixelCoords : MonoBehaviour
{
	//Pixels for the Widget
	public Vector2 TopLeft;
	public Vector2 TopRight;
	public Vector2 BottomLeft;
	public Vector2 BottomRight;

	//The widget this class will print the pixels for
	public Transform target;

    Camera camera;

	void Update () 
	{
	    if (camera == null) camera = Camera.main;
	    Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(target);
		
        Vector2 horizontal = new Vector2(bounds.size.x, 0);

		// Centre minus extents is the corner with the smallest x and y. Example: centre (0,0),
		// size (4,2) gives TopLeft (-2,-1), TopRight (2,-1), BottomRight (2,1), BottomLeft (-2,1).
		TopLeft = bounds.center - bounds.extents;
		TopRight = TopLeft + horizontal;

		BottomRight = bounds.center + bounds.extents;
		BottomLeft = BottomRight - horizontal;

        // Converts to screen pixels. The depth component is dropped when stored in a Vector2.
        TopLeft = camera.WorldToScreenPoint(TopLeft);
        TopRight = camera.WorldToScreenPoint(TopRight);
        BottomLeft = camera.WorldToScreenPoint(BottomLeft);
        BottomRight = camera.WorldToScreenPoint(BottomRight);
	}
}
