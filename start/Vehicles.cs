// The cars and their weapons: input managers, the global prefab map (projectiles), the stun
// shockwave, and the level's car, boss and weapon categories.
using UnityEngine;

namespace Echo.Start
{
	public static class Vehicles
	{
		public static GameObject InputManagerKeyboardPrefab() { return Kit.Prefab("InputManagerKeyboard", typeof(InputManagerKeyboard)); }
		public static GameObject InputManagerIPhonePrefab() { return Kit.Prefab("InputManagerIPhone", typeof(InputManagerIPhone)); }
		public static GameObject GlobalPrefabMapPrefab() { return Kit.Prefab("GlobalPrefabMap", typeof(PrefabMap)); }
		public static GameObject StunShockwavePrefab() { return Kit.Prefab("StunShockwave"); }
		public static GameObject AiSpawnerPrefab() { return Kit.Prefab("AiChaserSpawner", typeof(AiChaserSpawnerScript)); }

		public static void AddPrefabs(PrefabMap map)
		{
		}
	}
}
