using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Keeps a wave AI car at its slot ahead of the player: the slot is the base separation plus
	/// one gap per rank (the spawner ranks the cars by separation every frame, nearest first),
	/// reached by easing the car's target speed around the player's speed.
	/// </summary>
	public class AiChaseBehavior : MonoBehaviour
	{
		public enum SmartAiMode
		{
			saiSpawnedAndWaiting,		// hot-swapped ahead: keeps its speed until the player reaches its slot
			saiSideWipe,				// spawned beside the player: sweeps into the player's lane, then chases
			saiSpawnedAndRacingAhead,	// spawned behind: keeps its speed until it reaches its slot
			saiChasing					// holds its slot
		}

		[SerializeField]
		private float m_baseSeparation = 25f;
		[SerializeField]
		private float m_gapPerIndex = 10f;
		[SerializeField]
		private float m_speedPerMeter = 1f;
		[SerializeField]
		private float m_maxSpeedDelta = 30f;

		private SmartAiMode m_aiMode = SmartAiMode.saiChasing;
		private int m_aiIndex;
		private float m_extraGap;
		private CarScript m_car;

		public SmartAiMode AiMode
		{
			get { return m_aiMode; }
			set { m_aiMode = value; }
		}

		/// <summary>
		/// How far the car is ahead of the player along z (negative behind).
		/// </summary>
		public float CurrentSeparationDistance
		{
			get { return transform.position.z - EchoServiceLocator.singleton.PlayerCar.transform.position.z; }
		}

		public void SetAiIndex(int _index)
		{
			m_aiIndex = _index;
		}

		public int GetAiIndex()
		{
			return m_aiIndex;
		}

		/// <summary>
		/// A car nearer the player died: its slot closes with the next ranking, and any gap this
		/// car opened closes too.
		/// </summary>
		public void SlowDownToCloseGap()
		{
			m_extraGap = Mathf.Max(0f, m_extraGap - m_gapPerIndex);
		}

		/// <summary>
		/// Moves this car one gap further ahead, making room for the next wave behind it.
		/// </summary>
		public void SpeedUpToCreateGap()
		{
			m_extraGap += m_gapPerIndex;
		}

		void Awake()
		{
			m_car = GetComponent<CarScript>();
		}

		void Update()
		{
			CarScript player = EchoServiceLocator.singleton.PlayerCar;
			if (player == null)
				return;

			float slot = m_baseSeparation + m_aiIndex * m_gapPerIndex + m_extraGap;
			float separation = CurrentSeparationDistance;

			if (m_aiMode == SmartAiMode.saiSpawnedAndWaiting && separation <= slot)
			{
				m_aiMode = SmartAiMode.saiChasing;
			}
			else if (m_aiMode == SmartAiMode.saiSpawnedAndRacingAhead && separation >= slot)
			{
				m_aiMode = SmartAiMode.saiChasing;
			}
			else if (m_aiMode == SmartAiMode.saiSideWipe && separation >= 0f)
			{
				// Level with the player: sweep one lane towards it.
				AiNavBrain navBrain = GetComponent<AiNavBrain>();
				if (player.transform.position.x < transform.position.x)
					navBrain.BumpPlayerToLeft();
				else
					navBrain.BumpPlayerToRight();
				m_aiMode = SmartAiMode.saiChasing;
			}

			if (m_aiMode == SmartAiMode.saiChasing)
			{
				float speedDelta = Mathf.Clamp((slot - separation) * m_speedPerMeter, -m_maxSpeedDelta, m_maxSpeedDelta);
				m_car.SetTargetSpeed(player.Speed + speedDelta);
			}
		}
	}
}
