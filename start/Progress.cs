// The player's progress and the platform services for the boot scene: save data, catalogue, stats,
// missions, tutorial, store, notifications, sign-in and ads, with the catalogue's manifests.
using UnityEngine;

namespace Echo.Start
{
	public static class Progress
	{
		public static GameObject GameInfoPrefab() { return Kit.Prefab("GameInfo", typeof(GameInfo)); }
		public static GameObject AdManagerPrefab() { return Kit.Prefab("AdManager", typeof(AdManager)); }
		public static GameObject StatsManagerPrefab() { return Kit.Prefab("StatsManager", typeof(StatsManager)); }
		public static GameObject InventoryManagerPrefab() { return Kit.Prefab("InventoryManager", typeof(InventoryManager)); }
		public static EchoSocialManager SocialManagerPrefab() { return Kit.Prefab("EchoSocialManager", typeof(EchoSocialManager)).GetComponent<EchoSocialManager>(); }
		public static FTUEManager FtueManagerPrefab() { return Kit.Prefab("FTUEManager", typeof(FTUEManager)).GetComponent<FTUEManager>(); }
		public static EchoEconomyManager EconomyManagerPrefab() { return Kit.Prefab("EchoEconomyManager", typeof(EchoEconomyManager)).GetComponent<EchoEconomyManager>(); }
		public static EchoNotificationManager NotificationManagerPrefab() { return Kit.Prefab("EchoNotificationManager", typeof(EchoNotificationManager)).GetComponent<EchoNotificationManager>(); }
		public static MissionManager MissionManagerPrefab() { return Kit.Prefab("MissionManager", typeof(MissionManager)).GetComponent<MissionManager>(); }
	}
}
