// Stand-in for NGUI's NGUITools and NGUIMath helpers that src calls.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	// A copy of prefab under parent, at the parent's origin with unit scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) {
			return;
		}
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	// A box collider covering the object's widgets, so taps can reach it.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) {
			return null;
		}
		BoxCollider box = AddMissingComponent<BoxCollider>(go);
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) {
				return comp;
			}
		}
		return null;
	}

	public static List<Transform> GetChildList(Transform parent, bool onlyActive, bool byName)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i) {
			Transform t = parent.GetChild(i);
			if (!onlyActive || t.gameObject.activeSelf) {
				list.Add(t);
			}
		}
		if (byName) {
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		return list;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) {
			go.SetActive(state);
		}
	}

	public static void PlaySound(AudioClip clip) { }
}

public static class NGUIMath
{
	static Bounds Collect(Transform t, System.Func<Vector3, Vector3> map)
	{
		bool any = false;
		Bounds b = new Bounds(map(t.position), Vector3.zero);
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(false)) {
			if (!w.enabled) {
				continue;
			}
			foreach (Vector3 corner in w.worldCorners) {
				if (any) {
					b.Encapsulate(map(corner));
				} else {
					b = new Bounds(map(corner), Vector3.zero);
					any = true;
				}
			}
		}
		return b;
	}

	// World-space bounds of the active widgets under t (a zero box at t when there are none).
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t) { return Collect(t, p => p); }

	// Bounds of the widgets under content, in relativeTo's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return Collect(content, p => relativeTo.InverseTransformPoint(p)); }
}
