/*
 * Same role as LodLevelBuilder for the detailed mesh. It uses a clone of child 0's MeshFilter,
 * shaped by Lod0Builder at the terrain's PalyaScale, as the template for Place.
 */
using System;
using UnityEngine;

class LodLevelBuilder2 : IDisposable
{
    private MeshFilter _prefab;

    private Lod0Builder _lod0;
    
    public LodLevelBuilder2(Transform lowPolyPrefab)
    {
		// Lod0Builder edits a clone, so the prefab's own mesh is left unchanged.
		_prefab = Utils.Instantiate(lowPolyPrefab.GetChild(0).GetComponent<MeshFilter>());
        _lod0 = new Lod0Builder(_prefab, TerrainManager.Current.PalyaScale);
    }
    
    public MeshRenderer Place(TrackPosition first, TrackPosition last)
    {
        var filter = Utils.Instantiate(_prefab, first.Position, Quaternion.identity);
        _lod0.Apply(filter.mesh, first, last);
        
        return filter.gameObject.GetComponent<MeshRenderer>();
    }
    
    public void Dispose()
    {
        GameObject.Destroy(_prefab.gameObject);
    }
}
