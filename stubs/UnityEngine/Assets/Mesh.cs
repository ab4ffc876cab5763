// Stand-in for the Unity engine's Mesh, CombineInstance and MeshFilter (geometry kept as data, no drawing).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// Arrays are replaced wholesale and never changed in place, so a memberwise clone stays independent.
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color32[] _colors32 = new Color32[0];
		int[][] _submeshes = { new int[0] };
		Bounds _bounds;

		public Mesh()
		{
			name = "";
		}

		static T[] Copy<T>(T[] a)
		{
			return a == null ? new T[0] : (T[])a.Clone();
		}

		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Color32[] colors32 { get { return Copy(_colors32); } set { _colors32 = Copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		public int subMeshCount
		{
			get { return _submeshes.Length; }
			set {
				var s = new int[Math.Max(value, 0)][];
				for (int i = 0; i < s.Length; i++) {
					s[i] = i < _submeshes.Length ? _submeshes[i] : new int[0];
				}
				_submeshes = s;
			}
		}

		// All submeshes together, like Unity's triangles getter; setting makes a single submesh.
		public int[] triangles
		{
			get {
				var all = new List<int>();
				foreach (var s in _submeshes) {
					all.AddRange(s);
				}
				return all.ToArray();
			}
			set {
				if (CheckIndices(value)) {
					_submeshes = new[] { Copy(value) };
					RecalculateBounds();
				}
			}
		}

		public int[] GetIndices(int submesh)
		{
			// A submesh index past the last one throws IndexOutOfRangeException here; Unity logs
			// an error and returns an empty array.
			return Copy(_submeshes[submesh]);
		}

		public int[] GetTriangles(int submesh)
		{
			return GetIndices(submesh);
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (!CheckIndices(triangles)) {
				return;
			}
			if (submesh >= _submeshes.Length) {
				subMeshCount = submesh + 1;
			}
			var s = (int[][])_submeshes.Clone();
			s[submesh] = Copy(triangles);
			_submeshes = s;
			RecalculateBounds();
		}

		// Like Unity: indices past the vertices are refused with an error and the mesh is left as it was.
		bool CheckIndices(int[] indices)
		{
			foreach (int i in indices ?? new int[0]) {
				if (i < 0 || i >= _vertices.Length) {
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + _vertices.Length);
					return false;
				}
			}
			return true;
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_colors32 = new Color32[0];
			_submeshes = new[] { new int[0] };
			_bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
		}

		public void RecalculateBounds()
		{
			_bounds = AssetMath.Enclose(_vertices);
		}

		// Area-weighted face normals summed at each vertex, then normalised.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			foreach (var s in _submeshes) {
				for (int i = 0; i + 2 < s.Length; i += 3) {
					Vector3 a = _vertices[s[i]], b = _vertices[s[i + 1]], c = _vertices[s[i + 2]];
					Vector3 f = AssetMath.Cross(new Vector3(b.x - a.x, b.y - a.y, b.z - a.z), new Vector3(c.x - a.x, c.y - a.y, c.z - a.z));
					for (int k = 0; k < 3; k++) {
						Vector3 v = n[s[i + k]];
						n[s[i + k]] = new Vector3(v.x + f.x, v.y + f.y, v.z + f.z);
					}
				}
			}
			for (int i = 0; i < n.Length; i++) {
				n[i] = AssetMath.Normalize(n[i]);
			}
			_normals = n;
		}

		/// <summary>
		/// Empty body: vertex and index order stay as they are; Unity's Optimize reorders them for
		/// the GPU.
		/// </summary>
		public void Optimize()
		{
		}

		public void MarkDynamic()
		{
		}

		internal Mesh Duplicate()
		{
			var m = (Mesh)MemberwiseClone();
			m.name = name + " Instance";
			return m;
		}

		// Appends the meshes, each moved by its matrix; merged into one submesh or one submesh per instance.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var verts = new List<Vector3>();
			var norms = new List<Vector3>();
			var uvs = new List<Vector2>();
			var cols = new List<Color32>();
			var subs = new List<int[]>();
			var merged = new List<int>();
			bool anyNormals = false, anyUv = false, anyColors = false;
			foreach (var ci in combine) {
				if (ci.mesh == null) {
					continue;
				}
				Mesh m = ci.mesh;
				int start = verts.Count, n = m._vertices.Length;
				for (int i = 0; i < n; i++) {
					verts.Add(useMatrices ? AssetMath.Point(ci.transform, m._vertices[i]) : m._vertices[i]);
					bool hasNormal = m._normals.Length == n;
					Vector3 nor = hasNormal ? m._normals[i] : new Vector3(0, 0, 0);
					norms.Add(hasNormal && useMatrices ? AssetMath.Normal(ci.transform, nor) : nor);
					uvs.Add(m._uv.Length == n ? m._uv[i] : new Vector2(0, 0));
					cols.Add(m._colors32.Length == n ? m._colors32[i] : new Color32 { r = 255, g = 255, b = 255, a = 255 });
				}
				anyNormals |= m._normals.Length == n && n > 0;
				anyUv |= m._uv.Length == n && n > 0;
				anyColors |= m._colors32.Length == n && n > 0;
				int[] src = m._submeshes[Math.Min(ci.subMeshIndex, m._submeshes.Length - 1)];
				var idx = new int[src.Length];
				for (int i = 0; i < src.Length; i++) {
					idx[i] = src[i] + start;
				}
				if (mergeSubMeshes) {
					merged.AddRange(idx);
				} else {
					subs.Add(idx);
				}
			}
			_vertices = verts.ToArray();
			_normals = anyNormals ? norms.ToArray() : new Vector3[0];
			_uv = anyUv ? uvs.ToArray() : new Vector2[0];
			_colors32 = anyColors ? cols.ToArray() : new Color32[0];
			_submeshes = mergeSubMeshes ? new[] { merged.ToArray() } : subs.Count > 0 ? subs.ToArray() : new[] { new int[0] };
			RecalculateBounds();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		// Which meshes are a filter's own instance; kept outside the component so a cloned filter owns none.
		static readonly ConditionalWeakTable<Mesh, MeshFilter> Owners = new ConditionalWeakTable<Mesh, MeshFilter>();

		public Mesh sharedMesh;

		public Mesh mesh
		{
			get {
				MeshFilter owner;
				if (sharedMesh != null && Owners.TryGetValue(sharedMesh, out owner) && ReferenceEquals(owner, this)) {
					return sharedMesh;
				}
				sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Duplicate();
				Owners.AddOrUpdate(sharedMesh, this);
				return sharedMesh;
			}
			set {
				sharedMesh = value;
				if (value != null) {
					Owners.AddOrUpdate(value, this);
				}
			}
		}
	}
}
