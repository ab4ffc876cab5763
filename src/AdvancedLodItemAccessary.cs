using UnityEngine;

/// <summary>
/// A gate along the track: a ring for each LOD level (Objs; a null slot has none) and a detailed
/// ring for close by. At most one of them is active, as the LOD piece it lies on says.
/// </summary>
internal class AdvancedLodItemAccessary : MonoBehaviour
{
	public GameObject[] Objs;
	public GameObject DetailedMesh;
	/// <summary>
	/// Course index of the gate.
	/// </summary>
	public int Index;

	GameObject _shown;

	/// <summary>
	/// The ring of the given level; levels past the last use the last.
	/// </summary>
	internal GameObject Ring(int level)
	{
		return Objs.Length == 0 ? null : Objs[Mathf.Min(level, Objs.Length - 1)];
	}

	internal void Show(GameObject ring)
	{
		if (ring == _shown) {
			return;
		}
		if (_shown != null) {
			_shown.SetActive(false);
		}
		if (ring != null) {
			ring.SetActive(true);
		}
		_shown = ring;
	}
}
