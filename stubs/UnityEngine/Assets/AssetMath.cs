// Vector and matrix helpers shared by the asset stand-ins (mesh, renderer, collider, camera).
namespace UnityEngine
{
	internal static class AssetMath
	{
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Normalize(Vector3 v)
		{
			float len = (float)System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return len > 1e-12f ? new Vector3(v.x / len, v.y / len, v.z / len) : new Vector3(0, 0, 0);
		}

		// Rotation by a unit quaternion and by its inverse.
		public static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Cross(u, v);
			t = new Vector3(2 * t.x, 2 * t.y, 2 * t.z);
			Vector3 c = Cross(u, t);
			return new Vector3(v.x + q.w * t.x + c.x, v.y + q.w * t.y + c.y, v.z + q.w * t.z + c.z);
		}

		public static Vector3 InverseRotate(Quaternion q, Vector3 v)
		{
			return Rotate(new Quaternion { x = -q.x, y = -q.y, z = -q.z, w = q.w }, v);
		}

		public static Vector3 Point(Matrix4x4 m, Vector3 p)
		{
			return new Vector3(m.m00 * p.x + m.m01 * p.y + m.m02 * p.z + m.m03,
				m.m10 * p.x + m.m11 * p.y + m.m12 * p.z + m.m13,
				m.m20 * p.x + m.m21 * p.y + m.m22 * p.z + m.m23);
		}

		public static Vector3 Direction(Matrix4x4 m, Vector3 v)
		{
			return new Vector3(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z);
		}

		// Normals go through the inverse transpose of the 3x3 part (its cofactor matrix, sign-corrected).
		public static Vector3 Normal(Matrix4x4 m, Vector3 n)
		{
			float c00 = m.m11 * m.m22 - m.m12 * m.m21, c01 = m.m12 * m.m20 - m.m10 * m.m22, c02 = m.m10 * m.m21 - m.m11 * m.m20;
			float c10 = m.m02 * m.m21 - m.m01 * m.m22, c11 = m.m00 * m.m22 - m.m02 * m.m20, c12 = m.m01 * m.m20 - m.m00 * m.m21;
			float c20 = m.m01 * m.m12 - m.m02 * m.m11, c21 = m.m02 * m.m10 - m.m00 * m.m12, c22 = m.m00 * m.m11 - m.m01 * m.m10;
			float s = m.m00 * c00 + m.m01 * c01 + m.m02 * c02 < 0 ? -1f : 1f;
			return Normalize(new Vector3(s * (c00 * n.x + c01 * n.y + c02 * n.z),
				s * (c10 * n.x + c11 * n.y + c12 * n.z),
				s * (c20 * n.x + c21 * n.y + c22 * n.z)));
		}

		public static Bounds Enclose(Vector3[] points)
		{
			if (points == null || points.Length == 0) {
				return new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			}
			Vector3 min = points[0], max = points[0];
			foreach (Vector3 p in points) {
				min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
				max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
			}
			return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, (min.z + max.z) / 2),
				new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
		}

		// World-space box around a local box seen through a matrix: the eight corners, transformed.
		public static Bounds TransformBox(Matrix4x4 m, Vector3 center, Vector3 size)
		{
			var corners = new Vector3[8];
			for (int i = 0; i < 8; i++) {
				corners[i] = Point(m, new Vector3(center.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
					center.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f), center.z + size.z * ((i & 4) == 0 ? -0.5f : 0.5f)));
			}
			return Enclose(corners);
		}
	}
}
