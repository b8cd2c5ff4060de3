using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// One weapon: its id (save key, drop-rate category, signal payload), display data and upgrade
	/// stages; stage 0 is the stock weapon.
	/// </summary>
	[CreateAssetMenu(fileName = "_WeaponManifest", menuName = "Inventory/Weapon Manifest", order = 4)]
	public class WeaponManifest : ScriptableObject
	{
		public string Id;
		public string Name;		// loc key
		public Sprite Icon;
		public GameObject Icon3D;	// preview prefab with a WeaponUIItem
		public List<WeaponUpgradeLevel> UpgradeLevels = new List<WeaponUpgradeLevel>();

		public int GetNumberUpgradeLevels()
		{
			return UpgradeLevels.Count;
		}

		public WeaponUpgradeLevel GetUpgradeLevel(int level)
		{
			return UpgradeLevels[level];
		}
	}
}
