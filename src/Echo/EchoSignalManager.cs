using UnityEngine;
using SKSignals;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The game's signal hub. It shares its instance with TaldevanSignalManager.Instance, so the
	/// framework's signals and the game's run through one object whichever getter is read first.
	/// The constructor registers every game signal with its parameter types.
	/// </summary>
	public class EchoSignalManager : TaldevanSignalManager
	{
		internal EchoSignalManager()
		{
			AddSignal("PrepForGameRestart", new SKSignal());
			AddSignal("StartGame", new SKSignal());
			AddSignal("StopGame", new SKSignal());
			AddSignal("Revive", new SKSignal());
			AddSignal("BulletTimeInComplete", new SKSignal());
			AddSignal("BulletTimeOutComplete", new SKSignal());
			AddSignal("DailyGiftReady", new SKSignal());
			AddSignal("MissionRefresh", new SKSignal());
			AddSignal("kDisplayYouLoseTitle", new SKSignal());
			AddSignal("kDisplayBossBeginTitle", new SKSignal());
			AddSignal("kLowerHazards", new SKSignal());
			AddSignal("kScreenWipe", new SKSignal());
			AddSignal("kPlayerDeathStart", new SKSignal());
			AddSignal<string>("LoadLevel", new SKSignal<string>());
			AddSignal<string>("SetStateTrigger", new SKSignal<string>());
			AddSignal<string>("SetGameMode", new SKSignal<string>());
			AddSignal<string>("GameModeChanged", new SKSignal<string>());
			AddSignal<string>("kShakeCamera", new SKSignal<string>());
			AddSignal<string>("WeapLevelUpgrade", new SKSignal<string>());
			AddSignal<int>("kPlayerCollectedCoin", new SKSignal<int>());
			AddSignal<int>("kUpdateScoreNow", new SKSignal<int>());
			AddSignal<float>("kPlayerMovedForward", new SKSignal<float>());
			AddSignal<GameObject>("kDropConeComplete", new SKSignal<GameObject>());
			AddSignal<EchoServiceLocator.OrientationEnum>("OrientationChanged", new SKSignal<EchoServiceLocator.OrientationEnum>());
			AddSignal<AmmoPickupComp>("AmmoPickupCollected", new SKSignal<AmmoPickupComp>());
			AddSignal<HealthPickupComp>("HealthPickupCollected", new SKSignal<HealthPickupComp>());
			AddSignal<Projectile>("ProjectileNearMiss", new SKSignal<Projectile>());
			AddSignal<SkinManifest>("kChangeCarSkinInGarage", new SKSignal<SkinManifest>());
			AddSignal<string, float>("WeapAmmoPercentUpdated", new SKSignal<string, float>());
			AddSignal<bool, string>("PurchaseVehicleUnlock", new SKSignal<bool, string>());
			AddSignal<string, string, int>("kChangeWeapAmmoType", new SKSignal<string, string, int>());
			AddSignal<Projectile, CarScript, CarScript>("ProjectileHit", new SKSignal<Projectile, CarScript, CarScript>());
			AddSignal<GameObject, int, bool, string>("PlayerDestroyedObj", new SKSignal<GameObject, int, bool, string>());
			// The HUD's health signal is named in the Inspector (HealthComp.m_onHealthChangeSignal,
			// float) and is created on first use.
		}

		public static new EchoSignalManager Instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = new EchoSignalManager();
				}
				return (EchoSignalManager)s_instance;
			}
		}
	}
}
