// Stand-in for the Unity engine's Camera: projection state and the screen/viewport/world conversions, computed for real on the Screen.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public float depth;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
		public Rect rect = new Rect(0, 0, 1, 1);
		float _aspect = -1;

		public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); } }

		// The enabled camera tagged MainCamera, else the first enabled one.
		public static Camera main
		{
			// Unity's Camera.main gives only the first enabled camera tagged MainCamera, and null
			// if there is none; this stub falls back to the first enabled camera even when none is
			// tagged.
			get {
				Camera[] all = allCameras;
				return Array.Find(all, c => c.CompareTag("MainCamera")) ?? (all.Length > 0 ? all[0] : null);
			}
		}

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public float aspect { get { return _aspect > 0 ? _aspect : pixelWidth / (float)Math.Max(pixelHeight, 1); } set { _aspect = value; } }

		// Half the view height at depth z (perspective), or the orthographic size.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360); }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = new Vector3(p.x - t.position.x, p.y - t.position.y, p.z - t.position.z);
			Vector3 v = AssetMath.InverseRotate(t.rotation, d);
			float hh = HalfHeight(v.z);
			return new Vector3(0.5f + v.x / (2 * hh * aspect), 0.5f + v.y / (2 * hh), v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Transform t = transform;
			float hh = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x - 0.5f) * 2 * hh * aspect, (v.y - 0.5f) * 2 * hh, v.z);
			Vector3 d = AssetMath.Rotate(t.rotation, local);
			return new Vector3(t.position.x + d.x, t.position.y + d.y, t.position.z + d.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z));
		}
	}
}
