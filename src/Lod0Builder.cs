/*
 * Prepares a detailed track mesh once in the constructor. For each placement it then rewrites the
 * mesh's vertex positions and UVs from two track positions through a VertexMapping, and marks
 * skirt vertices by their height band.
 */
using UnityEngine;

internal class Lod0Builder
{
    private VertexMapping _mapping;
    private Vector3[] _vertexBuffer;
    
    // texture coordinates buffer
    private Vector2[] _uvBuffer;
    
    // mesh triangle indices
    private int[] _skirtIndices;
    
    public Lod0Builder(MeshFilter filter, float scale)
    {
        Mesh mesh = filter.mesh;

        TerrainManager.FixMesh(mesh, true);
        // A temporary mapping at the given scale, used only to read the height of vertex [0][11]
        // for FixHighMesh.
        var lowMapping = new VertexMapping(mesh, null, scale, 0);

        TerrainManager.FixHighMesh(mesh, lowMapping[0][11].Position.y, 0.0f, 50.0f);
        TerrainManager.ColorizeSkirt(mesh, 2.9f, 3.1f);
        
        _mapping = new VertexMapping(mesh);
        
        _vertexBuffer = new Vector3[_mapping.VertexCount];
        _uvBuffer = new Vector2[_mapping.VertexCount];
        // Indices of submesh 0; only the vertices they reference get their UVs overridden below.
        _skirtIndices = mesh.GetIndices(0);
    }
    
    public void Apply(Mesh mesh, TrackPosition first, TrackPosition last)
    {
        var firstPos = first.Position;
        
        // Both rows are laid out relative to first's position, so callers place the clone there.
        _mapping.SetRow(0, first, _vertexBuffer, _uvBuffer, firstPos);
        _mapping.SetRow(1, last, _vertexBuffer, _uvBuffer, firstPos);       

        for(int i = 0; i < _skirtIndices.Length; i++)
        {
            var index = _skirtIndices[i];
            
            // The 2.9–3.1 band matches the arguments given to ColorizeSkirt; vertices inside it
            // get u = 1 and all the others get u = 0.
            if((_mapping.MeshVertices[index].y > 3.1f) || (_mapping.MeshVertices[index].y < 2.9f))
            {
                _uvBuffer[index] = new Vector2(0, 0);
                continue;
            }

            // ^part of the skirt which is red at lowest texture
            _uvBuffer[index] = new Vector2(1, 0);
        }
        
        // The buffers are reused and rewritten by every Apply; Unity copies arrays assigned to a
        // mesh.
        mesh.uv = _uvBuffer;
        mesh.vertices = _vertexBuffer;
        mesh.RecalculateBounds();
    }
}
