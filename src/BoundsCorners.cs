/*
 * Takes an axis-aligned Bounds, derives four corner points from its max and min, and passes each
 * with a camera through Utils.GetPixelCoords. It stores the world corners, the pixel corners, a
 * pixel width and height, and the bounds' size, extents and center. The Transform overload first
 * measures NGUI widget bounds, then follows the same path.
 */
using UnityEngine;

[System.Serializable]
public class BoundsCorners
{
	private BoundsCorners( Vector3 _topleft, Vector3 _topright, Vector3 _bottomleft, Vector3 _bottomright,
	                      Vector3 _topleftpixel, Vector3 _toprightpixel, Vector3 _bottomleftpixel, Vector3 _bottomrightpixel,
	                      Bounds b, Camera c)
	{
		TopLeft = _topleft;
		TopRight = _topright;
		BottomLeft = _bottomleft;
		BottomRight = _bottomright;
		Size = b.size;
		Extents = b.extents;
		Center = b.center;
		
		PixelTopLeft = _topleftpixel;
		PixelTopRight = _toprightpixel;
		PixelBottomLeft = _bottomleftpixel;
		PixelBottomRight = _bottomrightpixel;
		// Width is the x gap along the top edge and height is the y gap along the right edge; Abs
		// keeps both non-negative, so top x values of 10 and 110 give a width of 100 whichever
		// corner lies left.
		PixelSize = new Vector2( Mathf.Abs(PixelTopRight.x - PixelTopLeft.x), Mathf.Abs(PixelBottomRight.y - PixelTopRight.y));

	}

	public Vector3 TopLeft 	   { get; private set; }
	public Vector3 TopRight    { get; private set; }
	public Vector3 BottomLeft  { get; private set; }
	public Vector3 BottomRight { get; private set; }
	
	public Vector3 PixelTopLeft 	{ get; private set; }
	public Vector3 PixelTopRight    { get; private set; }
	public Vector3 PixelBottomLeft  { get; private set; }
	public Vector3 PixelBottomRight { get; private set; }
	public Vector2 PixelSize { get; private set; }
	
	public Vector3 Size 	{ get; private set; }
	public Vector3 Extents 	{ get; private set; }
	public Vector3 Center 	{ get; private set; }
	
	public static BoundsCorners Create( Bounds b, Camera c )
	{
		Vector3[] corners = new Vector3[4];
		Vector3 XSize = new Vector3(b.size.x, 0, 0);
		corners[1] = b.max;
		// Top corners share the max y and z; subtracting only the x size moves from max x to min
		// x, so a max of (4,2,1) with an x size of 6 gives (-2,2,1).
		corners[0] = corners[1] - XSize;
		corners[2] = b.min;
		// Bottom corners share the min y and z; adding the x size gives the bottom corner at max
		// x.
		corners[3] = corners[2] + XSize;
		return new BoundsCorners( corners[0], corners[1], corners[2], corners[3],
		                          Utils.GetPixelCoords(corners[0], c),
		                         	Utils.GetPixelCoords(corners[1], c),
		                          Utils.GetPixelCoords(corners[2], c),
		                          Utils.GetPixelCoords(corners[3], c), b, c);
	}
	public static BoundsCorners Create( Transform T, Camera C)
		 {

		return Create(NGUIMath.CalculateAbsoluteWidgetBounds(T), C); 
	}
}
