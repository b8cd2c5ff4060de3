using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Device performance tier and what follows from it: how far the fog (and so the road built
	/// ahead) reaches, and the render resolution divisor. The tier is chosen from the device's
	/// memory.
	/// </summary>
	public class EchoPerformanceManager : MonoBehaviour
	{
		// Ordered from weakest to strongest; GameObjectDPLController compares with >=.
		public enum DevicePerformanceLevel
		{
			Low,
			Medium,
			High
		}

		// Least system memory (MB) for each level, indexed by DevicePerformanceLevel.
		[SerializeField]
		private int[] m_minMemorySizes;

		// Fog end distance per level, indexed by DevicePerformanceLevel.
		[SerializeField]
		private float[] m_maxFogDistances = { 400f, 700f, 1000f };

		private int m_resolutionDivisor = 1;

		public DevicePerformanceLevel CurrentDPL { get; private set; }

		public float MaxFogDistance { get { return m_maxFogDistances[(int)CurrentDPL]; } }

		/// <summary>
		/// 1 renders at full resolution, 2 at half.
		/// </summary>
		public int ResolutionDivisor
		{
			set
			{
				// Back to the full size, then down by the new divisor.
				Screen.SetResolution(Screen.width * m_resolutionDivisor / value, Screen.height * m_resolutionDivisor / value, true);
				m_resolutionDivisor = value;
				if (Debug.isDebugBuild) Debug.Log("EchoPerformanceManager: resolution " + Screen.width + "x" + Screen.height);
			}
		}

		void Awake()
		{
			// The strongest level whose least memory the device has.
			for (int i = 0; i < m_minMemorySizes.Length; i++)
				if (SystemInfo.systemMemorySize >= m_minMemorySizes[i])
					CurrentDPL = (DevicePerformanceLevel)i;
		}

		public void StartUp()
		{
			RenderSettings.fogEndDistance = MaxFogDistance;
			if (Debug.isDebugBuild) Debug.Log("EchoPerformanceManager: level " + CurrentDPL + ", fog " + MaxFogDistance);
		}
	}
}
