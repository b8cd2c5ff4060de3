using System;

namespace Echo
{
	/// <summary>
	/// One entry of a loot table: a car code, "COIN_n", "COIN_a,b" or "CMD_ALL_AVAILABLE_CAR", and
	/// its weight in the draw.
	/// </summary>
	[Serializable]
	public class LootItem
	{
		public string itemName;
		public int lootPriority;
	}
}
