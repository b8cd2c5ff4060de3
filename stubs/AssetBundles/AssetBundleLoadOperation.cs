// Stands in for the load operations of Unity's AssetBundleManager sample (namespace AssetBundles):
// an operation is an IEnumerator that a coroutine waits on until it is done. Here the bundles'
// content is already in memory (registered by the host), so every operation is done at once.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }

		public abstract bool IsDone();
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private readonly UnityEngine.Object m_asset;

		public AssetBundleLoadAssetOperation(UnityEngine.Object asset) { m_asset = asset; }

		public override bool IsDone() { return true; }

		/// <summary>The loaded asset as T, or null when it isn't a T (or wasn't found).</summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return m_asset as T;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		public override bool IsDone() { return true; }
	}
}
