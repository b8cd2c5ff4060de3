using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Frames-per-second overlay on the debug menu object: counts frames each real second and
	/// draws the rate while enabled.
	/// </summary>
	public class FPSDisplay : MonoBehaviour
	{
		private int m_frames;
		private float m_elapsed;

		public float FPS { get; private set; }

		void Update()
		{
			m_frames++;
			m_elapsed += Time.unscaledDeltaTime;
			if (m_elapsed >= 1f)
			{
				FPS = m_frames / m_elapsed;
				m_frames = 0;
				m_elapsed = 0f;
			}
		}

		void OnGUI()
		{
			GUILayout.Label("FPS: " + FPS.ToString("F1"));
		}
	}
}
