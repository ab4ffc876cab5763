/*
 * Splits the track points in Palya into segments and records where each segment starts and the
 * bounds of those start points. It also holds a template whose child 0 (detailed) and child 1
 * (far) meshes Generate reshapes through Lod0Builder and Lod1Builder for each clone.
 * SegmentsAhead, SegmentLength and Palya must be set before Initialize, which sizes the
 * collections, and Initialize must run before Build, which appends to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqHack;

using UnityEngine;

using Object = UnityEngine.Object;

class LowPolyBuilder : IDisposable
{
    private Transform _prefab;
    
    private Lod0Builder _lod0;
    private Lod1Builder _lod1;
    
    /// <summary>
    /// Capacity hint for HiddenQueue.
    /// </summary>
    public int SegmentsAhead;
    /// <summary>
    /// Number of sampled points per segment, not raw track points; see Build.
    /// </summary>
    public int SegmentLength;
    
    public PalyaData Palya;
    
    public BestList<int> SegmentIndices;
    
    public BestList<GameObject> Segments;
    
    public Queue<GameObject> HiddenQueue;
    
    public Queue<Transform> LowSegmentQueue;
    
    public BestList<DumbSegmentWrapper> Wrappers;
    
    /// Bounds of track
    public Vector3 BoundsMin, BoundsMax;

    public LowPolyBuilder(float scale, Transform prefab)
    {
        _prefab = Utils.Instantiate(prefab);
		_prefab.localRotation = Quaternion.identity;

        MeshFilter lod0Filter = _prefab.GetChild(0).GetComponent<MeshFilter>();
        MeshFilter lod1Filter = _prefab.GetChild(1).GetComponent<MeshFilter>();
        
        _lod0 = new Lod0Builder(lod0Filter, scale);
        _lod1 = new Lod1Builder(lod1Filter);
    }

    public void Initialize()
    {
        SegmentIndices = new BestList<int>();
        Segments = new BestList<GameObject>();
        HiddenQueue = new Queue<GameObject>(SegmentsAhead);
        
        // For example, 1000 points with SegmentLength 64 give ceil(15.625) = 16.
        int segCount = Mathf.CeilToInt((float)Palya.Count / (float)SegmentLength);
        
        LowSegmentQueue = new Queue<Transform>(segCount);
        Wrappers = new BestList<DumbSegmentWrapper>(segCount);
    }
    
    public void Build(float minSegmentDistance, Transform parent)
    {
        var poss = new BestList<Vector3>(1000);

        // Start inverted so the first Min and Max calls take the first position; with fewer than
        // two points no segment is built and these extremes are stored as they are.
        var boundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var boundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        
        // i only advances inside the inner loop; the last point never starts a segment.
        for(int i = 0; i < Palya.Count - 1; )
        {
            var palyaPos = Palya[i];
            
            // Save segment's starting index
            SegmentIndices.Add(i);
            
            float distance = 0; // Segment's total length in space
            
            // The first point of a segment always counts, and later points count once the summed
            // Speed since the last counted one reaches minSegmentDistance. With speeds of 4 and a
            // minimum of 10, every third point counts.
            for(int j = 0; (j < SegmentLength) && (i < Palya.Count); i++)
            {
                float speedCurrent = Palya[i].Speed;
                distance += speedCurrent;
                
                if((minSegmentDistance <= distance) || (j == 0))
                {
                    j++;
                    distance = 0;
                }
            }
            
            // After the loop, i is one past the last counted point, so the next segment starts
            // there; the clamp keeps it within the array.
            i = Math.Min(i, Palya.Count - 1);
                        
            var palyaPos2 = Palya[i];
            
            // Placeholder, one per segment, in step with SegmentIndices.
            Segments.Add(null);
            
            var pace = palyaPos.Position;
            
            poss.Add(pace);   
            
            // Update bounds
            MathUtils.Min(ref boundMin, pace);
            MathUtils.Max(ref boundMax, pace);
        }
        
        BoundsMin = boundMin;
        BoundsMax = boundMax;
    }

    private Transform Generate(Vector3 position, TrackPosition first, TrackPosition last)
    {
        var clone = ((Transform)Utils.Instantiate(_prefab, position, Quaternion.identity));
        var lod0 = clone.GetChild(0).GetComponent<MeshFilter>();
        var lod1 = clone.GetChild(1).GetComponent<MeshFilter>();
        // Reading .mesh gives each clone its own mesh copies to reshape.
        _lod0.Apply(lod0.mesh, first, last);
        _lod1.Apply(lod1.mesh, first, last);
        
        return clone;
    }
    
    public void Dispose()
    {
        GameObject.Destroy(_prefab.gameObject);
    }
}
