// Stands in for nothing of Unity's own: one call that puts back the static state kept by the engine-module
// stand-ins (input, IMGUI, shader globals, render settings, social platform, store, analytics, Android calls);
// EngineHost.Reset calls it.
using UnityEngine.Purchasing;

namespace UnityEngine
{
	public static class EngineModules
	{
		public static void Reset()
		{
			Input.Reset();
			GUIHost.Reset();
			Shader.Reset();
			RenderSettings.Reset();
			Social.Reset();
			FakeStore.Reset();
			UnityEngine.Analytics.Analytics.Reset();
			AndroidJavaClass.Reset();
		}
	}
}
