using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One piece of a track LOD tree (see AdvancedLodGroup): its mesh, its halves one level finer
/// (none at the finest level) and the gates along it.
/// </summary>
internal class AdvancedLodItem : MonoBehaviour
{
	/// <summary>
	/// Hide the mesh, and the gates, while this piece is the one shown (TerrainManager, around
	/// a collision).
	/// </summary>
	public bool Hide, HideRing;
	public AdvancedLodItem InnerLod1, InnerLod2;
	/// <summary>
	/// Course index where the piece ends; InnerLod1 ends where InnerLod2 begins.
	/// </summary>
	public int LastIndex;

	internal float Distance;
	internal Vector3 Mid;
	/// <summary>
	/// High-poly segments starting on this (finest) piece.
	/// </summary>
	internal int HighPolyCount;

	AdvancedLodItemAccessary[] _gates = new AdvancedLodItemAccessary[0];
	int _gateLevel;
	MeshRenderer _renderer;
	bool _meshShown = true, _innerShown = true;

	/// <summary>
	/// Takes the gates along this piece, shown with their ring of the given level (an index into
	/// Objs), and passes each on to the half it lies on, one level finer.
	/// </summary>
	public void ProcessAccessaries(AdvancedLodItemAccessary[] gates, int level)
	{
		_gates = gates;
		_gateLevel = level;
		if (InnerLod1 == null) {
			return;
		}
		var first = new List<AdvancedLodItemAccessary>();
		var second = new List<AdvancedLodItemAccessary>();
		foreach (var gate in gates) {
			(gate.Index <= InnerLod1.LastIndex || InnerLod2 == null ? first : second).Add(gate);
		}
		InnerLod1.ProcessAccessaries(first.ToArray(), level + 1);
		if (InnerLod2 != null) {
			InnerLod2.ProcessAccessaries(second.ToArray(), level + 1);
		}
	}

	/// <summary>
	/// Within Distance of the viewer the halves decide for themselves; otherwise this piece shows
	/// and all below it hide. A finest piece shows its gates detailed within its Distance.
	/// </summary>
	internal void UpdateLod(Vector3 viewer)
	{
		var near = MathUtils.SqrDistance(viewer, Mid) < Distance;
		if (near && InnerLod1 != null) {
			SetMesh(false);
			_innerShown = true;
			InnerLod1.UpdateLod(viewer);
			if (InnerLod2 != null) {
				InnerLod2.UpdateLod(viewer);
			}
			return;
		}
		SetMesh(!Hide && HighPolyCount <= 0);
		foreach (var gate in _gates) {
			gate.Show(HideRing ? null : near ? gate.DetailedMesh : gate.Ring(_gateLevel));
		}
		HideInner();
	}

	void HideInner()
	{
		if (!_innerShown) {
			return;
		}
		_innerShown = false;
		foreach (var inner in new[] { InnerLod1, InnerLod2 }) {
			if (inner != null) {
				inner.SetMesh(false);
				inner.HideInner();
			}
		}
	}

	void SetMesh(bool shown)
	{
		if (shown == _meshShown) {
			return;
		}
		_meshShown = shown;
		if (_renderer == null) {
			_renderer = GetComponent<MeshRenderer>();
		}
		_renderer.enabled = shown;
	}
}
