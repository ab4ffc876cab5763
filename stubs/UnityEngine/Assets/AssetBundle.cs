// Stand-in for the Unity engine's AssetBundle and AssetBundleRequest: bundles serve the objects the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, Dictionary<string, Object>> Bundles = new Dictionary<string, Dictionary<string, Object>>(StringComparer.OrdinalIgnoreCase);

		bool _unloaded;

		// Host hook: makes asset available as assetName in every bundle named bundleName.
		public static void Register(string bundleName, string assetName, Object asset)
		{
			lock (Bundles) {
				Dictionary<string, Object> assets;
				if (!Bundles.TryGetValue(bundleName, out assets)) {
					Bundles[bundleName] = assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
				}
				assets[assetName] = asset;
			}
		}

		internal static AssetBundle Named(string bundleName)
		{
			return new AssetBundle { name = bundleName };
		}

		public Object LoadAsset(string name, Type type = null)
		{
			lock (Bundles) {
				Dictionary<string, Object> assets;
				Object asset;
				if (_unloaded || !Bundles.TryGetValue(this.name, out assets) || !assets.TryGetValue(name, out asset)) {
					return null;
				}
				return type == null || type.IsInstanceOfType(asset) ? asset : null;
			}
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type = null)
		{
			return new AssetBundleRequest { asset = LoadAsset(name, type), progress = 1, isDone = true };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_unloaded = true;
		}
	}

	// Finished when created: the registered object is already in memory.
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
