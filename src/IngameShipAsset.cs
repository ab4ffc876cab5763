/*
 * Attaches a fresh copy of a prefab to every mount point, with zero local position and rotation
 * and unit scale, so each copy sits exactly on its mount.
 */
using UnityEngine;

public class IngameShipAsset : MonoBehaviour
{
	public Transform[] AddonPlaces;

	public void PlaceObject(GameObject prefab)
	{
		foreach (var addonTransform in AddonPlaces)
		{
			var root = (GameObject)Instantiate(prefab);

			var rootTransform = root.transform;
			rootTransform.parent = addonTransform;
			rootTransform.localPosition = Vector3.zero;
			rootTransform.localEulerAngles = Vector3.zero;
			rootTransform.localScale = Vector3.one;
		}
	}
}
