using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Player swipe driving: while enabled, the input manager's horizontal drag moves the car
	/// sideways (scaled by SwipeSensitivity), kept on the road. Also holds the tint of the
	/// player's bullets.
	/// </summary>
	public class PlayerDyn : MonoBehaviour
	{
		private static float s_swipeSensitivity = 5f;

		[SerializeField]
		private Color m_bulletTint = Color.white;
		[SerializeField]
		private float m_metersPerScreen = 3f;		// sideways metres per screen width of drag at sensitivity 1
		[SerializeField]
		private float m_steerSpeed = 15f;			// per second, how fast the car closes on the steered x
		[SerializeField]
		private float m_clampDist = 22.0f;			// feet either side of the road centre

		private float m_targetX;

		/// <summary>
		/// Debug-tunable from 1 to 15.
		/// </summary>
		public static float SwipeSensitivity
		{
			get { return s_swipeSensitivity; }
			set { s_swipeSensitivity = value; }
		}

		public Color BulletTint { get { return m_bulletTint; } }

		void OnEnable()
		{
			m_targetX = transform.position.x;
		}

		void Update()
		{
			IESPInput input = EchoServiceLocator.singleton.InputManager;
			if (input == null)
			{
				return;
			}
			float limit = m_clampDist * MathHelper.FeetToMeters;
			m_targetX = Mathf.Clamp(m_targetX + input.SteerDelta * s_swipeSensitivity * m_metersPerScreen, -limit, limit);
		}

		void FixedUpdate()
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			Vector3 pos = rb != null ? rb.position : transform.position;
			float newX = Mathf.Lerp(pos.x, m_targetX, Mathf.Clamp01(Time.fixedDeltaTime * m_steerSpeed));

			CarVisualDynScript carVis = GetComponent<CarVisualDynScript>();
			if (carVis != null)
			{
				carVis.SetNewHeadingValue(newX - pos.x);
			}

			pos.x = newX;
			if (rb != null)
			{
				rb.position = pos;
			}
			else
			{
				transform.position = pos;
			}
		}
	}
}
