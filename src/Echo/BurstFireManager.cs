using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Fires bursts of ProjectilesPerBurst volleys at ProjectilesPerSec: on the player's tap or
	/// swipe when one of those is chosen, otherwise every BurstInterval seconds (an interval of 0
	/// or less: only when Shoot is called, as the copter's spline commands do).
	/// </summary>
	public class BurstFireManager : FireManager
	{
		[SerializeField]
		private bool m_useTapToShoot = false;
		[SerializeField]
		private bool m_useSwipeUpToShoot = false;
		[SerializeField]
		private bool m_useSwipeDownToShoot = false;
		[SerializeField]
		private int m_projectilesPerSec = 5;
		[SerializeField]
		private int m_projectilesPerBurst = 3;
		[SerializeField]
		private float m_burstInterval = 2f;

		private float m_burstTimer;
		private int m_burstVolleysLeft;
		private float m_volleyTimer;
		private GameObject m_target;
		private bool m_hasTarget;

		public bool UseTapToShoot { get { return m_useTapToShoot; } set { m_useTapToShoot = value; } }
		public bool UseSwipeUpToShoot { get { return m_useSwipeUpToShoot; } set { m_useSwipeUpToShoot = value; } }
		public bool UseSwipeDownToShoot { get { return m_useSwipeDownToShoot; } set { m_useSwipeDownToShoot = value; } }
		public int ProjectilesPerSec { get { return m_projectilesPerSec; } set { m_projectilesPerSec = value; } }
		public int ProjectilesPerBurst { get { return m_projectilesPerBurst; } set { m_projectilesPerBurst = value; } }
		public float BurstInterval { get { return m_burstInterval; } set { m_burstInterval = value; } }
		public float BurstTimer { get { return m_burstTimer; } set { m_burstTimer = value; } }

		void Start()
		{
			m_burstTimer = m_burstInterval;
		}

		/// <summary>
		/// Aim at this object from now on instead of the car's target (null = fire unaimed).
		/// </summary>
		public void SetTarget(GameObject _target)
		{
			m_target = _target;
			m_hasTarget = true;
		}

		protected override GameObject GetTarget()
		{
			return m_hasTarget ? m_target : base.GetTarget();
		}

		/// <summary>
		/// One burst now: its first volley at once, the rest at ProjectilesPerSec while enabled.
		/// </summary>
		public void Shoot()
		{
			m_burstVolleysLeft = m_projectilesPerBurst;
			m_volleyTimer = 0f;
			UpdateBurst();
		}

		/// <summary>
		/// Also ends the burst under way.
		/// </summary>
		public override void ClearDelayedShots()
		{
			base.ClearDelayedShots();
			m_burstVolleysLeft = 0;
		}

		protected override void Update()
		{
			base.Update();

			m_volleyTimer -= Time.deltaTime;
			UpdateBurst();

			if (m_useTapToShoot || m_useSwipeUpToShoot || m_useSwipeDownToShoot)
			{
				IESPInput input = EchoServiceLocator.singleton.InputManager;
				if ((m_useTapToShoot && input.Tapped) || (m_useSwipeUpToShoot && input.SwipedUp) || (m_useSwipeDownToShoot && input.SwipedDown))
				{
					Shoot();
				}
			}
			else if (m_burstInterval > 0f)
			{
				m_burstTimer -= Time.deltaTime;
				if (m_burstTimer <= 0f)
				{
					m_burstTimer = m_burstInterval;
					Shoot();
				}
			}
		}

		private void UpdateBurst()
		{
			while (m_burstVolleysLeft > 0 && m_volleyTimer <= 0f)
			{
				m_burstVolleysLeft--;
				m_volleyTimer += 1f / m_projectilesPerSec;
				FireVolley();
			}
		}
	}
}
