/*
 * Holds a row of vertices that share one rounded z key, Z. FillUV copies each vertex's original UV
 * by its mesh index.
 */
using System.Collections.Generic;
using UnityEngine;

internal class VertexRow : List<VertexProxy>
{
	public float Z;
    
	public void FillUV(Vector2[] uvs)
	{
		for (int i = 0; i < Count; i++)
		{
			this[i].UV = uvs[this[i].Index];
		}
	}

	public void FixZ()
	{
		for (int i = 0; i < Count; i++)
		{
			var newZ = this[i].Position;
			this[i].Position = newZ;
		}
	}
}
