// TEMPORARY skeleton so that the other parts compile while the math types are written. Owner: math helper; deleted when done.
namespace UnityEngine
{
	public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }
	public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } public static Vector3 zero { get { return new Vector3(); } } }
	public struct Vector4 { public float x, y, z, w; }
	public struct Quaternion { public float x, y, z, w; public static Quaternion identity { get { return new Quaternion { w = 1 }; } } }
	public struct Color { public float r, g, b, a; public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; } }
	public struct Color32 { public byte r, g, b, a; }
	public struct Rect { public float x, y, width, height; }
	public struct Bounds { public Vector3 center, size; }
	public struct Matrix4x4 { }
	public static class Mathf { }
}
