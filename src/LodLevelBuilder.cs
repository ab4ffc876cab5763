/*
 * Owns a hidden template GameObject whose mesh comes from Lod1Builder and whose materials are
 * copied from child 1 of the low-poly prefab. Place clones the template at a track position and
 * reshapes the clone's mesh, and Dispose destroys the template.
 */
using System;
using UnityEngine;

internal class LodLevelBuilder : IDisposable
{
    private MeshFilter _prefab;
    
    private Lod1Builder _lod1;
    
    public LodLevelBuilder(Transform lowPolyPrefab)
    {
        var obj = new GameObject("LodTrack", typeof(MeshFilter), typeof(MeshRenderer));
        obj.GetComponent<MeshRenderer>().sharedMaterials = lowPolyPrefab.GetChild(1).GetComponent<MeshRenderer>().sharedMaterials;
        
        _prefab = obj.GetComponent<MeshFilter>();
        
        _lod1 = new Lod1Builder(_prefab);
    }
    
    public MeshRenderer Place(TrackPosition first, TrackPosition last)
    {
        // Using Instantiate to save the original configuration of MeshFilter
        var filter = Utils.Instantiate(_prefab, first.Position, Quaternion.identity);
        // Reading filter.mesh gives the clone its own mesh copy, so reshaping it leaves the
        // template and other clones unchanged.
        _lod1.Apply(filter.mesh, first, last);
        
        return filter.gameObject.GetComponent<MeshRenderer>();
    }
    
    public void Dispose()
    {
        GameObject.Destroy(_prefab.gameObject);
    }
}
