// The boot scene: one EchoServiceLocator whose manager and gameplay prefab fields hold prefabs of
// the game's classes, as the scene file would.
using AssetBundles;
using UnityEngine;

namespace Echo.Start
{
	public static class BootScene
	{
		/// <summary>
		/// Creates the scene's only locator and fills its prefab fields through Kit.Set, each field
		/// given by its name as a string, so renaming a field in EchoServiceLocator means changing
		/// the matching string here.
		/// </summary>
		public static void Build()
		{
			// The catalogue must exist first: the inventory manager prefab copies Progress's car,
			// weapon and loot box lists, and the garage reads the skins.
			Progress.BuildCatalogue();
			GameObject go = new GameObject("EchoServiceLocator");
			// The object stays inactive while the component is added and filled, so the locator's
			// Awake does not run while its fields are empty.
			go.SetActive(false);
			EchoServiceLocator locator = go.AddComponent<EchoServiceLocator>();
			Kit.Set(locator, "m_echoLocalizationManagerPrefab", Framework.LocalizationManagerPrefab());
			Kit.Set(locator, "m_gameInfoPrefab", Progress.GameInfoPrefab());
			Kit.Set(locator, "m_inputManagerKeyboardPrefab", Vehicles.InputManagerKeyboardPrefab());
			Kit.Set(locator, "m_inputManagerIPhonePrefab", Vehicles.InputManagerIPhonePrefab());
			Kit.Set(locator, "m_debugMenuPrefab", World.DebugMenuPrefab());
			Kit.Set(locator, "m_adManagerPrefab", Progress.AdManagerPrefab());
			Kit.Set(locator, "m_statsManagerPrefab", Progress.StatsManagerPrefab());
			Kit.Set(locator, "m_inventoryManagerPrefab", Progress.InventoryManagerPrefab());
			Kit.Set(locator, "m_soundManagerPrefab", World.SoundManagerPrefab());
			Kit.Set(locator, "m_authenticationManagerPrefab", Framework.AuthenticationManagerPrefab());
			Kit.Set(locator, "m_socialManagerPrefab", Progress.SocialManagerPrefab());
			Kit.Set(locator, "m_performanceManagerPrefab", World.PerformanceManagerPrefab());
			Kit.Set(locator, "m_assetBundleManagerPrefab", Kit.Prefab("AssetBundleManager", typeof(AssetBundleManager)));
			Kit.Set(locator, "m_PoolableManager", Framework.PoolableManagerPrefab());
			Kit.Set(locator, "m_echoAnalyticsManagerPrefab", Kit.Prefab("EchoAnalyticsManager"));
			Kit.Set(locator, "m_echoCrashReportManagerPrefab", Kit.Prefab("EchoCrashReportManager"));
			Kit.Set(locator, "m_ftueManagerPrefab", Progress.FtueManagerPrefab());
			Kit.Set(locator, "m_resourceManagerPrefab", Kit.Prefab("ResourceManager", typeof(ResourceManager)));
			Kit.Set(locator, "m_economyManagerPrefab", Progress.EconomyManagerPrefab());
			Kit.Set(locator, "m_notificationManagerPrefab", Progress.NotificationManagerPrefab());
			Kit.Set(locator, "m_missionManagerPrefab", Progress.MissionManagerPrefab());
			Kit.Set(locator, "m_laneBuilderPrefab", World.RoadBuilderPrefab());
			Kit.Set(locator, "m_aiSpawnerPrefab", Vehicles.AiSpawnerPrefab());
			Kit.Set(locator, "m_fodderSpawnerPrefab", World.FodderSpawnerPrefab());
			Kit.Set(locator, "m_cameraManagerPrefab", World.CameraManagerPrefab());
			Kit.Set(locator, "m_globalPrefabMapPrefab", Vehicles.GlobalPrefabMapPrefab());
			Kit.Set(locator, "m_stunShockwavePrefab", Vehicles.StunShockwavePrefab());
			// Activating it last runs the locator's Awake and OnEnable with every field set.
			go.SetActive(true);
		}
	}
}
