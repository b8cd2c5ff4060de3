using System;

namespace Echo
{
	/// <summary>
	/// One upgrade stage of a weapon: its multipliers and its coin price. The defaults are the
	/// neutral stock values.
	/// </summary>
	[Serializable]
	public class WeaponUpgradeLevel
	{
		public int UpgradeCost;
		public string UpgradeDescription;	// loc key
		public float DamageModifier = 1f;
		public float SpeedModifier = 1f;
		public float DirectHitDamageModifier = 1f;
		public float HomingModifier = 1f;
		public bool DoubleShot;
		public float[] ConsecutiveHitModifiers = new float[0];
	}
}
