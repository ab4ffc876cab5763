// Stand-in for the Unity engine's Matrix4x4 (transform matrices; fields are mRowColumn).
using System;

namespace UnityEngine
{
	/// <summary>
	/// No ToString, Equals or equality operator is declared here. Printing a matrix therefore gives
	/// only the type name, and == between two matrices does not compile. Unity formats the sixteen
	/// values and defines == for matrices.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public static Matrix4x4 zero => new Matrix4x4();
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4 {
				m00 = (1f - 2f * (y * y + z * z)) * s.x, m01 = 2f * (x * y - w * z) * s.y, m02 = 2f * (x * z + w * y) * s.z, m03 = pos.x,
				m10 = 2f * (x * y + w * z) * s.x, m11 = (1f - 2f * (x * x + z * z)) * s.y, m12 = 2f * (y * z - w * x) * s.z, m13 = pos.y,
				m20 = 2f * (x * z - w * y) * s.x, m21 = 2f * (y * z + w * x) * s.y, m22 = (1f - 2f * (x * x + y * y)) * s.z, m23 = pos.z,
				m33 = 1f
			};
		}

		public Vector4 GetColumn(int i) => i switch {
			0 => new Vector4(m00, m10, m20, m30),
			1 => new Vector4(m01, m11, m21, m31),
			2 => new Vector4(m02, m12, m22, m32),
			3 => new Vector4(m03, m13, m23, m33),
			_ => throw new IndexOutOfRangeException("Invalid column index!")
		};

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);

		public Vector3 MultiplyVector(Vector3 v) => new Vector3(
			m00 * v.x + m01 * v.y + m02 * v.z,
			m10 * v.x + m11 * v.y + m12 * v.z,
			m20 * v.x + m21 * v.y + m22 * v.z);

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float w = 1f / (m30 * p.x + m31 * p.y + m32 * p.z + m33);
			return MultiplyPoint3x4(p) * w;
		}

		public Matrix4x4 transpose => new Matrix4x4 {
			m00 = m00, m01 = m10, m02 = m20, m03 = m30, m10 = m01, m11 = m11, m12 = m21, m13 = m31,
			m20 = m02, m21 = m12, m22 = m22, m23 = m32, m30 = m03, m31 = m13, m32 = m23, m33 = m33
		};

		// Laplace expansion by 2x2 minors of the top two and bottom two rows.
		float Det(out float s0, out float s1, out float s2, out float s3, out float s4, out float s5,
			out float c0, out float c1, out float c2, out float c3, out float c4, out float c5)
		{
			s0 = m00 * m11 - m10 * m01; s1 = m00 * m12 - m10 * m02; s2 = m00 * m13 - m10 * m03;
			s3 = m01 * m12 - m11 * m02; s4 = m01 * m13 - m11 * m03; s5 = m02 * m13 - m12 * m03;
			c5 = m22 * m33 - m32 * m23; c4 = m21 * m33 - m31 * m23; c3 = m21 * m32 - m31 * m22;
			c2 = m20 * m33 - m30 * m23; c1 = m20 * m32 - m30 * m22; c0 = m20 * m31 - m30 * m21;
			return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
		}

		// General inverse; a singular matrix gives zero.
		public Matrix4x4 inverse
		{
			get {
				float det = Det(out float s0, out float s1, out float s2, out float s3, out float s4, out float s5,
					out float c0, out float c1, out float c2, out float c3, out float c4, out float c5);
				if (det == 0f) return zero;
				float d = 1f / det;
				return new Matrix4x4 {
					m00 = (m11 * c5 - m12 * c4 + m13 * c3) * d,
					m01 = (-m01 * c5 + m02 * c4 - m03 * c3) * d,
					m02 = (m31 * s5 - m32 * s4 + m33 * s3) * d,
					m03 = (-m21 * s5 + m22 * s4 - m23 * s3) * d,
					m10 = (-m10 * c5 + m12 * c2 - m13 * c1) * d,
					m11 = (m00 * c5 - m02 * c2 + m03 * c1) * d,
					m12 = (-m30 * s5 + m32 * s2 - m33 * s1) * d,
					m13 = (m20 * s5 - m22 * s2 + m23 * s1) * d,
					m20 = (m10 * c4 - m11 * c2 + m13 * c0) * d,
					m21 = (-m00 * c4 + m01 * c2 - m03 * c0) * d,
					m22 = (m30 * s4 - m31 * s2 + m33 * s0) * d,
					m23 = (-m20 * s4 + m21 * s2 - m23 * s0) * d,
					m30 = (-m10 * c3 + m11 * c1 - m12 * c0) * d,
					m31 = (m00 * c3 - m01 * c1 + m02 * c0) * d,
					m32 = (-m30 * s3 + m31 * s1 - m32 * s0) * d,
					m33 = (m20 * s3 - m21 * s1 + m22 * s0) * d
				};
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 {
			m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20 + a.m03 * b.m30,
			m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21 + a.m03 * b.m31,
			m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22 + a.m03 * b.m32,
			m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03 * b.m33,
			m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20 + a.m13 * b.m30,
			m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21 + a.m13 * b.m31,
			m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22 + a.m13 * b.m32,
			m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13 * b.m33,
			m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20 + a.m23 * b.m30,
			m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21 + a.m23 * b.m31,
			m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22 + a.m23 * b.m32,
			m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23 * b.m33,
			m30 = a.m30 * b.m00 + a.m31 * b.m10 + a.m32 * b.m20 + a.m33 * b.m30,
			m31 = a.m30 * b.m01 + a.m31 * b.m11 + a.m32 * b.m21 + a.m33 * b.m31,
			m32 = a.m30 * b.m02 + a.m31 * b.m12 + a.m32 * b.m22 + a.m33 * b.m32,
			m33 = a.m30 * b.m03 + a.m31 * b.m13 + a.m32 * b.m23 + a.m33 * b.m33
		};

		public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
			m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
			m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
			m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
			m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
	}
}
