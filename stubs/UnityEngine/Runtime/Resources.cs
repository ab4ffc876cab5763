// Stand-in for the Unity engine's Resources: what the host registered for a path, else a blank placeholder for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (Engine.resources.TryGetValue(path, out asset) && asset) {
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				var go = asset as GameObject;
				return go != null && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
			}
			// Unity returns null for a missing asset, but here art types get a blank object,
			// cached per type and path.
			return Placeholder(path, systemTypeInstance);
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The request is finished at once, while Unity's request loads over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type), progress = 1f, isDone = true }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
		/// <summary>
		/// This does nothing, while Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		// Art (Texture2D, Material, AudioClip, ...): a blank object of that type, or of its first concrete stand-in subtype.
		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			Object asset;
			string key = type.FullName + ":" + path;
			if (placeholders.TryGetValue(key, out asset) && asset) return asset;
			var concrete = new[] { type }.Concat(type.Assembly.GetTypes().Where(t => t.IsSubclassOf(type)).OrderBy(t => t.Name.StartsWith(type.Name) ? 0 : 1).ThenBy(t => t.Name.Length))
				.FirstOrDefault(t => !t.IsAbstract && t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0);
			if (concrete == null) return null;
			try {
				var ctor = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).First();
				var args = ctor.GetParameters().Select(p => p.ParameterType == typeof(int) ? (object)1 : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
				asset = (Object)ctor.Invoke(args);
			} catch (Exception) {
				return null;
			}
			asset.name = Path.GetFileName(path);
			placeholders[key] = asset;
			return asset;
		}
	}
}
