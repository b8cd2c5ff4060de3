using UnityEngine;
using System.Collections.Generic;
using SplineKitPro;

namespace Echo
{
	/// <summary>
	/// Base of the fire managers on a car: a volley fires every managed shot, each from its
	/// launcher after its own delay, spawning its projectile type from the global prefab factory's
	/// "Weapons" category and handing the projectile its launcher, target, type and upgrade
	/// category in the spawn frame. Subclasses decide when to fire; nothing fires while disabled.
	/// </summary>
	public class FireManager : MonoBehaviour
	{
		public List<ManagedShot> m_managedShots = new List<ManagedShot>();
		public string m_powerupCategory;		// weapon id this manager fires for the player (empty = always armed)

		[SerializeField]
		protected int m_weaponUpgradeCategory = 0;	// slot of the car's weapon levels
		[SerializeField]
		protected int m_ammo = -1;				// volleys left; below 0 = unlimited

		private class DelayedShot
		{
			public ManagedShot Shot;
			public GameObject Target;
			public float Timer;
		}
		private List<DelayedShot> m_delayedShots = new List<DelayedShot>();

		public int Ammo
		{
			get { return m_ammo; }
			set { m_ammo = value; }
		}

		public CarScript Car
		{
			get { return GetComponentInParent<CarScript>(); }
		}

		/// <summary>
		/// What the shots home on: the car's weapon target.
		/// </summary>
		protected virtual GameObject GetTarget()
		{
			CarScript car = Car;
			return car != null ? car.Target : null;
		}

		/// <summary>
		/// Fires one volley at the current target if there is ammo; one volley uses one ammo,
		/// none while the car has infinite weapons.
		/// </summary>
		protected bool FireVolley()
		{
			if (m_ammo == 0)
			{
				return false;
			}
			CarScript car = Car;
			if (m_ammo > 0 && (car == null || !car.InfiniteWeapons))
			{
				m_ammo--;
			}

			GameObject target = GetTarget();
			for (int i = 0; i < m_managedShots.Count; i++)
			{
				if (m_managedShots[i].m_delay > 0f)
				{
					DelayedShot delayed = new DelayedShot();
					delayed.Shot = m_managedShots[i];
					delayed.Target = target;
					delayed.Timer = m_managedShots[i].m_delay;
					m_delayedShots.Add(delayed);
				}
				else
				{
					FireShot(m_managedShots[i], target);
				}
			}
			return true;
		}

		/// <summary>
		/// Drops the shots still waiting for their delay.
		/// </summary>
		public virtual void ClearDelayedShots()
		{
			m_delayedShots.Clear();
		}

		protected virtual void Update()
		{
			for (int i = 0; i < m_delayedShots.Count; )
			{
				m_delayedShots[i].Timer -= Time.deltaTime;
				if (m_delayedShots[i].Timer <= 0f)
				{
					DelayedShot delayed = m_delayedShots[i];
					m_delayedShots.RemoveAt(i);
					FireShot(delayed.Shot, delayed.Target);
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Spawns one shot at its launcher (this object when it has none), turned by its spread,
		/// and hands the projectile its launcher, target, type and upgrade category.
		/// </summary>
		protected virtual GameObject FireShot(ManagedShot _shot, GameObject _target)
		{
			Transform muzzle = _shot.m_launcher != null ? _shot.m_launcher.transform : transform;
			Quaternion rotation = muzzle.rotation * Quaternion.Euler(-_shot.m_vSpread, _shot.m_hSpread, 0f);
			GameObject projectileObj = EchoServiceLocator.singleton.GlobalPrefabFactory.GetSpecific("Weapons", _shot.m_projectileType, muzzle.position, rotation);
			if (projectileObj == null)
			{
				if (Debug.isDebugBuild) Debug.Log("FireManager: no \"Weapons\" prefab named " + _shot.m_projectileType);
				return null;
			}

			IProjectile[] projectiles = projectileObj.GetComponents<IProjectile>();
			for (int i = 0; i < projectiles.Length; i++)
			{
				projectiles[i].SetWeaponUpgradeCategory(m_weaponUpgradeCategory);
				projectiles[i].SetTypeId(_shot.m_projectileType);
				projectiles[i].SetLauncher(muzzle.gameObject);
				projectiles[i].SetTarget(_target, _shot.m_pitchSmoother, _shot.m_headingSmoother, _shot.m_homingRadius);
			}

			LobProjectile lob = projectileObj.GetComponent<LobProjectile>();
			if (lob != null)
			{
				lob.Car = Car;
				// The lob rides its own copy of its spline prefab, laid from the muzzle; the lob
				// removes that copy when it goes.
				SKSplineAnimator splineAnim = projectileObj.GetComponent<SKSplineAnimator>();
				if (splineAnim != null && splineAnim.SplineGameObject != null)
				{
					splineAnim.SplineGameObject = Instantiate(splineAnim.SplineGameObject, muzzle.position, rotation);
					splineAnim.tVal = 0f;
				}
			}
			return projectileObj;
		}
	}
}
