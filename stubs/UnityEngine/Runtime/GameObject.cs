// Stand-in for the Unity engine's GameObject: components, active state, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, isAsset, keepOnLoad;
		readonly Transform tr;

		public GameObject() : this(null) { }
		public GameObject(string name)
		{
			this.name = name ?? "New Game Object";
			tr = (Transform)Activator.CreateInstance(typeof(Transform), true);
			Attach(tr);
			Engine.objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		/// <summary>
		/// Any tag string just compares for equality here; Unity reports an error when the tag is
		/// not defined in the project.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return ActiveChain(false); } }
		// Active self and up the parents; an asset (prefab) root counts as inactive unless ignoreAsset.
		internal bool ActiveChain(bool ignoreAsset)
		{
			for (var t = tr; ; t = t.parentTr) {
				if (!t.go.activeFlag) return false;
				if (t.parentTr == null) return ignoreAsset || !t.go.isAsset;
			}
		}
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in r.types)
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(type, includeInactive || ActiveChain(true), includeInactive, list);
			return list.ToArray();
		}
		void Collect(Type type, bool active, bool includeInactive, List<Component> list)
		{
			if (!active) return;
			list.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			foreach (var child in tr.children) child.go.Collect(type, includeInactive || child.go.activeFlag, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		/// <summary>
		/// Inactive objects are searched too, while Unity's GetComponentInParent without
		/// includeInactive skips components on inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentTr) {
				var c = t.go.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		// Name, or "A/B/C" path (from any object named A; "/A/B" from a root), of an active scene object.
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var root in Engine.Roots.ToArray()) {
				foreach (var t in rooted ? new[] { root.transform } : Walk(root.transform)) {
					if (t.name != parts[0]) continue;
					var hit = parts.Length > 1 ? t.Find(parts[1]) : t;
					if (hit != null && hit.go.activeInHierarchy) return hit.go;
				}
			}
			return null;
		}
		static IEnumerable<Transform> Walk(Transform t)
		{
			yield return t;
			foreach (var c in t.children.ToArray()) foreach (var d in Walk(c)) yield return d;
		}

		public void SendMessage(string methodName) { Send(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Send(methodName, new[] { value }, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, new[] { value }, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (var t = tr; t != null; t = t.parentTr) any |= t.go.Send(methodName, new[] { value }, SendMessageOptions.DontRequireReceiver);
			Require(any, methodName, options);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Require(Broadcast(methodName, new[] { value }), methodName, options);
		}
		bool Broadcast(string methodName, object[] args)
		{
			bool any = Send(methodName, args, SendMessageOptions.DontRequireReceiver);
			foreach (var child in tr.children.ToArray()) if (child.go.activeFlag) any |= child.go.Broadcast(methodName, args);
			return any;
		}
		bool Send(string methodName, object[] args, SendMessageOptions options)
		{
			bool any = false;
			if (activeInHierarchy) foreach (var c in components.ToArray()) if (!c.destroyed) any |= Engine.Send(c, methodName, args);
			Require(any, methodName, options);
			return any;
		}
		void Require(bool any, string methodName, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
		}
	}
}
