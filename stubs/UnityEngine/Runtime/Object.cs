// Stand-in for the Unity engine's Object: identity, the destroyed-equals-null rule, Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.Hosting;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int lastId;
		int id = Interlocked.Increment(ref lastId);
		string objectName;
		internal bool destroyed;

		// Unity keeps a null name as "".
		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		internal Object CloneRaw()
		{
			var o = (Object)MemberwiseClone();
			o.id = Interlocked.Increment(ref lastId);
			o.destroyed = false;
			return o;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation); }

		public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored, while Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// This marks the root of whatever object is passed. Unity's DontDestroyOnLoad works
			// only on root GameObjects or components on them, and warns otherwise.
			if (Alive(go)) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return Engine.FindAll(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unity's CreateInstance also calls Awake and OnEnable, but this only constructs the
		/// object.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
