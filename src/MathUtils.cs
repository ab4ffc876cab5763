using UnityEngine;

/// <summary>
/// Small math helpers for hot paths. Lerp and InverseLerp do not clamp.
/// </summary>
internal static class MathUtils
{
	public static float SqrDistance(Vector3 a, Vector3 b)
	{
		float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
		return x * x + y * y + z * z;
	}

	/// <summary>
	/// Squared distance of p from the segment a-b.
	/// </summary>
	public static float SegmentPointSqrDistance(Vector3 a, Vector3 b, Vector3 p)
	{
		var ab = b - a;
		var len = ab.sqrMagnitude;
		var t = len == 0 ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		return SqrDistance(a + ab * t, p);
	}

	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	public static float InverseLerp(float a, float b, float value)
	{
		return (value - a) / (b - a);
	}

	public static float RoundToNearestMultiple(float value, float multiple)
	{
		return Mathf.Round(value / multiple) * multiple;
	}

	public static int RoundToNearestMultiple(int value, int multiple)
	{
		return Mathf.RoundToInt((float)value / multiple) * multiple;
	}

	public static void MaxFast(ref int value, int other)
	{
		if (value < other) {
			value = other;
		}
	}

	/// <summary>
	/// Lowers each component of value to other's where that is smaller.
	/// </summary>
	public static void Min(ref Vector3 value, Vector3 other)
	{
		if (other.x < value.x) value.x = other.x;
		if (other.y < value.y) value.y = other.y;
		if (other.z < value.z) value.z = other.z;
	}

	public static void Max(ref Vector3 value, Vector3 other)
	{
		if (other.x > value.x) value.x = other.x;
		if (other.y > value.y) value.y = other.y;
		if (other.z > value.z) value.z = other.z;
	}

	/// <summary>
	/// The point at angle (radians) on a circle of the given radius round the z axis, in the xy plane.
	/// </summary>
	public static Vector3 Circle(float radius, float angle)
	{
		return new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
	}
}
