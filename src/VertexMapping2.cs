/*
 * Groups the vertices of a template transform's instance mesh into rows by z, then places copies
 * of that template along the current track, one track sample per row. Place fills shared vertex
 * and UV buffers, instantiates the template at the first sample and writes the buffers into the
 * copy's mesh.
 */
using System;
using System.Collections.Generic;
using Extensions;
using UnityEngine;

internal class VertexMapping2 : List<VertexRow>
{
    #region Fields

    private Vector3[] _vertices;
    private Vector2[] _uvs;

	private Transform _transform;
	private PalyaData _track;

	#endregion

    #region Constuctors

	public VertexMapping2(Transform trans, float scale = 1, int rounding = 0)
	{
		var mesh = trans.GetInstanceMesh();

		var uvs = mesh.uv;
		var vertices = mesh.vertices;

	    
		for (int i = 0; i < vertices.Length; i++)
		{
			// Vertices are scaled before grouping, so the rounding and the 0.01 tolerance apply to
			// the scaled z.
			var vert = vertices[i] * scale;
			var proxy = new VertexProxy
						{
							Position = vert,
							Index = i,
						};

			// try to find a row with the specified forward distance
			var rowIndex = Utils.BinarySearch(this, x => ((float)Math.Round(vert.z, rounding)).CompareTo(x.Z));
			if (rowIndex < 0)
			{
			    var insertIndex = ~rowIndex;
			    
			    // Before a new row is opened, the vertex joins a neighbouring row whose first
			    // vertex is within 0.01 in z. So 0.499 and 0.501, which round to different keys at
			    // rounding 0, still share a row.
			    if (insertIndex > 0 && Mathf.Abs(this[insertIndex - 1][0].Position.z - vert.z) < 0.01f)
			    {
                    this[insertIndex - 1].Add(proxy);
			        continue;
			    }

                if (insertIndex < Count && Mathf.Abs(this[insertIndex][0].Position.z - vert.z) < 0.01f)
                {
                    this[insertIndex].Add(proxy);
                    continue;
                }
			    
			    var row = new VertexRow();
				row.Add(proxy);
				row.Z = (float)Math.Round(vert.z, rounding);
				Insert(insertIndex, row);
			}
			else
			{
				this[rowIndex].Add(proxy);
			}
		}

		foreach (var vertexRow in this)
		{
			vertexRow.FillUV(uvs);
			vertexRow.FixZ();
		}

		_vertices = new Vector3[mesh.vertexCount];
		_uvs = new Vector2[mesh.vertexCount];

		_transform = trans;
		// The track is read from MusicData.Current here, so it must exist when the mapping is
		// built.
		_track = MusicData.Current.Palya;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Row r takes sample index + r, with no distance test. With index 10 and 5 rows, samples 10 to
    /// 14 are used and nextIndex is 14, so the next piece starts on the shared sample.
    /// </summary>
    public Transform Place(int index, string name, out int nextIndex)
    {
        var currentUvIndex = index;
        var desiredForward = _track[index].Position;
        for (int rowIdx = 0; rowIdx < Count; rowIdx++)
        {
            SetRow(rowIdx, currentUvIndex++, desiredForward);
        }

        var go = Utils.Instantiate(_transform, desiredForward, Quaternion.identity, name);
        var mesh = go.GetInstanceMesh();

		mesh.vertices = _vertices;
		mesh.uv = _uvs;
		mesh.RecalculateBounds();

	    nextIndex = currentUvIndex - 1;
        return go;
    }
    
	private void SetRow(int rowIndex, int dataIndex, Vector3 offset)
	{
        var basis = _track[dataIndex];
	    var row = this[rowIndex];
        for (int i = 0; i < row.Count; i++)
        {
            var index = row[i].Index;
            // Gives the sample point plus Rotation * (y, x, 0) of the mesh vertex, relative to the
            // first sample. U is the track distance at that sample, and V keeps the mesh's own v.
            _vertices[index] = basis.ToPosition(row[i].Position.y, row[i].Position.x) - offset;
            _uvs[index] = new Vector2(_track.Distances[dataIndex], row[i].UV.y);
        }
	}
	#endregion

    #region Private Methods

    /// <summary>
    /// Builds an object that renders the given mesh, with one empty material slot per submesh.
    /// </summary>
    private static Transform MakeGameObject(string name, Mesh mesh, Vector3 position)
    {
        var go = new GameObject(name, typeof (MeshRenderer), typeof (MeshFilter));
        var mf = go.GetComponent<MeshFilter>();
        mf.sharedMesh = mesh;

        go.GetComponent<Renderer>().materials = new Material[mesh.subMeshCount];

        var t = go.transform;
        t.position = position;
        return t;
    }
    #endregion
}
