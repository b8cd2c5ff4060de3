using UnityEngine;

namespace Echo
{
	/// <summary>
	/// One car: its code name (prefab name and save key), garage order, loot weight and the coins
	/// a loot box pays when it gives this car new (MinCoinAward up to MaxCoinAward, exclusive) or as
	/// a duplicate (DupeCoinValue).
	/// </summary>
	[CreateAssetMenu(fileName = "_CarManifest", menuName = "Inventory/Car Manifest", order = 0)]
	public class CarManifest : ScriptableObject
	{
		/// <summary>
		/// Weight of the car in a "CMD_ALL_AVAILABLE_CAR" loot draw; the value is the weight.
		/// </summary>
		public enum LootPriorityLevel
		{
			Never = 0,
			Rare = 1,
			Uncommon = 2,
			Common = 4
		}

		public string CodeName;
		public string DisplayName;		// loc key
		public int GarageIndex;
		public bool IsLootable = true;
		public LootPriorityLevel LootPriority = LootPriorityLevel.Common;
		public int MinCoinAward;
		public int MaxCoinAward;
		public int DupeCoinValue;
	}
}
