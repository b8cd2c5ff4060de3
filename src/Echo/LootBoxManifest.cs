using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// One loot table, named as the loot boxes in the player's inventory are.
	/// </summary>
	[CreateAssetMenu(fileName = "_LootBoxManifest", menuName = "Inventory/Loot Box Manifest", order = 1)]
	public class LootBoxManifest : ScriptableObject
	{
		public string LootBoxName;
		public List<LootItem> LootItems = new List<LootItem>();
	}
}
