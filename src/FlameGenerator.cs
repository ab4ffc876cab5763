/*
 * Builds a tube mesh of rings along the z axis, shares it with every Engines filter, and reshapes
 * the ring radii from a scrolling history of input values. Start must run first, since it creates
 * the ring directions, the vertex array, the triangles and a queue holding Segments copies of
 * MaxValue. Each AddNewValue call shifts that queue, rewrites every ring through SetRadius, then
 * pushes the vertices and UVs to the mesh with Commit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FlameGenerator : MonoBehaviour
{
    public int Segments;
    public int Sides;
    public float SegmentLength;
    public float Multiplier;
    public AnimationCurve Curve;
    public float MinValue;
    public float MaxValue;

    private Vector3[] _vertices;
    private Vector2[] _uvs;
    /// <summary>
    /// Circle directions already scaled by Multiplier, one per side; a ring vertex is one of these
    /// times the ring's radius value.
    /// </summary>
    private Vector2[] _angles;
    private Mesh _mesh;
    private float[] _values;
    public MeshFilter[] Engines;

    public float firstValue;

    public float newValuesBoost;


    public Queue<float> storedValues = new Queue<float>();

    void Start()
    {
        _angles = new Vector2[Sides];
        
        // Dividing by Sides - 1 makes the last point repeat the first, closing the ring at a seam:
        // with Sides = 5 the angles are 0, π/2, π, 3π/2 and 2π.
        float angleDelta = 2 * Mathf.PI / (Sides - 1);

        for (int i = 0; i < Sides; i++)
        {
            var angle = i * angleDelta;
            var x = Multiplier * Mathf.Cos(angle);
            var y = Multiplier * Mathf.Sin(angle);
            _angles[i] = new Vector2(x, y);
        }

        _values = new float[Segments];
        for (int i = 0; i < _values.Length; i++)
        {
            _values[i] = Multiplier;
        }

        _vertices = new Vector3[Segments * Sides + 1];
        _uvs = new Vector2[_vertices.Length];        
        
        int[] triangles = new int[Sides * Segments * 6];

        int tPosition = 0;
        int vPosition = 0;

        for (int i = 0; i < Segments; i++)
        {
            for (int j = 0; j < Sides; j++)
            {
                _vertices[vPosition++] = new Vector3(_angles[j].x, _angles[j].y, SegmentLength * i);

                // Ring 0 has no ring behind it, so the quads joining ring i to ring i - 1 start at
                // i = 1.
                if (0 < i)
                {
                    triangles[tPosition++] = (vPosition - 1);
                    triangles[tPosition++] = (vPosition - 1 - Sides);
                    triangles[tPosition++] = (vPosition - Sides);

                    triangles[tPosition++] = (vPosition);
                    triangles[tPosition++] = (vPosition - 1);
                    triangles[tPosition++] = (vPosition - Sides);
                }
            }
        }

        _mesh = new Mesh();
        _mesh.vertices = _vertices;
        _mesh.triangles = triangles;
        _mesh.RecalculateBounds();
        _mesh.RecalculateNormals();

        foreach (var item in Engines)
        {
            item.sharedMesh = _mesh;
        }


        

        for (int i = 0; i < Segments; i++)
        {
            storedValues.Enqueue(MaxValue);
        }
    }

    public void AddNewValue(float newValue)
    {
        // Dropping the oldest entry keeps the queue at Segments entries.
        storedValues.Dequeue();
        storedValues.Enqueue(Mathf.Clamp(newValue * newValuesBoost, 0, MaxValue));

        int j = 0;
        // The queue runs oldest to newest, so the oldest value lands on the far ring Segments - 1
        // and the newest on ring 0, and each value moves one ring outward per call.
        foreach (var item in storedValues)
        {
            SetRadius(Segments - 1 - j, item);
            j++;
        }

        // Ring 0 is overwritten here, so a new value first shows on ring 1 on the following call.
        SetRadius(0, firstValue);

        Commit();
    }


    // FUNCTIONS
    public void SetRadius(int index, float value)
    {
        // Curve is sampled at index / Segments, for example 0.5 for ring 5 of 10, before clamping
        // to MinValue..MaxValue.
        value *= Curve.Evaluate(1.0f / Segments * index);
        value = Mathf.Clamp(value, MinValue, MaxValue);

        for (int i = 0; i < Sides; i++)
        {
            var position = index * Sides + i;
            Set(ref _vertices[position], ref _angles[i], value);
            // UV x holds the radius mapped to 0..1 between MinValue and MaxValue.
            _uvs[position] = new Vector2(Mathf.InverseLerp(MinValue, MaxValue, value), 0);
        }
        _values[index] = value * Multiplier;
    }

    private void Set(ref Vector3 v, ref Vector2 a, float radius)
    {
        v.Set(a.x * radius, a.y * radius, v.z);
    }

    public void Commit()
    {
        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
    }
}
