// Stand-in for Unity's Instantiate: copies a GameObject hierarchy or an asset the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Hosting
{
	internal static class Cloner
	{
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (go == null) {
				var copy = original.CloneRaw();
				copy.name = original.name + "(Clone)";
				foreach (var f in Fields(original.GetType())) if (!f.FieldType.IsValueType) f.SetValue(copy, Copy(f.GetValue(original), map, 0));
				return copy;
			}
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneTree(go, null, map, pairs);
			root.name = go.name + "(Clone)";
			root.transform.localPosition = position ?? go.transform.position;
			root.transform.localRotation = rotation ?? go.transform.rotation;
			foreach (var p in pairs) {
				CopyFields(p.Key, p.Value, map, 0);
				if (p.Key is Behaviour) ((Behaviour)p.Value).enabledFlag = ((Behaviour)p.Key).enabledFlag;
			}
			root.isAsset = false;
			Engine.ActiveChanged(root, false);
			return (Object)map[original];
		}

		// Built under an asset root, so that nothing wakes before the whole copy exists.
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name);
			dst.isAsset = parent == null;
			dst.activeFlag = src.activeFlag;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.transform] = dst.transform;
			if (parent != null) {
				dst.transform.parentTr = parent;
				parent.children.Add(dst.transform);
				dst.transform.localPosition = src.transform.localPosition;
				dst.transform.localRotation = src.transform.localRotation;
			}
			dst.transform.localScale = src.transform.localScale;
			foreach (var c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var k = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(k);
				Engine.components.Add(k);
				map[c] = k;
				pairs.Add(new KeyValuePair<Component, Component>(c, k));
			}
			foreach (var child in src.transform.children) CloneTree(child.go, dst.transform, map, pairs);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		// Unity's rule for the game's fields (public or [SerializeField], of a serializable type);
		// every field of the stand-ins except [NonSerialized] ones and delegates.
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.DeclaringType.Assembly == stubs || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)))
						list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || t.Assembly == typeof(object).Assembly) return false;
			for (var b = t.BaseType; b != typeof(object) && b != typeof(ValueType); b = b.BaseType) if (b.Assembly == typeof(object).Assembly) return false;
			return t.Assembly == stubs || t.IsSerializable;
		}

		// A field value in the copy: references into the copied hierarchy go to the copies; arrays, lists and
		// serializable classes are copied deeply; other references are shared.
		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy, whereas Unity's serializer gives a null field
			// of a serializable class a new default instance.
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			var t = v.GetType();
			if (t.IsValueType || v is string || depth > 7) return v;
			if (t.IsArray) {
				var a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !t.GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(Copy(e, map, depth + 1));
				return list;
			}
			if (!Serializable(t) || t.IsGenericType) return v;
			var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
