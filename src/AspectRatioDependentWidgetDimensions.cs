using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioDependentWidgetDimensions : MonoBehaviour
{
	#region public fields

	/// <summary>
	/// The target dimension.
	/// This should be added as the manually set from the editor these two values indicatez our widget has the right alignement.
	/// The first value is the width of our object and the second value is the height of our object.
	/// </summary>
	public Vector2[] Dimensions;
	public UIWidget Widget; /// The widget this script is referencing to our object that same attached in game object has this script and the component it self.

	public Camera Camera; /// The camera we need to widget transform in.

	/// <summary>
	/// Aspects and Dimensions pair by index and must be the same length, or Apply does nothing.
	/// </summary>
	public float[] Aspects = new float[] { 1.6f, 1.7f , 1.3f, 1.5f };
	public string[] AspectNames = new string[] { "16:10", "16:9", "4:3", "3:2" };

	#endregion

	/// <summary>
	/// Applies the dimensions that belong to the current aspect ratio of the camera.
	/// </summary>
	[ContextMenu("Execute")]
	void Start()
	{
		// ContextMenu lets Start run from the inspector, and ExecuteInEditMode also runs it in the
		// editor.
		Apply ();
	} //Start

	private void Apply() {
		if (Widget == null)
			Widget = GetComponent<UIWidget> ();

		if (Camera == null) {
			Camera = Camera.main;
		} //if

		if (Widget == null || Dimensions == null || Camera == null || Aspects == null || Aspects.Length != Dimensions.Length)
			return;

		// The ratio is truncated to one decimal: 1920x1080 gives 1.7 (16:9), and 1024x768 gives
		// 1.3 (4:3).
		float width = (int)(System.Convert.ToSingle((float)Camera.pixelWidth / (float)Camera.pixelHeight) * 10f) / 10f;

		for(var i = 0; i < Aspects.Length; ++i)
		{
			// If no aspect matches, the widget keeps its current size.
			if(Mathf.Approximately(width, Aspects[i]))
			{
				Widget.width = (int)Dimensions[i].x;
				Widget.height = (int)Dimensions[i].y;
			}
		}
	} //Apply
}
