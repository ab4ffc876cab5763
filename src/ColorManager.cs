using UnityEngine;

/// <summary>
/// Wrapper for meshes and colors
/// </summary>
public class ColoredMesh
{
    private Color32[] _colors;
    public readonly Mesh Mesh;
    protected readonly int ColorCount;

    public ColoredMesh(Mesh mesh)
    {
        Mesh = Utils.Instantiate<Mesh>(mesh);
        _colors = new Color32[mesh.vertexCount];
        // The buffer has one colour per source vertex, so SetColor indices must stay below
        // ColorCount.
        ColorCount = _colors.Length;
    }

    /// <summary>
    /// Simple method that set's the color!
    /// </summary>
    /// <param name="index">the lucky child to set</param>
    /// <param name="color">what to set the color</param>
    protected void SetColor(int index, Color32 color)
    {
        _colors[index] = color;
    }

    /// <summary>
    /// This method commits the changes and updates mesh.
    /// </summary>
    protected void Commit()
    {
        // Colours reach the mesh only here, as a whole array, so set every index before
        // committing.
        Mesh.colors32 = _colors;
    }
}

/// <summary>
/// Special mesh coloring to create a gradient on cube
/// </summary>
public class GradientCubeMesh : ColoredMesh
{
    private float _lowest;
    private float _highest;
    private ColoredMesh _mesh;
    private readonly float[] _lerpValues;

    public GradientCubeMesh(Mesh mesh) : base(mesh)
    {
        var vertices = Mesh.vertices;
        _lerpValues = new float[vertices.Length];

        for (var i = 0; i < vertices.Length; i++)
        {
            if (vertices[i].y > _highest)
            {
                _highest = vertices[i].y + 0.01f;
            }
            else if (vertices[i].y < _lowest)
            {
                _lowest = vertices[i].y - 0.01f;
            }
        }

        for (var i = 0; i < _lerpValues.Length; i++)
        {
            // 0 at _lowest and 1 at _highest. For example, a range of -0.51 to 0.51 with y = 0
            // gives 0.5.
            _lerpValues[i] = Mathf.InverseLerp(_lowest, _highest, vertices[i].y);
        }
    }

    /// <summary>
    /// Sets the Color of this gradient mesh
    /// </summary>
    /// <param name="top">the topleft color</param>
    /// <param name="bottom">the bottomright color</param>
    public void SetColor(Color32 top, Color32 bottom)
    {
        for (var i = 0; i < ColorCount; i++)
        {
            // Each vertex is blended by its height, so bottom colours the lower faces and top the
            // upper ones.
            base.SetColor(i, Color32.Lerp(bottom, top, _lerpValues[i]));
        }

        Commit();
    }
}

/// <summary>
/// Holds a mesh that can be colored.
/// </summary>
public class ColoredCubeMesh : ColoredMesh
{
    public ColoredCubeMesh(Mesh mesh) : base(mesh)
    {
    }

    /// <summary>
    /// Sets the color of the mesh.
    /// </summary>
    /// <param name="color">The Color!</param>
    public void SetColor(Color32 color)
    {
        for (var i = 0; i < ColorCount; i++)
        {
            SetColor(i, color);
        }

        Commit();
    }
}
