namespace Echo
{
	/// <summary>
	/// What one GameInfo.OpenLootBox gave: reward "COINS", a car code, or "" for nothing; the coins
	/// before the award and the coins added; whether the car was already owned.
	/// </summary>
	public class LootBoxOpenResult
	{
		public int coinDelta;
		public int baseCoins;
		public string reward;
		public bool isDupe;
	}
}
