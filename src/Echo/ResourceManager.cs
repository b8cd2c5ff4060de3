/*
 * Collects requested assets for a play session as an invoice and then switches the loaded asset
 * bundles to match it. AddInvoiceEntry queues assets. The ApplyInvoice coroutine works out every
 * bundle they need, including dependencies. It then loads each asset through AssetBundleManager
 * into a map and unloads the bundles that are no longer needed. Finally it records the new loaded
 * set and empties the invoice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AssetBundles;

namespace Echo
{
    public class ResourceManager : MonoBehaviour
    {
        /// <summary>
        /// One requested asset: its name, the bundle that holds it, and the type to load it as. It
        /// defines no Equals or GetHashCode, so sets compare entries by reference, and two adds
        /// with the same values make two entries.
        /// </summary>
        public class PlaySessionInvoiceEntry
        {
            private string m_assetName;
            private string m_bundleName;
            private Type m_type;

            public PlaySessionInvoiceEntry(string assetname,string bundleName,Type assetType)
            {
                m_assetName = assetname;
                m_bundleName = bundleName;
                m_type = assetType;
            }

            public string AssetName
            {
                get { return m_assetName; }
                set { m_assetName = value; }
            }

            public string BundleName
            {
                get { return m_bundleName; }
                set { m_bundleName = value; }
            }

            public Type AssetType
            {
                get { return m_type; }
                set { m_type = value; }
            }
        }
        /// <summary>
        /// Key of the loaded asset map, holding name and type. Like the invoice entry it compares
        /// by reference.
        /// </summary>
        public class AssetMapEntry
        {
            private string m_assetName;
            private Type m_type;

            public AssetMapEntry(string assetname, Type assetType)
            {
                m_assetName = assetname;
                m_type = assetType;
            }

            public string AssetName
            {
                get { return m_assetName; }
                set { m_assetName = value; }
            }

            public Type AssetType
            {
                get { return m_type; }
                set { m_type = value; }
            }
        }


        /// <summary>
        /// Assets requested since the last completed ApplyInvoice.
        /// </summary>
        private HashSet<PlaySessionInvoiceEntry> m_playSessionInvoice = new HashSet<PlaySessionInvoiceEntry>();
        /// <summary>
        /// Bundle names loaded by the last completed ApplyInvoice; used to work out which bundles
        /// to unload next time.
        /// </summary>
        private HashSet<string> m_loadedBundles = new HashSet<string>();
        private Dictionary<AssetMapEntry, UnityEngine.Object> m_assetMap = new Dictionary<AssetMapEntry, UnityEngine.Object>();

        void Start()
        {
            HashSet<string> setA = new HashSet<string>();
            setA.Add("A");
            setA.Add("B");
            setA.Add("C");
            setA.Add("D");

            HashSet<string> setB = new HashSet<string>();
            setB.Add("C");
            setB.Add("D");
            setB.Add("E");
            setB.Add("F");

            HashSet<string> newSet = new HashSet<string>(setA);
            newSet.ExceptWith(setB);
        }

        void Update()
        {

        }

        /// <summary>
        /// Only queues the request; nothing loads until ApplyInvoice runs.
        /// </summary>
        public void AddInvoiceEntry(string assetname,string bundleName, Type assetType)
        {
            m_playSessionInvoice.Add(new PlaySessionInvoiceEntry(assetname,bundleName,assetType));
        }

        /// <summary>
        /// Runs as a coroutine and needs AssetBundleManager's manifest to be loaded before the
        /// dependency lookup. Assets load one after another, each waiting for the last.
        /// </summary>
        public IEnumerator ApplyInvoice()
        {
            HashSet<string> newBundles = new HashSet<string>();
            foreach (PlaySessionInvoiceEntry entry in m_playSessionInvoice)
            {
                // Dependencies are looked up once per distinct bundle name.
                if (!newBundles.Contains(entry.BundleName) )
                {
                    string[] dependencies = AssetBundleManager.AssetBundleManifestObject.GetAllDependencies(entry.BundleName);
                    foreach (string s in dependencies)
                    {
                        newBundles.Add(s);
                    }

                    newBundles.Add(entry.BundleName);
                }

            }

            HashSet<string> unloadList = new HashSet<string>(m_loadedBundles);


            // Bundles loaded before but not needed now. Example: loaded {A, B, C} and needed {B,
            // C, D} give {A}.
            unloadList.ExceptWith(newBundles);

            // Assets from the previous invoice leave the map before any new ones are added.
            m_assetMap.Clear();


            foreach (PlaySessionInvoiceEntry entry in m_playSessionInvoice)
            {
                var request = AssetBundleManager.LoadAssetAsync(entry.BundleName, entry.AssetName, entry.AssetType);
                // A null request ends the coroutine early. The invoice is then left unchanged,
                // and the bundles it may have loaded so far join the loaded set.
                if (request == null)
                {
                    m_loadedBundles.UnionWith(newBundles);
                    yield break;
                }
                yield return StartCoroutine(request);
            

                AssetMapEntry mapEntry = new AssetMapEntry(entry.AssetName,entry.AssetType);

                // Each loaded asset is stored under a new key object.
                m_assetMap.Add(mapEntry, request.GetAsset<UnityEngine.Object>());
            }

            // Unloading waits until every asset has loaded, so bundles needed by both invoices
            // stay loaded throughout.
            foreach (string bundle in unloadList)
            {
                AssetBundleManager.UnloadAssetBundle(bundle);
            }

            // The needed set becomes the loaded set, and the cleared invoice is ready for the next
            // session's requests.
            m_loadedBundles = newBundles;
            m_playSessionInvoice.Clear();

        }




    }
}
