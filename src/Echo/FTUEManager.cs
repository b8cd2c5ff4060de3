/*
 * Tracks which first-time tutorials the player has seen, storing each as the string form of true
 * under a key in GameInfo's "FTUECategory" inventory. Awake loads the game and special flags.
 * While the game tutorial is unseen, it turns off fodder and AI spawning and stats recording, plus
 * weapon spawning when a PrefabMap exists. CompleteGameFTUE, run at the first StopGame, turns them
 * back on. StartGame opens the game tutorial dialog, or else the special-fire one. Public methods
 * offer new-weapon and upgrade tutorials, whose keys carry a weapon id and, for upgrades, a level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	public class FTUEManager : MonoBehaviour
	{
		/// <summary>
		/// These are keys in "FTUECategory"; the weapon unlock and upgrade keys act as prefixes,
		/// with "_" and further parts appended.
		/// </summary>
		public const string kHasSeenGameFTUE = "HasSeenGameFTUE";
		public const string kHasSeenSpecialFTUE = "HasSeenSpecialFTUE";
		public const string kHasSeenWeaponUnlockFTUE = "HasSeenWeaponUnlockFTUE";
		public const string kHasSeenWeaponUpgradeFTUE = "HasSeenWeaponUpgradeFTUE";
		public const string kHasSeenForceWeaponUpgradeFTUE = "HasSeenForceWeaponUpgradeFTUE";
		public const string kHasNewCarNotification = "HasNewCarNotification";

		/// <summary>
		/// Cached copies of the stored flags, read once in Awake and set by the Complete methods.
		/// </summary>
		private bool hasSeenGameFTUE = false;
		public bool HasSeenGameFTUE
		{
			get { return hasSeenGameFTUE; }
		}
		private bool hasSeenSpecialFTUE = false;
		public bool HasSeenSpecialFTUE
		{
			get { return hasSeenSpecialFTUE; }
		}
		
		private void Awake()
		{
			string inventoryValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", kHasSeenGameFTUE);
			// A stored value counts as seen only if it equals true.ToString(), so a missing or
			// different value reads as unseen.
			hasSeenGameFTUE = inventoryValue == true.ToString();
			inventoryValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", kHasSeenSpecialFTUE);
			hasSeenSpecialFTUE = inventoryValue == true.ToString();

			if( !hasSeenGameFTUE )
			{
				// Disable spawning while the ftue is up
				EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = false;
				EchoServiceLocator.singleton.AiSpawner.m_SpawnAi = false;
				EchoServiceLocator.singleton.StatsManager.RecordStats = false;

				// Disable all pickups
				PrefabMap prefabMap = (PrefabMap)EchoServiceLocator.singleton.PrefabMap;
				// When a PrefabMap is present, weapon spawns stop and the spawner is limited to
				// weapon pickups until CompleteGameFTUE reverses both.
				if( prefabMap != null )
				{
					WeaponPickupSpawner weaponPickupSpawner = prefabMap.GetComponentInChildren<WeaponPickupSpawner>();
					weaponPickupSpawner.OnDisableWeaponSpawn();
					weaponPickupSpawner.SetOnlyWeaponPickups( true );
				}
			}

			EchoSignalManager.Instance.SubscribeToSignal( "StartGame", OnStartGame );
			EchoSignalManager.Instance.SubscribeToSignal( "StopGame", OnStopGame );
		}

		private void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal( "StartGame", OnStartGame );
			EchoSignalManager.Instance.UnsubscribeToSignal( "StopGame", OnStopGame );
		}

		// The first run is the game tutorial; its end completes it.
		private void OnStopGame()
		{
			if( !hasSeenGameFTUE )
			{
				CompleteGameFTUE();
			}
		}

		private void OnStartGame()
		{
			// The game tutorial takes precedence, so the special-fire dialog can only open once
			// the game tutorial has been seen.
			if( ShouldShowGameFTUE() )
			{
				VelvaLia.UIManager.singleton.ShowDialog( "FTUEGameDragDialog" );
			}
			else if( ShouldShowSpecialFTUE() )
			{
				VelvaLia.UIManager.singleton.ShowDialog( "FTUEGameFireSpecialDialog" );
			}
		}

		public bool ShouldShowGameFTUE()
		{
			return !hasSeenGameFTUE;
		}

		public bool ShouldShowSpecialFTUE()
		{
			return !hasSeenSpecialFTUE && EchoServiceLocator.singleton.PlayerCar.GetComponent<PlayerWeaponManager>().IsSpecialUnlocked;
		}

		public void CompleteGameFTUE()
		{
			// Sets and stores the flag, then undoes every restriction Awake applied. It also
			// resets the AI spawner's start time, re-enables the pause button and closes the drag
			// dialog.
			hasSeenGameFTUE = true;
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "FTUECategory", kHasSeenGameFTUE, true.ToString() );

			// Complete the achievement
			EchoServiceLocator.singleton.SocialManager.ReportTutorialAchievementProgress();

			// Restore global spawns
			EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = true;
			EchoServiceLocator.singleton.AiSpawner.m_SpawnAi = true;
			EchoServiceLocator.singleton.AiSpawner.ResetTimeSinceStart();
			EchoServiceLocator.singleton.StatsManager.RecordStats = true;
			((InGameHudInputHandler)EchoServiceLocator.singleton.InGameHud).EnablePauseButton( true );
			VelvaLia.UIManager.singleton.CloseDialog( "FTUEGameDragDialog" );
			
			// Restore pickups
			WeaponPickupSpawner weaponPickupSpawner = ((PrefabMap)EchoServiceLocator.singleton.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
			weaponPickupSpawner.OnEnableWeaponSpawn();
			weaponPickupSpawner.SetOnlyWeaponPickups( false );
		}

		public void CompleteSpecialFTUE()
		{
			hasSeenSpecialFTUE = true;
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "FTUECategory", kHasSeenSpecialFTUE, true.ToString() );
		}

		public void CompleteForceWeaponUpgradeFTUE()
		{
			// Only stores the flag; TryShowForceWeaponUpgradeFTUE reads it but never writes it.
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "FTUECategory", kHasSeenForceWeaponUpgradeFTUE, true.ToString() );
		}

		public void ResetFTUE()
		{
			// Clears the stored entries only; the cached flags keep their values until the next
			// Awake.
			EchoServiceLocator.singleton.GameInfo.ClearInventoryCategory( "FTUECategory" );
		}

		public bool TryShowNewWeaponFTUE()
		{
			// This should open the center panel and front dialog
			WeaponManifest manifest = GetNewWeaponManifestRequiringFTUE();
			if( manifest != null )
			{
				// Stores the unlock key for this weapon's Id before swapping the new-weapon dialog
				// in for "TitleUI" and passing it the manifest.
				EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "FTUECategory", kHasSeenWeaponUnlockFTUE + "_" + manifest.Id, true.ToString() );
				VelvaLia.UIManager.singleton.SwapDialogs( "FTUENewWeaponDialog", "TitleUI", manifest );

				// Close the popup dialogs
				VelvaLia.UIManager.singleton.CloseDialog( "PopupMenuLeft" );
				VelvaLia.UIManager.singleton.CloseDialog( "PopupMenuRight" );

				return true;
			}

			return false;
		}

		public bool TryShowForceWeaponUpgradeFTUE()
		{
			List<int> weaponsToNotifyOf = GetWeaponsWithUpgradeFTUENotifications();
			if( weaponsToNotifyOf.Count > 0 )
			{
				// Shows the dialog for the first listed weapon only, and only until
				// CompleteForceWeaponUpgradeFTUE stores its flag.
				bool hasSeen = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "FTUECategory", kHasSeenForceWeaponUpgradeFTUE ) == true.ToString();
				if( !hasSeen )
				{
					VelvaLia.UIManager.singleton.ShowDialog( "FTUEWeaponUpgradeDialog", EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest( weaponsToNotifyOf[0] ) );
					return true;
				}
			}

			return false;
		}

		// Checks our current level and checks if we should perform the FTUE for a new weapon appearing
		private WeaponManifest GetNewWeaponManifestRequiringFTUE()
		{
			// Check if we are in the window to have the weapon drops
			int playerLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem( "kExpLevel" );
			WeaponPickupSpawner weaponPickupSpawner = ((PrefabMap)EchoServiceLocator.singleton.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
			// Returns the first drop entry that has an AmmoPickupComp, has an unseen unlock key,
			// and can drop at the player's level but not at level 1. For an entry whose rate is 0
			// at level 1 and 0.2 at level 5, a level 5 player gets its manifest; an entry with a
			// positive rate at level 1 is never returned.
			for( int i = 0; i < weaponPickupSpawner.DropRateItems.Length; ++i )
			{
				AmmoPickupComp pickup = weaponPickupSpawner.DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>();
				if( pickup != null )
				{
					string key = kHasSeenWeaponUnlockFTUE + "_" + pickup.Category;
					bool hasSeen = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "FTUECategory", key ) == true.ToString();
					if( !hasSeen )
					{
						float dropRate = weaponPickupSpawner.DropRateItems[i].GetDropRate( playerLevel );
						if( dropRate > 0f )
						{
							// Only return weapons that do not drop from the first level
							dropRate = weaponPickupSpawner.DropRateItems[i].GetDropRate( 1f );
							if( dropRate <= 0f )
							{
								return EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest( pickup.Category );
							}
						}
					}
				}
			}

			return null;
		}

		// Checks what weapons don't have FTUE's shown and have enough coins to purchase the next level up
		public List<int> GetWeaponsWithUpgradeFTUENotifications()
		{
			// Lists indexes, not ids, of unlocked weapons to notify about. A weapon qualifies when
			// its level-0 key is unseen and level 1 is not yet unlocked. Otherwise it qualifies
			// when the key for the next level is unseen, that level exists and its cost is within
			// TotalCoins. For id 7 at level 2 with 4 upgrade levels, the key is
			// "HasSeenWeaponUpgradeFTUE_7_3", 4 > 3 holds, and level 3's cost is compared to the
			// coins.
			List<int> weaponIndexes = new List<int>( 5 );

			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

			for( int i = 0; i < EchoServiceLocator.singleton.InventoryManager.GetWeaponCount(); ++i )
			{
				WeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest( i );
				if( gameInfo.GetWeaponUnlocked( manifest.Id ) )
				{
					// First check if we've seen the FTUE notification yet
					string key = kHasSeenWeaponUpgradeFTUE + "_" + manifest.Id + "_" + 0;
					bool hasSeen = gameInfo.GetInventoryValueForKey( "FTUECategory", key ) == true.ToString();
					// If the level-0 key is unseen but level 1 is already unlocked, the check
					// falls through to the next-level test below.
					if( !hasSeen && !gameInfo.GetWeaponUnlocked( manifest.Id, 1 ) )
					{
						weaponIndexes.Add( i );
					}
					else
					{
						// If unlocked, check if the next level is ready to update
						int weaponLevel = gameInfo.GetWeaponLevel( manifest.Id );

						key = kHasSeenWeaponUpgradeFTUE + "_" + manifest.Id + "_" + ( weaponLevel + 1 );
						hasSeen = gameInfo.GetInventoryValueForKey( "FTUECategory", key ) == true.ToString();
						if( !hasSeen && manifest.GetNumberUpgradeLevels() > weaponLevel + 1 )
						{
							int cost = manifest.GetUpgradeLevel( weaponLevel + 1 ).UpgradeCost;
							int coins = gameInfo.GetRequiredInfoItemInt( "TotalCoins" );
							if( cost <= coins )
							{
								weaponIndexes.Add( i );
							}
						}
					}
				}
			}
			
			return weaponIndexes;
		}

		public void SetHasSeenWeaponUpgradeFTUENotification( int weaponIndex )
		{
			WeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest( weaponIndex );
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

			// First check if we've seen the FTUE notification yet
			string key = kHasSeenWeaponUpgradeFTUE + "_" + manifest.Id + "_" + 0;
			// Repeats the branch choice of GetWeaponsWithUpgradeFTUENotifications, so the key
			// stored is the one that method checked for this weapon.
			bool hasSeen = gameInfo.GetInventoryValueForKey( "FTUECategory", key ) == true.ToString();
			if( !hasSeen && !gameInfo.GetWeaponUnlocked( manifest.Id, 1 ) )
			{
				gameInfo.AddInventoryItemToCategory( "FTUECategory", key, true.ToString() );
				return;
			}
			
			int weaponLevel = gameInfo.GetWeaponLevel( manifest.Id );

			key = kHasSeenWeaponUpgradeFTUE + "_" + manifest.Id + "_" + ( weaponLevel + 1 );
			gameInfo.AddInventoryItemToCategory( "FTUECategory", key, true.ToString() );
		}
	}
}
