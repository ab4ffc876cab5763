// Stand-in for the Unity engine's Transform: the hierarchy, with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;

		protected Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = Valid(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentTr == null ? lp : parentTr.TransformPoint(lp); }
			set { lp = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTr == null ? lr : parentTr.rotation * lr; }
			set { lr = parentTr == null ? Valid(value) : Quaternion.Inverse(parentTr.rotation) * Valid(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTr == null ? ls : Vector3.Scale(parentTr.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Matrix4x4 localToWorldMatrix {
			get {
				var m = Matrix4x4.TRS(lp, lr, ls);
				return parentTr == null ? m : parentTr.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = lp + lr * Vector3.Scale(ls, p);
			return parentTr == null ? p : parentTr.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTr != null) p = parentTr.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(lr) * (p - lp), ls);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		// A zero quaternion (default(Quaternion), which src passes to Instantiate) counts as no rotation.
		static Quaternion Valid(Quaternion q) { return q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q; }
		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.x != 0 || d.y != 0 || d.z != 0) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentTr)) return;
			for (var t = parent; t != null; t = t.parentTr) {
				if (t == this) {
					Debug.LogError("Cannot make " + name + " a child of itself or of its own child", this);
					return;
				}
			}
			bool wasActive = go.activeInHierarchy;
			var wp = position;
			var wr = rotation;
			var ws = lossyScale;
			if (parentTr != null) parentTr.children.Remove(this);
			parentTr = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				ls = parent == null ? ws : Divide(ws, parent.lossyScale);
			}
			Engine.ActiveChanged(go, wasActive);
		}

		public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// For a root transform this stub reports sibling index 0 and ignores SetSiblingIndex,
		/// whereas Unity orders root objects among the other roots of their scene.
		/// </summary>
		public int GetSiblingIndex() { return parentTr == null ? 0 : parentTr.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentTr == null) return;
			parentTr.children.Remove(this);
			parentTr.children.Insert(System.Math.Max(0, System.Math.Min(index, parentTr.children.Count)), this);
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// A child by name, or a "A/B/C" path below this transform, active or not.
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}
}
