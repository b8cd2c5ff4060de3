// The start's entry to the game: sets up the engine stand-in, registers the scenes and loads the boot scene.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Echo.Start
{
	public static class Game
	{
		public const string BootSceneName = "Boot";

		public static void Boot(string persistentDataPath)
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = persistentDataPath;
			// The project's physics settings: the cars' near-miss zones (Ignore Raycast) don't touch pickups.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Pickup"));
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
			EngineHost.RegisterScene(BootSceneName, BootScene.Build);
			EngineHost.RegisterScene(LevelScene.Name, LevelScene.Build);
			SceneManager.LoadScene(BootSceneName);
		}
	}
}
