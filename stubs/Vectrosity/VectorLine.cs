// Stand-in for Vectrosity's VectorLine (global, as src uses it without a using): keeps the line's points and settings on a GameObject.
using UnityEngine;

public enum LineType
{
	Continuous,
	Discrete
}

public enum Joins
{
	Weld,
	None
}

public class VectorLine
{
	public Vector2[] points2;
	public Vector3[] points3;
	public Material material;
	public float lineWidth;
	public LineType lineType;
	public Joins joins;
	public GameObject vectorObject;

	public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
		: this(name, material, width, lineType, joins)
	{
		points2 = points;
	}

	public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
		: this(name, material, width, lineType, joins)
	{
		points3 = points;
	}

	VectorLine(string name, Material material, float width, LineType lineType, Joins joins)
	{
		this.material = material;
		lineWidth = width;
		this.lineType = lineType;
		this.joins = joins;
		vectorObject = new GameObject(name);
	}

	/// <summary>
	/// Draw and Draw3D do nothing in this stub, while Vectrosity builds and updates the line's mesh
	/// when they are called.
	/// </summary>
	public void Draw()
	{
	}

	public void Draw3D(Transform transform)
	{
	}
}
