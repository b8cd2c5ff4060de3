// Stands in for SplineKit Pro's SKSplineAnimator and SKCmd: moves its GameObject along the SKSpline
// on SplineGameObject. Each frame while enabled and Run, Velocity grows by Acceleration, the
// progress tVal (fraction of the spline's length) grows by Velocity * dt / length, the object is
// placed on the spline facing along it, and every command passed since the last frame is sent
// (SendMessage, no receiver required) to this GameObject with an SKCmd. On reaching the end it
// emits "kSplineAnimComplete" (with itself) on SKSplineSignalManager.Instance and stays there
// until tVal is set back below 1.
using System.Collections.Generic;
using UnityEngine;

namespace SplineKitPro
{
	/// <summary>The parameter a spline command's receiver gets.</summary>
	public class SKCmd
	{
		public GameObject GameObj;

		public SKCmd(GameObject gameObj) { GameObj = gameObj; }
	}

	public class SKSplineAnimator : MonoBehaviour
	{
		public const string kSplineAnimComplete = "kSplineAnimComplete";

		[SerializeField] private GameObject m_splineGameObject;
		[SerializeField] private bool m_run = true;
		[SerializeField] private float m_tVal = 0f;
		[SerializeField] private float m_velocity = 10f;
		[SerializeField] private float m_acceleration = 0f;

		class Delayed { public float remaining; public SKSplineCommand cmd; }
		private List<Delayed> m_delayed = new List<Delayed>();

		public GameObject SplineGameObject
		{
			get { return m_splineGameObject; }
			set { m_splineGameObject = value; }
		}

		/// <summary>The SKSpline on SplineGameObject (null when there is none or it was destroyed).</summary>
		public SKSpline Spline
		{
			get { return m_splineGameObject == null ? null : m_splineGameObject.GetComponent<SKSpline>(); }
		}

		public bool Run { get { return m_run; } set { m_run = value; } }
		public float tVal { get { return m_tVal; } set { m_tVal = value; } }
		/// <summary>Units per second along the spline.</summary>
		public float Velocity { get { return m_velocity; } set { m_velocity = value; } }
		/// <summary>Units per second per second.</summary>
		public float Acceleration { get { return m_acceleration; } set { m_acceleration = value; } }

		/// <summary>Places the object on the spline at the current tVal.</summary>
		public void Evaluate()
		{
			SKSpline spline = Spline;
			if(spline != null) Place(spline, m_tVal);
		}

		/// <summary>Drops the commands passed but waiting for their delay.</summary>
		public void ClearDelayedCommands()
		{
			m_delayed.Clear();
		}

		/// <summary>
		/// Bank (roll about the forward axis, degrees) for the bend ahead: the signed turn, in
		/// radians about world up, from the direction at tVal to the direction lookAheadScalar
		/// seconds ahead at the current Velocity, times amplifier, clamped to +-maxBank. A right
		/// turn gives a negative angle (the right side dips into the turn).
		/// </summary>
		public float GetBank(float lookAheadScalar, float amplifier, float maxBank)
		{
			SKSpline spline = Spline;
			if(spline == null) return 0f;
			float length = spline.Length;
			if(length <= 0f) return 0f;
			float ahead = Mathf.Clamp01(m_tVal + Mathf.Abs(m_velocity) * lookAheadScalar / length);
			Vector3 a = spline.GetTangent(m_tVal);
			Vector3 b = spline.GetTangent(ahead);
			float cross = a.z * b.x - a.x * b.z;   // > 0 when b is clockwise from a seen from above
			float dot = a.x * b.x + a.z * b.z;
			float turn = Mathf.Atan2(cross, dot);
			return Mathf.Clamp(-turn * amplifier, -maxBank, maxBank);
		}

		void Update()
		{
			float dt = Time.deltaTime;
			SendDelayed(dt);

			if(!m_run) return;
			SKSpline spline = Spline;
			if(spline == null || m_tVal >= 1f) return;

			m_velocity += m_acceleration * dt;
			float length = spline.Length;
			float prev = m_tVal;
			float next = length > 0f ? Mathf.Clamp01(prev + m_velocity * dt / length) : 1f;
			m_tVal = next;
			Place(spline, next);

			if(next > prev)
			{
				// commands in (prev, next]; those at 0 also on the first step off the start
				List<SKSplineCommand> passed = new List<SKSplineCommand>();
				foreach(SKSplineCommand c in spline.m_commands)
					if((c.t > prev || (c.t <= 0f && prev <= 0f)) && c.t <= next) passed.Add(c);
				passed.Sort((x, y) => x.t.CompareTo(y.t));
				foreach(SKSplineCommand c in passed)
				{
					if(c.delay > 0f) m_delayed.Add(new Delayed { remaining = c.delay, cmd = c });
					else Send(c);
				}
			}

			if(next >= 1f)
				SKSplineSignalManager.Instance.EmitSignal<SKSplineAnimator>(kSplineAnimComplete, this);
		}

		void SendDelayed(float dt)
		{
			if(m_delayed.Count == 0) return;
			List<SKSplineCommand> due = new List<SKSplineCommand>();
			for(int i = 0; i < m_delayed.Count; i++)
			{
				m_delayed[i].remaining -= dt;
				if(m_delayed[i].remaining <= 0f) { due.Add(m_delayed[i].cmd); m_delayed.RemoveAt(i); i--; }
			}
			foreach(SKSplineCommand c in due) Send(c);
		}

		void Send(SKSplineCommand c)
		{
			if(string.IsNullOrEmpty(c.functionName)) return;
			gameObject.SendMessage(c.functionName, new SKCmd(c.gameObj), SendMessageOptions.DontRequireReceiver);
		}

		void Place(SKSpline spline, float t)
		{
			Vector3 pos, tangent;
			spline.Sample(t, out pos, out tangent);
			transform.position = pos;
			if(tangent != Vector3.zero) transform.rotation = Quaternion.LookRotation(tangent, Vector3.up);
		}
	}
}
