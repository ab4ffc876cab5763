// The scene builders' toolkit: objects, components and inspector values made the way Unity's scene loader would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using Object = UnityEngine.Object;

public static class SceneKit
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// A tween the game's code plays: added switched off, as the scene held it until then.
	public static T Tween<T>(GameObject go, float duration = 1f) where T : UITweener
	{
		var t = go.AddComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	// A new object under parent (null: a scene root) with the components in order.
	public static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		foreach (var t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component { return Obj(name, parent).AddComponent<T>(); }

	// Sets a field as the scene file would: public or private, declared on the type or a base class.
	public static T Set<T>(T target, string field, object value)
	{
		var f = FindField(target.GetType(), field);
		if (f == null) {
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
		f.SetValue(target, value);
		return target;
	}

	public static object Get(object target, string field)
	{
		var f = FindField(target.GetType(), field);
		if (f == null) {
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
		return f.GetValue(target);
	}

	static FieldInfo FindField(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType) {
			var f = t.GetField(name, Fields);
			if (f != null) {
				return f;
			}
		}
		return null;
	}

	// The fields the inspector shows: public or [SerializeField], not static, not [NonSerialized] or [HideInInspector].
	public static IEnumerable<FieldInfo> InspectorFields(Type type)
	{
		for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
			foreach (var f in t.GetFields(Fields)) {
				if (f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), false) || f.IsInitOnly) {
					continue;
				}
				if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) {
					yield return f;
				}
			}
		}
	}

	// Each still-null inspector field of a concrete Component type gets a new child named after the field
	// holding that component (one level, no recursion). Returns the target.
	public static T FillComponentFields<T>(T target) where T : Component
	{
		foreach (var f in InspectorFields(target.GetType())) {
			var type = f.FieldType;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || (f.GetValue(target) as Object) != null) {
				continue;
			}
			var child = Obj(f.Name, target.gameObject);
			f.SetValue(target, type == typeof(Transform) ? child.transform : child.AddComponent(type));
		}
		return target;
	}

	// An object that taps reach: a BoxCollider sized like its widget.
	public static BoxCollider Collider(GameObject go)
	{
		var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		var w = go.GetComponent<UIWidget>();
		if (w != null) {
			box.size = new Vector3(w.width, w.height, 0);
		}
		return box;
	}

	// A button: sprite background, collider, UIButton whose onClick calls target.method; an optional label child.
	public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method, string text = null)
	{
		var go = Obj(name, parent);
		go.AddComponent<UISprite>().spriteName = name;
		Collider(go);
		var button = go.AddComponent<UIButton>();
		if (target != null) {
			EventDelegate.Add(button.onClick, new EventDelegate(target, method));
		}
		if (text != null) {
			Label(go, "Label", text);
		}
		return button;
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		var label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	// A label showing the localized text of key.
	public static UILabel Text(GameObject parent, string name, string key)
	{
		var label = Label(parent, name, key);
		label.gameObject.AddComponent<UILocalize>().key = key;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName)
	{
		var sprite = Add<UISprite>(parent, name);
		sprite.spriteName = spriteName;
		return sprite;
	}

	// The top of a screen: UIRoot + UIPanel, with a child camera that UICamera uses.
	public static GameObject UI(string name, GameObject parent = null)
	{
		var root = Obj(name, parent, typeof(UIRoot), typeof(UIPanel));
		var cam = Obj("Camera", root, typeof(Camera), typeof(UICamera));
		cam.GetComponent<Camera>().orthographic = true;
		return root;
	}

	// An object kept out of the scene, for Instantiate.
	public static GameObject Prefab(GameObject go) { return Engine.MakePrefab(go); }

	// What Resources.Load(path) returns.
	public static T Resource<T>(string path, T asset) where T : Object
	{
		Engine.RegisterResource(path, asset);
		return asset;
	}

	// What AssetBundle.LoadAsset(asset) returns in every bundle named bundle.
	public static T BundleAsset<T>(string bundle, string asset, T obj) where T : Object
	{
		if (obj is GameObject) {
			Engine.MakePrefab(obj as GameObject);
		}
		AssetBundle.Register(bundle, asset, obj);
		return obj;
	}

	// A silent clip of the given length, for sound arrays the code reads lengths from.
	public static AudioClip Clip(string name, float seconds = 0.1f) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }
}
