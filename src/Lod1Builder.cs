/*
 * Builds a six-vertex wedge mesh for the far level of detail and assigns it to the given filter.
 * For each placement it moves the wedge's two vertex rows to the given track positions through a
 * VertexMapping. The UVs are set once at construction and never changed.
 */
using UnityEngine;

internal class Lod1Builder
{
    private VertexMapping _mapping;
    private Vector3[] _vertexBuffer;
    
    public Lod1Builder(MeshFilter filter)
    {
        // Wedge 50 units wide at the top and reaching 240 units down.
        Mesh lodMesh = Lod2Track(240, 50);
        filter.sharedMesh = lodMesh;
        _mapping = new VertexMapping(lodMesh);
        _vertexBuffer = new Vector3[_mapping.VertexCount];
    }
    
    public void Apply(Mesh mesh, TrackPosition first, TrackPosition last)
    {
        // A null UV buffer leaves the mesh's UVs untouched; only positions change.
        _mapping.SetRow(0, first, _vertexBuffer, null, first.Position);
        _mapping.SetRow(1, last, _vertexBuffer, null, first.Position);
        
        mesh.vertices = _vertexBuffer;
        mesh.RecalculateBounds();
    }
    
    private static Mesh Lod2Track(float height, float width)
    {
        var mesh = new Mesh();

	    var vertices = new Vector3[6];
	    var uvs = new Vector2[6];
		int[] tris = new int[18];

	    // Vertex pairs share x and y and differ only in z (1 or 0): two top corners at y 0, and
	    // one apex at -height.
	    vertices[0] = new Vector3(-width / 2, 0, 1);
	    vertices[1] = new Vector3(-width / 2, 0, 0);
	    vertices[2] = new Vector3( width / 2, 0, 1);
	    vertices[3] = new Vector3( width / 2, 0, 0);
	    vertices[4] = new Vector3( 0,        -height, 1);
	    vertices[5] = new Vector3( 0,        -height, 0);
	    
	    // The top vertices get u = 1 and the apex gets u = 0, so the texture runs down each side
	    // face.
	    uvs[0] = new Vector2(1.0f, 0.0f);
	    uvs[1] = new Vector2(1.0f, 0.0f);
	    uvs[2] = new Vector2(1.0f, 0.0f);
	    uvs[3] = new Vector2(1.0f, 0.0f);
	    uvs[4] = new Vector2(0.0f, 0.0f);
	    uvs[5] = new Vector2(0.0f, 0.0f);
	    
	    // Six triangles: two for the flat top and two for each sloping side; the ends are left
	    // open.
	    tris = new int[]
	    {
	    	2, 1, 0,
	    	3, 1, 2,
	    	
	    	0, 1, 4,
	    	4, 1, 5,
	    	
	    	3, 4, 5,
	    	3, 2, 4
	    };
	    
	    mesh.vertices = vertices;
	    mesh.uv = uvs;
	    mesh.triangles = tris;
	    mesh.Optimize();
	    
	    return mesh;
    }
}
