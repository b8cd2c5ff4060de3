// Stands in for UnityEngine.SceneManagement of the Unity engine: LoadScene destroys what isn't kept by
// DontDestroyOnLoad and runs the scene builder that the host registered under that name (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
	}
}
