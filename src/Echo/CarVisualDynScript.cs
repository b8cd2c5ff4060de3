using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Visual yaw and lean of the car body from the steering value, around a base heading
	/// (0 = facing forward, 180 = driving backwards), plus a short bump when the car is hit.
	/// </summary>
	public class CarVisualDynScript : MonoBehaviour
	{
		[SerializeField]
		private Transform m_body;				// the visual body; the car itself when not set
		[SerializeField]
		private float m_yawPerSteer = 20f;		// degrees per unit of steering
		[SerializeField]
		private float m_leanPerSteer = 8f;
		[SerializeField]
		private float m_smoothing = 10f;		// per second
		[SerializeField]
		private float m_wobbleAngle = 6f;
		[SerializeField]
		private float m_wobbleLift = 0.3f;
		[SerializeField]
		private float m_wobbleTime = 0.3f;

		private float m_bodyHeading = 0f;
		private float m_heading = 0f;
		private float m_yaw = 0f;
		private float m_lean = 0f;
		private float m_wobbleTimer = 0f;
		private float m_wobbleSide = 0f;
		private Vector3 m_bodyRestPos;

		public float BodyHeading
		{
			get { return m_bodyHeading; }
			set { m_bodyHeading = value; }
		}

		void Awake()
		{
			if (m_body == null)
			{
				m_body = transform;
			}
			m_bodyRestPos = m_body.localPosition;
		}

		public void SetNewHeadingValue(float _steer)
		{
			m_heading = _steer;
		}

		/// <summary>
		/// Rolls the body away from the impact and lifts it a little, easing back over the wobble
		/// time.
		/// </summary>
		public void Wobble(Vector3 _impactPos)
		{
			m_wobbleSide = _impactPos.x <= transform.position.x ? -1f : 1f;
			m_wobbleTimer = m_wobbleTime;
		}

		void LateUpdate()
		{
			float blend = Mathf.Clamp01(Time.deltaTime * m_smoothing);
			m_yaw = Mathf.Lerp(m_yaw, m_heading * m_yawPerSteer, blend);
			m_lean = Mathf.Lerp(m_lean, -m_heading * m_leanPerSteer, blend);

			float wobble = 0f;
			if (m_wobbleTimer > 0f)
			{
				m_wobbleTimer -= Time.deltaTime;
				wobble = Mathf.Max(m_wobbleTimer, 0f) / m_wobbleTime;
			}

			if (m_body != transform)
			{
				m_body.localPosition = m_bodyRestPos + Vector3.up * (m_wobbleLift * wobble);
			}
			m_body.localRotation = Quaternion.Euler(0f, m_bodyHeading + m_yaw, m_lean + m_wobbleSide * m_wobbleAngle * wobble);
		}
	}
}
