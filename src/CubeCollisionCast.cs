/*
 * Uses the addon when DobozManager previews a cube pickup, but only for Jo cubes if AllowGoodCubes
 * is set or Gonosz cubes if AllowBadCubes is set.
 */
using UnityEngine;

public class CubeCollisionCast : AddonCaster
{
	public bool AllowGoodCubes;

	public bool AllowBadCubes;

	void Start()
	{
		DobozManager.Current.PreviewCubePickup += HandlePreviewCubePickup;
	}

	void HandlePreviewCubePickup(object sender, CubePickupEventArgs e)
	{
		if (AllowGoodCubes && e.Cube.DobozData.Type == KockaType.Jo || AllowBadCubes && e.Cube.DobozData.Type == KockaType.Gonosz)
		{
			UseAddon(e);
		}
	}
}
