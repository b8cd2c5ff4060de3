using UnityEngine;

namespace Echo
{
	/// <summary>
	/// What a fire manager hands a projectile in the frame it spawns it.
	/// </summary>
	public interface IProjectile
	{
		void SetWeaponUpgradeCategory(int _value);
		void SetTypeId(string typeId);
		void SetLauncher(GameObject launcher);
		void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius);
	}
}
