/*
 * Builds the gate rings of a track. MakeRings first makes a hidden template: one LOD ring mesh for
 * each SegmentCount entry, plus a detailed ring. It then clones that template at every gate index.
 * Gates are handed to the LOD groups in order, each group taking those up to its LastIndex, and
 * the template is destroyed at the end.
 */
using System.Collections.Generic;
using UnityEngine;

class RingMaker : MonoBehaviour
{
    public static RingMaker Current;

    public int[] SegmentCount;
    public float RingRadius;
    public float RingWidth;
    public Material LodMaterial;
    public int DetailedRingSegmentCount;
    public Material DetailedMaterial;

    public void MakeRings(PalyaData trackInfo)
    {
        GameObject group = new GameObject("ring root");
        Transform groupTransform = group.transform;

        GameObject prelodnode = new GameObject();
        Transform prelodtransform = prelodnode.transform;
        // The template holds the LOD meshes as inactive children, so every clone starts with them
        // hidden.
        AdvancedLodItemAccessary prelod = prelodnode.AddComponent<AdvancedLodItemAccessary>();
        prelod.Objs = new GameObject[SegmentCount.Length];
        GameObject prefab = new GameObject();
        MeshRenderer renderer = prefab.AddComponent<MeshRenderer>();
        MeshFilter filter = prefab.AddComponent<MeshFilter>();
        renderer.sharedMaterial = LodMaterial;

        for (int i = 0; i < SegmentCount.Length; i++)
        {
            int j = SegmentCount[i];
            // A non-positive segment count leaves that LOD slot null instead of building a mesh.
            if (j <= 0)
                continue;
            GameObject meshInst = Utils.Instantiate<GameObject>(prefab);
            meshInst.GetComponent<MeshFilter>().sharedMesh = GateMesh(j);
            meshInst.transform.parent = prelodtransform;
            prelod.Objs[i] = meshInst;
            meshInst.SetActive(false);
        }

        GameObject detailed = Utils.Instantiate<GameObject>(prefab);
        detailed.GetComponent<MeshRenderer>().sharedMaterial = DetailedMaterial;
        detailed.GetComponent<MeshFilter>().sharedMesh = GateMesh(DetailedRingSegmentCount);
        detailed.transform.parent = prelodtransform;
        prelod.DetailedMesh = detailed;
        detailed.SetActive(false);

        float scale = TerrainManager.Current.PalyaScale;
        int ringCounter = 0;
        for (int i = 0; i < AdvancedLodGroup.Current.LodGroups.Count; i++)
        {
            AdvancedLodItem Group = AdvancedLodGroup.Current.LodGroups[i];
            List<AdvancedLodItemAccessary> LodTemp = new List<AdvancedLodItemAccessary>();
            // ringCounter carries over between groups, so Gates must be in ascending order. Each
            // gate goes to the first group whose LastIndex is at or above it. For example, with
            // gates 5 and 12 and LastIndex values 10 and 20, gate 5 goes to group 0 and gate 12 to
            // group 1.
            for (; trackInfo.Gates.Length > ringCounter && Group.LastIndex >= trackInfo.Gates[ringCounter]; ringCounter++)
            {
                Transform inst = Utils.Instantiate<Transform>(prelodtransform, trackInfo.Index2PositionSnap(trackInfo.Gates[ringCounter]), trackInfo.Index2RotationSnap(trackInfo.Gates[ringCounter]));
                inst.localScale = new Vector3(scale, scale, scale);
                // Each clone is named after its gate's order and keeps its track index for LOD
                // handling.
                inst.name = ringCounter.ToString();
                inst.parent = groupTransform;
                var temp = inst.GetComponent<AdvancedLodItemAccessary>();
                temp.Index = trackInfo.Gates[ringCounter];
                LodTemp.Add(temp);
            }
            // Each group receives its gates, possibly an empty array, in a single call.
            Group.ProcessAccessaries(LodTemp.ToArray(), 0);
        }

        // Only the template is destroyed; the clones are already parented under the ring root.
        Destroy(prelodnode);
    }

    /// <summary>
    /// Builds a flat ring with two vertices per side, one at RingRadius and one at
    /// RingRadius+RingWidth, and six indices per side. The u coordinate is 0 on the inner edge and
    /// 1 on the outer edge.
    /// </summary>
    private Mesh GateMesh(int sides)
    {
        Mesh ring = new Mesh();
        Vector3[] vecs = new Vector3[sides * 2];
        Vector2[] uvs = new Vector2[vecs.Length];
        int[] indices = new int[vecs.Length * 3];
        float sliceSize = 6.2831855f / sides;

        int triangleCounter = 0;
        int vertexCounter = 0;
        for (int i = 0; i < sides; i++)
        {
            int c = vertexCounter;
            uvs[vertexCounter] = new Vector2(0, 0);
            vecs[vertexCounter++] = MathUtils.Circle(RingRadius, i * sliceSize);
            uvs[vertexCounter] = new Vector2(1, 0);
            vecs[vertexCounter++] = MathUtils.Circle(RingRadius + RingWidth, i * sliceSize);

            // The modulo wraps the last quad back to the first pair. With sides = 4 there are 8
            // vertices, and the last side (c = 6) gives the triangles 0,7,6 and 0,1,7, closing the
            // ring.
            indices[triangleCounter++] = (c + 2) % vecs.Length;
            indices[triangleCounter++] = (c + 1) % vecs.Length;
            indices[triangleCounter++] = (c) % vecs.Length;

            indices[triangleCounter++] = (c + 2) % vecs.Length;
            indices[triangleCounter++] = (c + 3) % vecs.Length;
            indices[triangleCounter++] = (c + 1) % vecs.Length;
        }

        ring.vertices = vecs;
        ring.uv = uvs;
        ring.triangles = indices;
        ring.Optimize();
        ring.RecalculateBounds();
        
        return ring;
    }

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }
}
