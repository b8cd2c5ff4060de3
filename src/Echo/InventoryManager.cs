/*
 * Holds the game's car, loot box and weapon definitions and draws weighted random loot. Start
 * loads a master car list from the initial asset bundle into a dictionary keyed by CodeName, then
 * sets the initialized flag, so callers should check IsInitialized before querying cars. Loot
 * boxes and weapons are lists set in the editor. A loot draw expands a special command entry into
 * every lootable car, then picks one item by its share of the total priority.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Echo
{
	/// <summary>
	/// Orders null manifests first, then the rest by ascending GarageIndex. Equal indexes compare
	/// as 0, and List.Sort is not stable, so their relative order is not fixed.
	/// </summary>
	public class MyCarManifestComparer : IComparer<CarManifest>
	{
		public int Compare(CarManifest xMan, CarManifest yMan)
	     {
	         // Null checks
			if(xMan == null && yMan == null)
			{
				return 0;
			}
			else if(xMan != null && yMan == null)
			{
				return 1;
			}
			else if(xMan == null && yMan != null)
			{
				return -1;
			}

			if(xMan.GarageIndex == yMan.GarageIndex)
			{
				return 0;
			}
			else if(xMan.GarageIndex > yMan.GarageIndex)
			{
				return 1;
			}
			else
			{
				return -1;
			}
	     }
	}
		
	public class InventoryManager : MonoBehaviour
	{
		private const string kCMD_ALL_AVAILABLE_CAR 	= "CMD_ALL_AVAILABLE_CAR";

		private struct LootRewardPriorityHelper
		{
			private string  reward;
			private int     priority;
		}

		// all of the CarManifests in this game anywhere
		Dictionary<string, CarManifest> m_allCarManifests;
		private bool m_isInitialize = false;

		[SerializeField]
		private List<LootBoxManifest> m_lootBoxes;

	    [SerializeField]
	    private List<WeaponManifest> m_weapons;

		private IEnumerator Start()
		{
			// initialize the dictionary
			m_allCarManifests = new Dictionary<string, CarManifest>();

			// get the master CarManifestList given by the root initial assetbundle (first asset bundle to load)
			AssetBundles.AssetBundleLoadAssetOperation loadRequest = AssetBundles.AssetBundleManager.LoadAssetAsync("initial_cml", "InitCars_CML", typeof(GameObject));
			// A null request ends Start early, which leaves the dictionary empty and IsInitialized
			// false.
			if (loadRequest == null)
			{
				yield break;
			}
			yield return StartCoroutine(loadRequest);

			GameObject prefab = loadRequest.GetAsset<GameObject>();
			CarManifestList cml = prefab.GetComponent<CarManifestList>();

			// populate list
			foreach(CarManifest man in cml.CarManifests)
			{
				// add to dictionary
				// use [] so as to override any existing entry for the car
				m_allCarManifests[man.CodeName] = man;
			}

			m_isInitialize = true;
		}

	    public bool IsInitialized() { return m_isInitialize; }

		public void AddAvailableCarManifest(CarManifest manifest)
		{
			// use [] so as to override any existing entry for the car
			m_allCarManifests[manifest.CodeName] = manifest;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown code name instead of returning null.
		/// </summary>
		public CarManifest GetAvailableCarManifest(string codeName)
		{
			return m_allCarManifests[codeName];
		}

		/// <summary>
		/// Returns a new list sorted by garage slot, so callers can change it without touching the
		/// dictionary.
		/// </summary>
		public List<CarManifest> GetListOfAvailableCarManifests()
		{
			// convert values to list
			var list = m_allCarManifests.Values.ToList<CarManifest>();

			IComparer<CarManifest> comparer = new MyCarManifestComparer();
			list.Sort(comparer);

			return list;
		}

		public LootBoxManifest GetLootBoxManifest(string lootBoxName)
		{
			foreach(var box in m_lootBoxes)
			{
				if(box.LootBoxName == lootBoxName)
				{
					return box;
				}
			}

	        if(Debug.isDebugBuild)
	        {
	            Debug.LogWarning("No LootBoxManifest found for: " + lootBoxName);
	        }

			return null;
		}

		public string GenerateRewardsFromLootBoxManifest(string lootBoxName)
		{
			var lb = GetLootBoxManifest(lootBoxName);
			if(lb == null)
			{
				return string.Empty;
			}

			return GenerateRewardsFromLootBoxManifest(lb);
		}

		public string GenerateRewardsFromLootBoxManifest(LootBoxManifest lb)
		{
			// The weights are summed while the candidate list is built, so the random roll below
			// spans exactly their total.
			int totalPriority = 0;
			var possibleRewards = new List<LootItem>();

			foreach(var reward in lb.LootItems)
			{
				if(reward.itemName == kCMD_ALL_AVAILABLE_CAR) // cmd_String
				{
					// step thru CarManifests, add those that can be rewarded
					foreach(KeyValuePair<string, CarManifest> pair in m_allCarManifests)
					{
						var tmpCar = pair.Value;
						// Cars not marked lootable are left out and add nothing to the total.
						if(!tmpCar.IsLootable)
						{
							continue;
						}

						var tmpReward = new LootItem();
						tmpReward.itemName 		= tmpCar.CodeName;
						tmpReward.lootPriority 	= ((int)tmpCar.LootPriority);

						possibleRewards.Add(tmpReward);
						totalPriority += tmpReward.lootPriority;
					}
				}
				else
				{
					// add it
					totalPriority += reward.lootPriority;
					possibleRewards.Add(reward);
				}
			}

			// If every weight is zero, totalPriority is 0 and Range(0, 0) returns 0. No item's
			// slice then contains the roll, so the result is an empty string.
			int randResult = UnityEngine.Random.Range(0, totalPriority); // range is 0 --> (totalPriority - 1)

			// now pick a reward from the possibles
			int cumulativePriority = 0;
			string rewardName = string.Empty;
			foreach(LootItem l in possibleRewards)
			{
				// Each item owns a slice of the roll as wide as its priority. For example,
				// priorities 5, 3 and 2 give slices 0–4, 5–7 and 8–9, so a roll of 6 picks the
				// second item. Zero-priority items are never picked.
				if(randResult >= cumulativePriority && randResult < (l.lootPriority + cumulativePriority))
				{
					rewardName = l.itemName;
					break;
				}

				cumulativePriority += l.lootPriority;
			}

			return rewardName;
		}

	    public int GetWeaponCount() { return m_weapons.Count; }
	    public WeaponManifest GetWeaponManifest(int index) { return m_weapons[index]; }
	    /// <summary>
	    /// Returns the first weapon of type T in list order, including subclasses of T, or null if
	    /// there is none.
	    /// </summary>
	    public T GetWeaponManifest<T>() where T : WeaponManifest
	    {
	        for(int i = 0; i < m_weapons.Count; ++i)
	        {
	            if(m_weapons[i] is T)
	            {
	                return m_weapons[i] as T;
	            }
	        }

	        return null;
	    }
	    /// <summary>
	    /// Matches Id exactly and returns the first hit, or null if there is none.
	    /// </summary>
	    public WeaponManifest GetWeaponManifest(string id)
	    {
	        for(int i = 0; i < m_weapons.Count; ++i)
	        {
	            if(m_weapons[i].Id == id)
	            {
	                return m_weapons[i];
	            }
	        }

	        return null;
	    }
	}
}
