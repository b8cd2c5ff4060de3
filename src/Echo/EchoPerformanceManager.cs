using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Device performance tier and what follows from it: how far the fog (and so the road built
	/// ahead) reaches, and the render resolution divisor. The stand-in has no device query, so the
	/// tier is the serialized one.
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

		[SerializeField]
		private DevicePerformanceLevel m_deviceLevel = DevicePerformanceLevel.High;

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
				m_resolutionDivisor = value;
				if (Debug.isDebugBuild) Debug.Log("EchoPerformanceManager: resolution " + (Screen.width / m_resolutionDivisor) + "x" + (Screen.height / m_resolutionDivisor));
			}
		}

		void Awake()
		{
			CurrentDPL = m_deviceLevel;
		}

		public void StartUp()
		{
			RenderSettings.fogEndDistance = MaxFogDistance;
			if (Debug.isDebugBuild) Debug.Log("EchoPerformanceManager: level " + CurrentDPL + ", fog " + MaxFogDistance);
		}
	}
}
