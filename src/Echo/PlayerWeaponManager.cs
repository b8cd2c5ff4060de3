using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The player's weapons: "kChangeWeapAmmoType" (category, projectile type, amount) arms the
	/// car's fire managers of that powerup category with that "Weapons" projectile type and that
	/// much ammo; "ProjectileHit" keeps the streak of consecutive car hits by one weapon.
	/// </summary>
	public class PlayerWeaponManager : MonoBehaviour
	{
		private string m_consecutiveHitWeaponId = string.Empty;
		private int m_consecutiveHitCount = 0;

		public string ConsecutiveHitWeaponId { get { return m_consecutiveHitWeaponId; } }
		public int ConsecutiveHitCount { get { return m_consecutiveHitCount; } }

		/// <summary>
		/// Whether the player's level has reached the special weapon's unlock level.
		/// </summary>
		public bool IsSpecialUnlocked
		{
			get
			{
				SpecialWeaponManifest special = EchoServiceLocator.singleton.GameInfo.GetCurrentSpecialWeapon();
				return special != null && EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel") >= special.UnlockLevel;
			}
		}

		void Awake()
		{
			// Weapons tied to a powerup have no ammo until a pickup (or the run's start) arms them.
			FireManager[] fireManagers = GetComponentsInChildren<FireManager>(true);
			for (int i = 0; i < fireManagers.Length; i++)
			{
				if (!string.IsNullOrEmpty(fireManagers[i].m_powerupCategory))
				{
					fireManagers[i].Ammo = 0;
				}
			}

			EchoSignalManager.Instance.SubscribeToSignal<string, string, int>("kChangeWeapAmmoType", OnChangeWeapAmmoType);
			EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", OnProjectileHit);
		}

		void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal<string, string, int>("kChangeWeapAmmoType", OnChangeWeapAmmoType);
			EchoSignalManager.Instance.UnsubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", OnProjectileHit);
		}

		/// <summary>
		/// Each fire manager of the category fires the new type with that much ammo from now on.
		/// </summary>
		public void OnChangeWeapAmmoType(string _category, string _projectileType, int _amount)
		{
			FireManager[] fireManagers = GetComponentsInChildren<FireManager>(true);
			for (int i = 0; i < fireManagers.Length; i++)
			{
				if (fireManagers[i].m_powerupCategory != _category)
				{
					continue;
				}
				for (int s = 0; s < fireManagers[i].m_managedShots.Count; s++)
				{
					fireManagers[i].m_managedShots[s].m_projectileType = _projectileType;
				}
				fireManagers[i].Ammo = _amount;
				fireManagers[i].enabled = true;
			}
		}

		/// <summary>
		/// A hit on a car by this car's weapon extends the streak of that weapon (a hit by another
		/// weapon starts a new one); a hit on anything else ends it.
		/// </summary>
		public void OnProjectileHit(Projectile _projectile, CarScript _launcher, CarScript _hit)
		{
			if (_launcher == null || _launcher.gameObject != gameObject)
			{
				return;
			}

			if (_hit == null)
			{
				m_consecutiveHitCount = 0;
			}
			else if (_projectile.WeaponId == m_consecutiveHitWeaponId)
			{
				m_consecutiveHitCount++;
			}
			else
			{
				m_consecutiveHitWeaponId = _projectile.WeaponId;
				m_consecutiveHitCount = 1;
			}
		}
	}
}
