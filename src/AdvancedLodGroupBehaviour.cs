using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The LOD trees of the low-poly track (TerrainManager builds them through AddTrack). Each root
/// covers a run of segments and splits into two halves per level; the piece drawn on each branch is
/// the coarsest one the ship is not within the distance of. The finest pieces under the high-poly
/// segments in place are not drawn, as those draw that stretch. Updated every frame after the ship
/// has moved.
/// </summary>
internal class AdvancedLodGroup : MonoBehaviour
{
	public static AdvancedLodGroup Current;

	/// <summary>
	/// The roots, in track order.
	/// </summary>
	public List<AdvancedLodItem> LodGroups = new List<AdvancedLodItem>();

	// Course indices of the high-poly segments in place, oldest first.
	readonly Queue<int> _highPoly = new Queue<int>();

	void Awake()
	{
		Current = this;
	}

	void OnDestroy()
	{
		Current = null;
	}

	void LateUpdate()
	{
		UpdateLodGroups();
	}

	/// <summary>
	/// Puts a piece of the given level on obj (its mesh between course indices iStart and iEnd, its
	/// centre mid). distance is squared, like TerrainManager.LodDistances: nearer than that, the
	/// piece gives way to its halves.
	/// </summary>
	public AdvancedLodItem AddTrack(GameObject obj, int depth, float distance, Vector3 mid, int iStart, int iEnd, bool root)
	{
		var item = obj.AddComponent<AdvancedLodItem>();
		item.Distance = distance;
		item.Mid = mid;
		item.LastIndex = iEnd;
		if (root) {
			LodGroups.Add(item);
		}
		return item;
	}

	/// <summary>
	/// A high-poly segment now starts at course index; with recycled, it is the oldest one moved
	/// there, so the stretch it left is drawn low-poly again.
	/// </summary>
	public void NewHighPolyTrack(int index, bool recycled)
	{
		if (recycled && 0 < _highPoly.Count) {
			Cover(_highPoly.Dequeue(), -1);
		}
		_highPoly.Enqueue(index);
		Cover(index, 1);
	}

	void Cover(int index, int change)
	{
		var item = LodGroups.Find(g => index <= g.LastIndex);
		while (item != null && item.InnerLod1 != null) {
			item = index <= item.InnerLod1.LastIndex || item.InnerLod2 == null ? item.InnerLod1 : item.InnerLod2;
		}
		if (item != null) {
			item.HighPolyCount += change;
		}
	}

	/// <summary>
	/// Chooses the pieces and gates to show for the ship's position.
	/// </summary>
	public void UpdateLodGroups()
	{
		var viewer = Ship.Current != null ? Ship.Current.transform.position
			: MusicData.Current != null && MusicData.Current.Palya != null ? MusicData.Current.Palya[0].Position : Vector3.zero;
		for (var i = 0; i < LodGroups.Count; i++) {
			LodGroups[i].UpdateLod(viewer);
		}
	}
}
