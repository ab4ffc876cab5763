/*
 * Groups a mesh's vertices into rows by their rounded z, keeping the rows sorted by Z, and then
 * bends the mesh along track samples. Each row is placed on one sample and offset by its vertices'
 * local x and y, and its UVs come from the sample's distance. Generate spaces rows by accumulated
 * speed, and Transform writes the result into a mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extensions;
using UnityEngine;

internal class VertexMapping : List<VertexRow>
{
    #region Fields

    public int VertexPerRow;
    public int VertexCount;

    private Vector3[] _vertices;
    private Vector2[] _uvs;
    private bool[] _skipUv;
    
    private PalyaData _data;


    public Vector3[] MeshVertices;
    public Vector2[] MeshUVs;

	#endregion

    #region Constuctors

	public VertexMapping(Mesh mesh, PalyaData data = null, float scale = 1f, int rounding = 0, bool[] skipUv = null)
	{
		var uvs = mesh.uv;
		var vertices = mesh.vertices;

		MeshVertices = vertices;
		MeshUVs = uvs;

		for (int i = 0; i < vertices.Length; i++)
		{
			var vert = vertices[i];
			var proxy = new VertexProxy
						{
							Position = vert,
							Index = i,
						};

			// try to find a row with the specified forward distance
			var rowIndex = Utils.BinarySearch(this, x => ((float)Math.Round(vert.z, rounding)).CompareTo(x.Z));
			// A negative result is the complement of the sorted insertion point, so inserting at
			// ~rowIndex keeps the rows in Z order.
			if (rowIndex < 0)
			{
				var row = new VertexRow();
				row.Add(proxy);
				row.Z = (float)Math.Round(vert.z, rounding);
				Insert(~rowIndex, row);
			}
			else
			{
				this[rowIndex].Add(proxy);
			}
		}

		// Taken from the first row; a mesh with no vertices has no row 0 and throws here.
		VertexPerRow = this[0].Count;
		VertexCount = mesh.vertexCount;
        
		foreach (var vertexRow in this)
		{
			vertexRow.FillUV(uvs);
			vertexRow.FixZ();
		}

		_vertices = new Vector3[mesh.vertexCount];
		_uvs = new Vector2[mesh.vertexCount];

		_data = data;
		_skipUv = skipUv ?? new bool[_uvs.Length];
    }
    #endregion

    #region Methods

    public void Transform(Mesh mesh, ref int index)
	{
		Generate(ref index, _vertices, _uvs);
		mesh.vertices = _vertices;
		mesh.uv = _uvs;

        mesh.RecalculateBounds();
	}

	/// <summary>
	/// Row 0 always takes the sample at index. After that, Speed is summed sample by sample, and
	/// the next row takes the sample at which the sum reaches MinSegmentDistance; with a minimum of
	/// 2, speeds of 1 and a start of 10, the rows get samples 10, 12 and 14. index ends on the last
	/// row's sample, and the result is false if the data ran out.
	/// </summary>
	public bool Generate(ref int index, Vector3[] vertices, Vector2[] uv)
	{
        // Vertices are made relative to the starting sample's position; this needs the data passed
        // to the constructor.
        var offset = _data[index].Position;

		var reached = false;
		
		var rowDistance = 0.0f;
		var desiredRowDistance = TerrainManager.Current.MinSegmentDistance;
		
		var r = 0;
        while (r < Count)
        {
            // Past the end of the data, every remaining row is placed on the last sample.
            if (_data.Count <= index)
            {
                reached = true;
                index -= 1;
                SetRow(this[r++], _data[index++], vertices, uv, offset);
                continue;
            }

            rowDistance += _data[index].Speed;

            if (desiredRowDistance <= rowDistance || r == 0)
            {
                SetRow(this[r++], _data[index], vertices, uv, offset);
                rowDistance = 0;
            }

            index++;
        }
        index -= 1;

        
		return !reached;
	}
    
    public void SetRow(int rowIndex, TrackPosition basis, Vector3[] vertices, Vector2[] uvs, Vector3 offset)
    {
        SetRow(this[rowIndex], basis, vertices, uvs, offset);
    }

	public void SetRow(VertexRow row, TrackPosition basis, Vector3[] vertices, Vector2[] uvs, Vector3 offset)
	{
        // V wraps every 1000 distance units. U is 0 for vertices left of centre (negative x) and 1
        // otherwise. Vertices flagged in _skipUv keep their mesh UV, and a null uvs array is left
        // untouched.
        var distance = basis.Distance % 1000;
        for (int i = 0; i < row.Count; i++)
        {
            var localProxyPos = row[i].Position;
            var newPos = basis.ToPosition(localProxyPos.x, localProxyPos.y) - offset;

            vertices[row[i].Index] = newPos;

            vertices[row[i].Index] = basis.Position + (basis.Rotation * new Vector3(localProxyPos.x, localProxyPos.y)) - offset;
            
            var index = row[i].Index;
            if (uvs != null)
            {
                if (!_skipUv[index])
                {
                    uvs[index] = new Vector2(localProxyPos.x < 0 ? 0 : 1, distance);
                }
                else
                     uvs[index] = row[i].UV;
            }
        }
	}
    #endregion
}
