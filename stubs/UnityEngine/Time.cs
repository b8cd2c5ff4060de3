// Stands in for UnityEngine.Time of the Unity engine: the clock of the player loop, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_deltaTime;
		internal static float s_unscaledDeltaTime;
		internal static float s_time;
		internal static float s_unscaledTime;
		internal static float s_realtime;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static float s_timeScale = 1f;
		internal static float s_maximumDeltaTime = 1f / 3f;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		// Inside FixedUpdate Unity answers the fixed step, as here.
		public static float deltaTime { get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		/// <summary>
		/// Unlike Unity, which answers Time.fixedTime for time while inside FixedUpdate, this
		/// getter ignores s_inFixedStep and always gives s_time.
		/// </summary>
		public static float time { get { return s_time; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
		public static float maximumDeltaTime { get { return s_maximumDeltaTime; } set { s_maximumDeltaTime = value; } }

		internal static void Reset()
		{
			s_deltaTime = s_unscaledDeltaTime = s_time = s_unscaledTime = s_realtime = 0f;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1f;
			s_maximumDeltaTime = 1f / 3f;
			s_frameCount = 0;
			s_inFixedStep = false;
		}
	}
}
