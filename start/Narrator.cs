// What the start prints of a run besides the game's own logs: the game's signals for kills,
// pickups and weapons, and every few seconds where the player is and what is on the road.
using UnityEngine;

namespace Echo.Start
{
	public static class Narrator
	{
		public static void Attach()
		{
			EchoSignalManager hub = EchoSignalManager.Instance;
			hub.SubscribeToSignal<string, string, int>("kChangeWeapAmmoType", (category, type, amount) => Debug.Log("Weapon: " + type + " armed with " + amount));
			hub.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (victim, coins, b, hitBy) => Debug.Log("Kill: " + victim.name + " by " + hitBy));
			hub.SubscribeToSignal<AmmoPickupComp>("AmmoPickupCollected", p => Debug.Log("Pickup: " + p.name));
			hub.SubscribeToSignal<HealthPickupComp>("HealthPickupCollected", p => Debug.Log("Pickup: " + p.name));
			hub.SubscribeToSignal<int>("kPlayerCollectedCoin", n => Debug.Log("Pickup: " + n + " coin"));
		}

		public static void Status()
		{
			CarScript player = EchoServiceLocator.singleton.PlayerCar;
			if (player == null)
				return;
			Debug.Log("Status: player at z " + player.transform.position.z.ToString("F0") + ", speed " + player.Speed.ToString("F0")
				+ ", health " + player.GetComponent<HealthComp>().Health.ToString("F0")
				+ ", traffic " + EchoServiceLocator.singleton.FodderSpawner.FodderCars.Count
				+ ", enemies " + GameObject.FindGameObjectsWithTag("AiCar").Length
				+ ", shots in flight " + Object.FindObjectsOfType<Projectile>().Length);
		}
	}
}
