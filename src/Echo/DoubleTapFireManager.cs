using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Fires a volley when the player double taps, at most once per m_cooldown seconds.
	/// </summary>
	public class DoubleTapFireManager : FireManager
	{
		public float m_cooldown = 1f;

		private float m_cooldownTimer = 0f;

		protected override void Update()
		{
			base.Update();

			m_cooldownTimer -= Time.deltaTime;
			if (m_cooldownTimer <= 0f && EchoServiceLocator.singleton.InputManager.DoubleTapped)
			{
				FireVolley();
				m_cooldownTimer = m_cooldown;
			}
		}
	}
}
