/*
 * Represents one mesh vertex: its position, its index into the mesh arrays and its original UV.
 */
using UnityEngine;

internal class VertexProxy
{
	public Vector3 Position;
	public int Index;
	public Vector2 UV;

    public override string ToString()
    {
        return string.Format("[#{0}: {1}]", Index, Position);
    }
}
