// Stands in for UnityEngine.SceneManagement of the Unity engine: LoadScene destroys what isn't kept by
// DontDestroyOnLoad and runs the scene builder that the host registered under that name (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_name;
		internal Scene(string name) { m_name = name; }
		public string name { get { return m_name; } }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
		public static Scene GetActiveScene() { return new Scene(EngineHost.s_activeScene); }
	}
}
