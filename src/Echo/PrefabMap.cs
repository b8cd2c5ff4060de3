using System;
using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.API;

namespace Echo
{
	/// <summary>
	/// A level's (or the garage's, or the global) catalogue of prefabs: named categories, each a
	/// list of prefabs known by their GameObject names. Its own hierarchy holds level objects such
	/// as the WeaponPickupSpawner.
	/// </summary>
	public class PrefabMap : MonoBehaviour, IPrefabMap
	{
		[Serializable]
		public class Category
		{
			public string name;
			public List<GameObject> prefabs = new List<GameObject>();
		}

		[SerializeField] private List<Category> m_categories = new List<Category>();

		public List<Category> Categories { get { return m_categories; } }

		public List<GameObject> GetAllPrefabsOfCatagory(string category)
		{
			Category found = m_categories.Find(c => c.name == category);
			return found != null ? new List<GameObject>(found.prefabs) : new List<GameObject>();
		}

		public List<string> GetNamesForCategory(string category)
		{
			return GetAllPrefabsOfCatagory(category).ConvertAll(p => p.name);
		}
	}
}
