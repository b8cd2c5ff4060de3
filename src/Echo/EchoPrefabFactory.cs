using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.API;
using VelvaLia.Util.Impl;

namespace Echo
{
	/// <summary>
	/// Spawns the prefabs of one map, by category and name or at random from a category. A prefab
	/// whose root carries an IPoolable comes from the locator's pool manager; any other is
	/// instantiated. Spawned objects sit at the scene root, active, at the given place (the prefab's
	/// own rotation when none is given). An unknown category or name gives null.
	/// </summary>
	public class EchoPrefabFactory : IPrefabFactory
	{
		IPrefabMap m_prefabMap;

		public EchoPrefabFactory(IPrefabMap prefabMap)
		{
			m_prefabMap = prefabMap;
		}

		/// <summary>
		/// Nothing to pre-spawn: the level spawns its "Startup" objects itself when it needs them
		/// (LevelSpecificPrefabMapRegistrar asks GetSpecific("Startup", ...)), and pools fill on
		/// their first request.
		/// </summary>
		public void LoadStartup()
		{
		}

		public GameObject GetSpecific(string category, string name, Vector3 position)
		{
			GameObject prefab = FindPrefab(category, name);
			return prefab != null ? Spawn(prefab, position, prefab.transform.rotation) : null;
		}

		public GameObject GetSpecific(string category, string name, Vector3 position, Quaternion rotation)
		{
			GameObject prefab = FindPrefab(category, name);
			return prefab != null ? Spawn(prefab, position, rotation) : null;
		}

		public GameObject GetRandom(string category, Vector3 position)
		{
			GameObject prefab = RandomPrefab(category);
			return prefab != null ? Spawn(prefab, position, prefab.transform.rotation) : null;
		}

		public GameObject GetRandom(string category, Vector3 position, Quaternion rotation)
		{
			GameObject prefab = RandomPrefab(category);
			return prefab != null ? Spawn(prefab, position, rotation) : null;
		}

		/// <summary>
		/// Accepts any object, spawned here or not: see TALDEVANGameObject.Exterminate.
		/// </summary>
		public void Exterminate(GameObject obj, float delay)
		{
			TALDEVANGameObject.Exterminate(obj, delay);
		}

		GameObject FindPrefab(string category, string name)
		{
			return m_prefabMap.GetAllPrefabsOfCatagory(category).Find(p => p.name == name);
		}

		GameObject RandomPrefab(string category)
		{
			List<GameObject> prefabs = m_prefabMap.GetAllPrefabsOfCatagory(category);
			return prefabs.Count > 0 ? prefabs[Random.Range(0, prefabs.Count)] : null;
		}

		GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			if(prefab.GetComponent<IPoolable>() != null)
			{
				return EchoServiceLocator.singleton.PoolableManager.Get(prefab, position, rotation);
			}
			GameObject obj = Object.Instantiate(prefab, position, rotation);
			obj.SetActive(true);
			return obj;
		}
	}
}
