// Stands in for the AssetBundleManager of Unity's AssetBundle sample (namespace AssetBundles).
// There are no bundle files here: the host (the start or a test) registers what each bundle
// holds with RegisterAsset(bundle, asset, object), and LoadAssetAsync hands that object back.
// Initialize has no manifest to load and returns null; no bundle depends on another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>The bundles' manifest: here every bundle stands alone.</summary>
	public class AssetBundleManifest
	{
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
	}

	public class AssetBundleManager : MonoBehaviour
	{
		static readonly Dictionary<string, Dictionary<string, UnityEngine.Object>> s_bundles =
			new Dictionary<string, Dictionary<string, UnityEngine.Object>>();
		static readonly AssetBundleManifest s_manifest = new AssetBundleManifest();
		static string s_sourceDirectory = "";

		/// <summary>Host hook: puts obj into bundle under the asset name.</summary>
		public static void RegisterAsset(string bundle, string asset, UnityEngine.Object obj)
		{
			Dictionary<string, UnityEngine.Object> assets;
			if(!s_bundles.TryGetValue(bundle, out assets))
			{
				assets = new Dictionary<string, UnityEngine.Object>();
				s_bundles[bundle] = assets;
			}
			assets[asset] = obj;
		}

		public static void SetSourceAssetBundleDirectory(string relativePath)
		{
			s_sourceDirectory = relativePath;
		}

		public static AssetBundleManifest AssetBundleManifestObject { get { return s_manifest; } }

		/// <summary>No manifest to load here: returns null.</summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			return null;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			Dictionary<string, UnityEngine.Object> assets;
			UnityEngine.Object obj = null;
			if(s_bundles.TryGetValue(assetBundleName, out assets)) assets.TryGetValue(assetName, out obj);
			if(obj == null)
				Debug.LogError("AssetBundleManager: no asset '" + assetName + "' in bundle '" + assetBundleName + "'");
			else if(!type.IsInstanceOfType(obj))
			{
				Debug.LogError("AssetBundleManager: asset '" + assetName + "' in bundle '" + assetBundleName + "' is not a " + type.Name);
				obj = null;
			}
			return new AssetBundleLoadAssetOperation(obj);
		}

		/// <summary>The content stays registered (it is the host's); nothing to free.</summary>
		public static void UnloadAssetBundle(string assetBundleName)
		{
		}
	}
}
