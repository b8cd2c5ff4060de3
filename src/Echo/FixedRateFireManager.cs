using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Fires a volley every FireInterval seconds while enabled; with OnlyOnInputDown, only while
	/// the player holds the input (the first volley as soon as it goes down).
	/// </summary>
	public class FixedRateFireManager : FireManager
	{
		[SerializeField]
		private bool m_onlyOnInputDown = false;
		[SerializeField]
		private float m_fireInterval = 0.5f;

		private float m_fireTimer = 0f;

		public bool OnlyOnInputDown
		{
			get { return m_onlyOnInputDown; }
			set { m_onlyOnInputDown = value; }
		}

		public float FireInterval
		{
			get { return m_fireInterval; }
			set { m_fireInterval = value; }
		}

		protected override void Update()
		{
			base.Update();

			m_fireTimer -= Time.deltaTime;
			if (m_fireTimer <= 0f)
			{
				if (!m_onlyOnInputDown || EchoServiceLocator.singleton.InputManager.IsInputDown)
				{
					FireVolley();
					m_fireTimer = m_fireInterval;
				}
			}
		}
	}
}
