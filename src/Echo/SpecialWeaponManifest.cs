using UnityEngine;

namespace Echo
{
	/// <summary>
	/// A weapon unlocked by the player's level rather than by a pickup drop curve.
	/// </summary>
	[CreateAssetMenu(fileName = "_SpecialWeaponManifest", menuName = "Inventory/Special Weapon Manifest", order = 5)]
	public class SpecialWeaponManifest : WeaponManifest
	{
		public int UnlockLevel;
	}
}
