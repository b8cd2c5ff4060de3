using UnityEngine;

namespace Echo
{
	/// <summary>
	/// On every car (player, AI, fodder, bosses): its speed (through its Propulsion when it has
	/// one), weapon target, armour and weapon levels, tunnel and knocked-over state, hit wobble and
	/// blowing up.
	/// </summary>
	public class CarScript : MonoBehaviour
	{
		public const int kMaxArmorLevel = 7;

		[SerializeField]
		private int m_armorLevel = 0;
		[SerializeField]
		private float m_weaponUpgradePerLevel = 0.1f;	// damage fraction added per weapon level
		[SerializeField]
		private int[] m_weaponLevels = new int[3];

		private GameObject m_target;
		private float m_speed;
		private float m_targetSpeed;
		private bool m_inDividedTunnel;
		private bool m_tumbling;

		public bool KillerWeapons { get; set; }
		public bool InfiniteWeapons { get; set; }

		public GameObject Target { get { return m_target; } }
		public bool InDividedTunnel { get { return m_inDividedTunnel; } }
		public bool Tumbling { get { return m_tumbling; } }

		/// <summary>
		/// Setting applies at once and also resets the target speed (as Propulsion.Speed does).
		/// </summary>
		public float Speed
		{
			get
			{
				Propulsion propulsion = GetComponent<Propulsion>();
				return propulsion != null ? propulsion.Speed : m_speed;
			}
			set
			{
				Propulsion propulsion = GetComponent<Propulsion>();
				if (propulsion != null)
				{
					propulsion.Speed = value;
				}
				m_speed = value;
				m_targetSpeed = value;
			}
		}

		/// <summary>
		/// The speed eases toward this value.
		/// </summary>
		public void SetTargetSpeed(float _speed)
		{
			Propulsion propulsion = GetComponent<Propulsion>();
			if (propulsion != null)
			{
				propulsion.SetTargetSpeed(_speed);
			}
			m_targetSpeed = _speed;
		}

		/// <summary>
		/// The car's weapon target (null = none).
		/// </summary>
		public void SetTarget(GameObject _target)
		{
			m_target = _target;
		}

		public void SetArmorLevel(int _level)
		{
			m_armorLevel = Mathf.Clamp(_level, 0, kMaxArmorLevel);
		}

		public int GetArmorLevel()
		{
			return m_armorLevel;
		}

		public void SetWeaponLevel(int _slot, int _level)
		{
			m_weaponLevels[_slot] = _level;
		}

		/// <summary>
		/// Damage added by the weapon level of that category, as a fraction: level 3 at 0.1 per
		/// level gives 0.3 (30% more).
		/// </summary>
		public float GetWeaponUpgradePercentage(int _category)
		{
			return m_weaponLevels[_category] * m_weaponUpgradePerLevel;
		}

		public void WobbleImpact(Vector3 _impactPos, string _hitByType)
		{
			CarVisualDynScript carVis = GetComponent<CarVisualDynScript>();
			if (carVis != null)
			{
				carVis.Wobble(_impactPos);
			}
		}

		/// <summary>
		/// Knocks the car over and takes all its health (the player's weapons did it); a car
		/// without health is removed.
		/// </summary>
		public void BlowUpCar()
		{
			m_tumbling = true;
			HealthComp health = GetComponent<HealthComp>();
			if (health != null)
			{
				CarScript player = EchoServiceLocator.singleton.PlayerCar;
				health.AddDelta(-health.Health, transform.position, player != null ? player.gameObject : null, "BlowUpCar");
			}
			else
			{
				VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject, 0f);
			}
		}

		// Sent by HealthComp: a dead car is knocked over and no longer an obstacle.
		void HealthWentToZero(string _hitByType)
		{
			m_tumbling = true;
		}

		// Sent when the car is taken from its pool.
		void InitializeForActivate()
		{
			m_tumbling = false;
			m_inDividedTunnel = false;
		}

		void OnEnable()
		{
			InitializeForActivate();
		}

		/// <summary>
		/// A car without Propulsion moves itself forward, easing toward its target speed.
		/// </summary>
		void FixedUpdate()
		{
			if (GetComponent<Propulsion>() != null || Propulsion.PropulsionPaused)
			{
				return;
			}
			m_speed = Mathf.Lerp(m_speed, m_targetSpeed, Time.fixedDeltaTime * 5.0f);
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb != null)
			{
				rb.position = rb.position + new Vector3(0f, 0f, m_speed * Time.fixedDeltaTime);
			}
			else
			{
				transform.position = transform.position + new Vector3(0f, 0f, m_speed * Time.fixedDeltaTime);
			}
		}

		/// <summary>
		/// Road tile triggers tell whether the car is in a tunnel split by a centre divider.
		/// </summary>
		void OnTriggerEnter(Collider _other)
		{
			Transform parent = _other.transform.parent;
			RoadTileScript road = parent != null ? parent.GetComponent<RoadTileScript>() : null;
			if (road != null)
			{
				m_inDividedTunnel = road.MyTileType == RoadTileScript.TileType.Tunnel && road.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked;
			}
		}
	}
}
