// The world: road, traffic, pickups, spawners, camera, sound, device performance and the debug menu.
using UnityEngine;

namespace Echo.Start
{
	public static class World
	{
		public static GameObject DebugMenuPrefab() { return Kit.Prefab("DebugMenu", typeof(DebugMenu), typeof(FPSDisplay)); }
		public static SoundManager SoundManagerPrefab() { return Kit.Prefab("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>(); }
		public static GameObject PerformanceManagerPrefab() { return Kit.Prefab("EchoPerformanceManager", typeof(EchoPerformanceManager)); }
		public static GameObject RoadBuilderPrefab() { return Kit.Prefab("RoadBuilder", typeof(RoadBuilder)); }
		public static GameObject AiSpawnerPrefab() { return Kit.Prefab("AiChaserSpawner", typeof(AiChaserSpawnerScript)); }
		public static GameObject FodderSpawnerPrefab() { return Kit.Prefab("EndlessFodderSpawner", typeof(EndlessFodderSpawner)); }
		public static GameObject CameraManagerPrefab() { return Kit.Prefab("CarCameraMgr", typeof(CarCameraMgr)); }

		public static void AddPrefabs(PrefabMap map)
		{
		}

		public static void AddToLevel(GameObject modeRoot)
		{
		}
	}
}
