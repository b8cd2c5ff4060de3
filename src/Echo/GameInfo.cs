using UnityEngine;
using System;
using System.Security;
using System.Text;
using System.IO;
using System.Collections.Generic;

using LitJson;

namespace Echo 
{
	/// <summary>
	/// The GameInfo script will store game info and generall persistant data.
	/// </summary>
	public class GameInfo : MonoBehaviour 
	{

		#region Constants
		public const string kUserBlobSaveFile = "/user_blob.json";

		// game info fields
		public const string kPlayerCarsCategory = "kPlayerCarsCategory";
		public const string kCarSkinsCategory = "kCarSkinsCategory";
		public const string kCarColorizerCategory = "CarColorizerCategory";
		
		public const string kMissionsCategory = "MissionsCategory";
		public const string kFTUECategory = "FTUECategory";
				
		public const int MAX_LIVES = 7;
		public const int LIVES_EARNED_TIME = 600; // measured in seconds -> earn a life every 10 minutes
		public const int MAX_PLAYER_LEVEL = 50;

		public const string kLives = "Lives";
		public const string kNextEarnedLife = "NextEarnedLife";
		public const string kCoinDoubler = "CoinDoubler";
		public const string kTotalCoins = "TotalCoins";
		public const string kTotalGoldBars = "TotalGoldBars";
		public const string kHighScore = "HighScore";
		public const string kPlayerCar = "PlayerCar";	// name of car from inventory you get from lootboxes
		public const string kPlayerCarSkin = "PlayerCarSkin"; // name of currently selected car skin
		public const string kCarArmorLevel = "ArmorLevel";
		public const string kWeaponLevel = "WeaponLevel";
		public const string kCarColor = "CarColors";
		public const string kLastCarSkins = "LastCarSkins";
		public const string kCarSkinsUnlocked = "CarSkinsUnlocked";

		public const int DAILY_GIFT_DELAY = 1 * 60 * 60 * 24; // equals one day
		public const string kNextDailyGift = "NextDailyGift";
		public const string kConsecutiveDailyGifts = "ConsecutiveDailyGifts";
		#endregion Constants
		
		/// <summary>
		/// For the level init date in SP.
		/// </summary>
		public InventoryManifest m_initCarUnlocks;
		
		public class GPData
		{
			
	  		public Dictionary <string,string> gameInfo = new Dictionary <string,string>();
			public List<string> lootBoxes = new List<string>();
	  		public Dictionary <string, Dictionary <string,string>> weaponInfo = new Dictionary <string, Dictionary <string,string>>();
			public Dictionary <string, Dictionary <string,string>> generalInventory = new Dictionary <string, Dictionary <string,string>>();
		}
		
		private GPData gpData;

		#region Session Data (Dynamic Data)
		private class SessionData
		{
			public string mLevelName;
			public string mGameMode;
			public int mCurrentScore;
			public int mCurrentCoins;
			public int mCurrentGoldBars;
			public int mTotalScore;
			public int mPlayerZ;
			public int mEnemyCount;
			public int mEnemyCountOverride;
			
			public bool m_dayOverride;
			public bool m_nightOverride;
		}

		private SessionData sData = new SessionData();

		public bool DayLevelOverride
		{
			get { return sData.m_dayOverride; }
			set { sData.m_dayOverride = value; }
		}
		
		public bool NightLevelOverride
		{
			get { return sData.m_nightOverride; }
			set { sData.m_nightOverride = value; }
		}

		public string LevelName
		{
			get{ return sData.mLevelName;}
			set{ sData.mLevelName = value;}
		}

		public string GameMode
		{
			get{ return sData.mGameMode;}
			set{ sData.mGameMode = value;}
		}

		public int CurrentScore
		{
			get{ return sData.mCurrentScore;}
			set{ sData.mCurrentScore = value;}
		}

		public int CurrentCoins
		{
			get{ return sData.mCurrentCoins;}
			set{ sData.mCurrentCoins = value;}
		}
		
		public int CurrentGoldBars
		{
			get{ return sData.mCurrentGoldBars;}
			set{ sData.mCurrentGoldBars = value;}
		}

		public int TotalScore
		{
			get{ return sData.mTotalScore;}
			set{ sData.mTotalScore = value;}
		}

		public int PlayerZ
		{
			get{ return sData.mPlayerZ;}
			set{ sData.mPlayerZ = value;}
		}

		public int EnemyCount
		{
			get{ return sData.mEnemyCount;}
			set{ sData.mEnemyCount = value;}
		}

		public int EnemyCountOverride
		{
			get{ return sData.mEnemyCountOverride;}
			set{ sData.mEnemyCountOverride = value;}
		}
		#endregion
		
		public bool NeedToShowDailyGiftDialog { get; set; }
		protected int[] DailyGiftRewards = new int[] { 5, 10, 15, 20, 25 };

		#region Unity Methods
		
		/// <summary>
		/// Init runs in Awake, so saved data and defaults are in place before any other script's
		/// Start reads them.
		/// </summary>
		void Awake()
		{
			Init();
		}
		
		/// <summary>
		/// Loads the game info from Persistant Data and fills in the default values.
		/// </summary>
		private void Init()
		{
			// Load comes first, so the defaults below only fill keys missing from the save and
			// never overwrite saved values.
			Load();

			// Starter cars are written on every Init. An existing entry is overwritten with the
			// same name, so ownership is unchanged.
			AddInventoryItemToCategory(kPlayerCarsCategory, "Spectre", "Spectre");
			foreach (string carKey in m_initCarUnlocks.Items)
			{
				AddInventoryItemToCategory(kPlayerCarsCategory, carKey, carKey);
			}

			// first we create the unspecified info items 
			EnsureInfoItemExists(kLives, MAX_LIVES.ToString());
			// Timer keys hold DateTime.ToBinary() values as strings. "0" means no timer has been
			// set yet, and Update then arms one.
			EnsureInfoItemExists(kNextEarnedLife, "0");
			EnsureInfoItemExists(kCoinDoubler, "0");
			EnsureInfoItemExists(kTotalCoins, "0");
			EnsureInfoItemExists(kTotalGoldBars, "0");
			EnsureInfoItemExists(kHighScore, "0");
			EnsureInfoItemExists(kPlayerCar, "Roadster");
			EnsureInfoItemExists(kNextDailyGift, "0");
			EnsureInfoItemExists(kConsecutiveDailyGifts, "0");
			
			// Session fields are reset on every Init, including after Reset. They are not part of
			// GPData and are never saved.
			sData.mCurrentScore = 0;
			sData.mCurrentCoins = 0;
			sData.mCurrentGoldBars = 0;
			sData.mTotalScore = 0;
			sData.mPlayerZ = 0;
			sData.mEnemyCount = 5;
			sData.mEnemyCountOverride = -1;
			sData.m_dayOverride = false;
			sData.m_nightOverride = false;
			NeedToShowDailyGiftDialog = false;
		}
		
		/// <summary>
		/// A final save on teardown keeps changes that were made without an immediate Save, such as
		/// adding loot boxes or inventory items.
		/// </summary>
		void OnDestroy()
		{
			
			Save();
		}
		
		/// <summary>
		/// Load the game info.
		/// </summary>
		private void Load()
		{
			if (File.Exists(Application.persistentDataPath + kUserBlobSaveFile))
			{
				// Basic encryption is enabled
				StreamReader r = new StreamReader(Application.persistentDataPath + kUserBlobSaveFile);
				string readStr = r.ReadToEnd();
				r.Close();
				
				// Save uses this same call to encode, so the routine must undo itself. Changing
				// either side makes existing save files unreadable.
				string decodeStr = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(readStr);
				
				gpData = LitJson.JsonMapper.ToObject<GPData>(decodeStr);

				if (Debug.isDebugBuild)
				{
					Debug.Log("GameInfo - userblob loaded: " + Application.persistentDataPath + kUserBlobSaveFile);
				}
			}
			else
			{
				gpData = new GPData();

				if (Debug.isDebugBuild)
				{
					Debug.Log("GameInfo - userblob not found: " + Application.persistentDataPath + kUserBlobSaveFile);
				}
			}
		}

		/// <summary>
		/// Save out the current Game info.
		/// </summary>
		private void Save()
		{
			StringBuilder builder = new StringBuilder();
			JsonWriter writer = new JsonWriter(builder);
			// The JSON is formatted before encoding, so the file size follows this layout.
			writer.PrettyPrint = true;
			writer.IndentValue = 2;

			JsonMapper.ToJson(gpData, writer);

			string encodeStr = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(builder.ToString());
			
			// Write blob to file
			StreamWriter w = new StreamWriter(Application.persistentDataPath + kUserBlobSaveFile);
			w.Write(encodeStr);
			w.Close();
			
			if (Debug.isDebugBuild)
			{
				Debug.Log("GameInfo - userblob created: " + Application.persistentDataPath + kUserBlobSaveFile);
			}
		}

		/// <summary>
		/// Deletes the saved game info and rebuilds it with default values.
		/// </summary>
		public void Reset()
		{
			// delete the userblob
			if (File.Exists(Application.persistentDataPath + kUserBlobSaveFile))
			{
				// The file is deleted before Init, so Load finds nothing and starts from an empty
				// GPData.
				File.Delete(Application.persistentDataPath + kUserBlobSaveFile);
			}
			
			// rebuild the userblob
			Init();
		}

		/// <summary>
		/// Sets the game info item.
		/// </summary>
		/// <param name="desc">Desc.</param>
		/// <param name="value">Value.</param>
		public void SetInfoItem( string desc, string value )
		{
			// The old entry is removed before the new one is added, so this both inserts and
			// replaces. Every call writes the whole file to disk.
			if (gpData.gameInfo.ContainsKey(desc))
			{
				gpData.gameInfo.Remove(desc);
			}

			gpData.gameInfo.Add(desc, value);

			Save();
		}

		/// <summary>
		/// Gets the game info item.
		/// </summary>
		/// <returns>The game info item.</returns>
		/// <param name="desc">Desc.</param>
		public bool GetInfoItem( string desc, out string outValue)
		{
			return gpData.gameInfo.TryGetValue(desc, out outValue);
		}

		/// <summary>
		/// Gets a string item, and concatenates it with the parameter preString.
		/// </summary>
		/// <returns>The info item.</returns>
		/// <param name="desc">Desc.</param>
		/// <param name="preString">Pre string.</param>
		public string ConcatRequiredInfoItem( string desc, string preString )
		{
			string value = string.Empty;
			string returnStr = preString;

			if (!gpData.gameInfo.TryGetValue(desc, out value))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("ERROR - Missing required Info item: " + desc);
				}
			}
			else
			{
				returnStr += value;
			}

			return returnStr;
		}

		/// <summary>
		/// Gets an int game info required item. Logs error in debug build if key doesn't
		/// already exist and will return a 0 value.
		/// </summary>
		/// <returns>The required info item.</returns>
		/// <param name="desc">Desc.</param>
		public int GetRequiredInfoItemInt( string desc )
		{
			string value = string.Empty;
			int intValue = 0;

			if (!gpData.gameInfo.TryGetValue(desc, out value))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("ERROR - Missing required Info item: " + desc);
				}
			}
			else
			{
				// Stored values must be plain integer strings. int.Parse throws on anything else,
				// and a missing key returns 0 instead.
				intValue = int.Parse(value);
			}

			return intValue;
		}
		
		/// <summary>
		/// Gets a long game info required item. Logs error in debug build if key doesn't
		/// already exist and will return a 0 value.
		/// </summary>
		/// <returns>The required info item.</returns>
		/// <param name="desc">Desc.</param>
		public long GetRequiredInfoItemLong( string desc )
		{
			string value = string.Empty;
			long intValue = 0;
			
			if (!gpData.gameInfo.TryGetValue(desc, out value))
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("ERROR - Missing required Info item: " + desc);
				}
			}
			else
			{
				intValue = long.Parse(value);
			}
			
			return intValue;
		}
		
		
		/// <summary>
		/// Ensures the info item exists.
		/// </summary>
		/// <param name="desc">Desc.</param>
		/// <param name="defaultValue">Default value.</param>
		private void EnsureInfoItemExists( string desc, string defaultValue )
		{
			string value = string.Empty;
			
			if (!gpData.gameInfo.TryGetValue(desc, out value))
			{
				gpData.gameInfo.Add(desc, defaultValue);
			}
		}

		/// <summary>
		/// Adds the loot box to player inventory.
		/// </summary>
		/// <param name="lootBoxName">Loot box name.</param>
		public void AddLootBoxToPlayerInventory( string lootBoxName )
		{
			gpData.lootBoxes.Add(lootBoxName);
		}

		/// <summary>
		/// Gets the number of loot boxes in inventory.
		/// </summary>
		/// <returns>The number of loot boxes in inventory.</returns>
		public int GetNumberOfLootBoxesInInventory()
		{
			return gpData.lootBoxes.Count;
		}

		/// <summary>
		/// Returns the value the key held before this call, or empty if the key is new. OpenLootBox
		/// treats an empty result as a newly owned car. Nothing is saved here.
		/// </summary>
		public string AddInventoryItemToCategory( string category, string key, string val )
		{
			if (!gpData.generalInventory.ContainsKey(category))
			{
				gpData.generalInventory.Add(category, new Dictionary <string,string>());
			}
			
			string defaultVal = string.Empty;
			
			if (gpData.generalInventory[category].TryGetValue(key, out defaultVal))
			{
				gpData.generalInventory[category][key] = val;
			}
			else
			{
				gpData.generalInventory[category].Add(key, val);
			}

			if (defaultVal == null )
			{
				defaultVal = string.Empty;
			}
			
			return defaultVal;
		}
		
		public int GetInventoryCategoryCount( string category )
		{
			if (gpData.generalInventory.ContainsKey(category))
			{
				return gpData.generalInventory[category].Count;
			}
			
			// A return of -1 tells a missing category apart from an existing empty one.
			return -1;
		}
		
		public bool IsKeyInInventory( string category, string key )
		{
			if (gpData.generalInventory.ContainsKey(category))
			{
				return gpData.generalInventory[category].ContainsKey(key);
			}
			
			return false;
		}
		
		public string GetInventoryValueForKey( string category, string key )
		{
			string defaultVal = string.Empty;
			
			if (gpData.generalInventory.ContainsKey(category))
			{
				gpData.generalInventory[category].TryGetValue(key, out defaultVal);
				
				if (defaultVal == null )
				{
					defaultVal = string.Empty;
				}
			}
			
			return defaultVal;
		}
		
		public void ClearInventoryCategory( string category )
		{
			if (gpData.generalInventory.ContainsKey(category))
			{
				gpData.generalInventory.Remove(category);
			}				
		}

		public void ClearInventoryKey( string category, string key )
		{
			if (gpData.generalInventory.ContainsKey(category) && gpData.generalInventory[category].ContainsKey(key))
			{
				gpData.generalInventory[category].Remove(key);
			}
		}		

		/// <summary>
		/// Open a loot box that is currently owned.
		/// </summary>
		/// <returns>The loot box.</returns>
		/// <param name="lootBoxName">Loot box name.</param>
		public LootBoxOpenResult OpenLootBox(string lootBoxName = "")
		{
			LootBoxOpenResult openResult = null;

			// pick the 1st one, or the loot box passed in
			string pickedUpLootBoxName = null;
			int inventoryPos = -1;

			// An empty name or one not owned falls back to the first owned box. With no boxes
			// owned, the name stays null and the position stays -1.
			if (lootBoxName != string.Empty && gpData.lootBoxes.Contains(lootBoxName))
			{
				pickedUpLootBoxName = lootBoxName;
				inventoryPos = gpData.lootBoxes.IndexOf(lootBoxName);
			}
			else if (gpData.lootBoxes.Count > 0)
			{
				pickedUpLootBoxName = gpData.lootBoxes[0];
				inventoryPos = 0;
			}

			string generatedReward = EchoServiceLocator.singleton.InventoryManager.GenerateRewardsFromLootBoxManifest(pickedUpLootBoxName);

			if (generatedReward != string.Empty)
			{
				// The box is only consumed once a reward string was produced. baseCoins always
				// records the coin total before the award, and coinDelta records the amount added.
				openResult = new LootBoxOpenResult();

				// remove it from the inventory
				gpData.lootBoxes.RemoveAt(inventoryPos);

				// check whether it's gold
				// can ignore other checks for now, as only gold boxes will provide gold.
				if (generatedReward.IndexOf("COIN_") != -1)
				{
					// gold.
					int sepPos = generatedReward.IndexOf('_');
					// Reward strings take the form "COIN_50", which gives exactly 50, or
					// "COIN_20,80". The second form uses Unity's integer Random.Range, whose upper
					// bound is exclusive, so it gives 20 to 79.
					if (sepPos >= 0)
					{
						string goldValue = generatedReward.Substring(sepPos + 1);

						int lootBoxGoldComma = goldValue.IndexOf(',');
						int lootBoxGoldVal = 0;

						if (lootBoxGoldComma >= 0)
						{
							// comma separated values. Random range between the two values
							string goldValOne = goldValue.Substring(0, lootBoxGoldComma);
							int goldValOneInt = int.Parse(goldValOne);

							string goldValTwo = goldValue.Substring(lootBoxGoldComma + 1);
							int goldValTwoInt = int.Parse(goldValTwo);

							lootBoxGoldVal = UnityEngine.Random.Range(goldValOneInt, goldValTwoInt);
						}
						else
						{
							lootBoxGoldVal = int.Parse(goldValue);
						}

						// we're getting coins, so add them

							string totalCoinsDesc = string.Empty;

						// Coins are only granted when the TotalCoins key exists. Otherwise
						// openResult keeps its default amounts.
						if (GetInfoItem(kTotalCoins, out totalCoinsDesc))
						{
							// totalling up new coins
							string newTotalCoins = (int.Parse(totalCoinsDesc) + lootBoxGoldVal).ToString();

							// set out the Total coins
							SetInfoItem(kTotalCoins, newTotalCoins);

							openResult.coinDelta = lootBoxGoldVal;
							openResult.baseCoins = int.Parse (totalCoinsDesc);
							openResult.reward = "COINS";
							openResult.isDupe = false;
						}

					}
				
				}
				else
				{
					// then we've got a car.
					CarManifest carManifest = EchoServiceLocator.singleton.InventoryManager.GetAvailableCarManifest(generatedReward);
					
					// An empty previous value means the car was not owned before. Either way the
					// car is now in the inventory.
					if (AddInventoryItemToCategory(kPlayerCarsCategory, generatedReward, generatedReward) == string.Empty)
					{
						// new car. award coins :D
						openResult.coinDelta = 0;
						openResult.baseCoins = 0;
						openResult.reward = generatedReward;
						openResult.isDupe = false;
						
						// heckity heck heck, need to award extra coins :D
						string LBTotalCoinsDesc = string.Empty;
						
						// A new car also pays a random coin bonus between the manifest's
						// MinCoinAward and MaxCoinAward.
						if (GetInfoItem(kTotalCoins, out LBTotalCoinsDesc))
						{
							// record base amount.
							openResult.baseCoins = int.Parse(LBTotalCoinsDesc);

							// totalling up new coins
							openResult.coinDelta = UnityEngine.Random.Range(carManifest.MinCoinAward, carManifest.MaxCoinAward);
							string newTotalCoins = (int.Parse(LBTotalCoinsDesc) + openResult.coinDelta).ToString();

							// set out the Total coins
							SetInfoItem(kTotalCoins, newTotalCoins);
						}


						// tell the game that there's a new car available
						EchoServiceLocator.singleton.GameInfo.SetInfoItem("HasNewCarNotification", true.ToString());
					}
					else // dupe car.
					{
						openResult.coinDelta = 0;
						openResult.baseCoins = 0;
						openResult.reward = generatedReward;
						openResult.isDupe = true;

						// heckity heck heck, need to award extra coins :D
						string LBTotalCoinsDesc = string.Empty;
						
						// A duplicate car pays the fixed DupeCoinValue from the manifest instead.
						if (GetInfoItem(kTotalCoins, out LBTotalCoinsDesc))
						{
							// record base amount.
							openResult.baseCoins = int.Parse(LBTotalCoinsDesc);
							openResult.coinDelta = carManifest.DupeCoinValue;
							

							// totalling up new coins
							string newTotalCoins = (int.Parse(LBTotalCoinsDesc) + openResult.coinDelta).ToString();

							// set out the Total coins
							SetInfoItem(kTotalCoins, newTotalCoins);
						}
					}
				 }

				// Makes sure we don't lose lootboxes.
				Save();
			}
			else // we have loot box that can not be awarded
			{
				// An empty reward tells the caller nothing was granted. The box stays in the list.
				openResult = new LootBoxOpenResult();
				openResult.reward = string.Empty;

				if (Debug.isDebugBuild)
				{
					Debug.LogError("LootBoxManifest in inventory: " + lootBoxName + " manifest code not be found! No Award Granted!");
				}
			}

			return openResult;
		}

		/// <summary>
		/// Gets the weapon level.
		/// </summary>
		/// <returns>The weapon level.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public int GetWeaponLevel(string weaponId)
		{
			if (gpData.weaponInfo.ContainsKey(weaponId) &&
				gpData.weaponInfo[weaponId].ContainsKey(kWeaponLevel))
			{
				// A weapon with no stored level counts as level 0, so upgrade lookups always use a
				// valid level.
				return System.Convert.ToInt32(gpData.weaponInfo[weaponId][kWeaponLevel]);
			}

			return 0; // default to 0
		}

		/// <summary>
		/// Sets the weapon level.
		/// </summary>
		/// <param name="weaponId">Weapon identifier.</param>
		/// <param name="weaponLevel">Weapon level.</param>
		public void SetWeaponLevel(string weaponId, int weaponLevel)
		{
			if (!gpData.weaponInfo.ContainsKey(weaponId))
			{
				gpData.weaponInfo.Add(weaponId, new Dictionary<string, string>());
			}

			Dictionary<string, string> weaponInfo = gpData.weaponInfo[weaponId];
			weaponInfo[kWeaponLevel] = weaponLevel.ToString();

			Save();
		}

		/// <summary>
		/// Get the unlock status of a weapon by the player's current level
		/// </summary>
		/// <param name="weaponId">Weapon identifier.</param>
		public bool GetWeaponUnlocked(string weaponId)
		{
			int currentLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
			return GetWeaponUnlocked(weaponId, currentLevel);
		}

		/// <summary>
		/// Get the unlock status of a weapon by level
		/// </summary>
		/// <param name="weaponId">Weapon identifier.</param>
		/// <param name="level">level in question.</param>
		public bool GetWeaponUnlocked(string weaponId, int level)
		{
			WeaponPickupSpawner pickupSpawner = EchoServiceLocator.singleton.PrefabMap.GetComponentInChildren<WeaponPickupSpawner>();
			WeaponPickupSpawner.DropRateInfo dropRateInfo = pickupSpawner.GetDropRateInfo(weaponId);
			// Weapons in the pickup spawner unlock by drop rate. Weapons absent from it unlock
			// only as special weapons by UnlockLevel. Any other weapon is never unlocked.
			if (dropRateInfo == null)
			{
				// check for SpecialWeapon type
				WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
				if (wm is SpecialWeaponManifest)
				{
					SpecialWeaponManifest specialWm = wm as SpecialWeaponManifest;
					return (level >= specialWm.UnlockLevel);

				}
			}

			if (dropRateInfo != null)
			{
				return dropRateInfo.GetDropRate(level) > 0.0f;
			}

			return false;
		}

		/// <summary>
		/// Get the level of the weapon when it has unlocked
		/// </summary>
		/// <param name="weaponId">Weapon identifier.</param>
		/// <returns>Level weapon becomes unlocked (or 50 for max level)</returns>
		public int GetWeaponUnlockLevel(string weaponId)
		{
			WeaponPickupSpawner pickupSpawner = EchoServiceLocator.singleton.PrefabMap.GetComponentInChildren<WeaponPickupSpawner>();
			WeaponPickupSpawner.DropRateInfo dropRateInfo = pickupSpawner.GetDropRateInfo(weaponId);
			if (dropRateInfo == null)
			{
				// check for SpecialWeapon type
				WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
				if (wm is SpecialWeaponManifest)
				{
					SpecialWeaponManifest specialWm = wm as SpecialWeaponManifest;
					return specialWm.UnlockLevel;
				}

				return MAX_PLAYER_LEVEL;
			}

			// Returns the first level from 1 to MAX_PLAYER_LEVEL with a positive drop rate. For
			// example, rates of zero through level 4 give 5. If no level has a positive rate, it
			// returns MAX_PLAYER_LEVEL.
			for (int level = 1; level <= MAX_PLAYER_LEVEL; ++level)
			{
				if (dropRateInfo.GetDropRate(level) > 0.0f)
				{
					return level;
				}
			}

			return MAX_PLAYER_LEVEL;
		}

		/// <summary>
		/// Gets the weapon damage modifier.
		/// </summary>
		/// <returns>The weapon damage modifier.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public float GetWeaponDamageModifier(string weaponId)
		{
			// With no weapon, each modifier is a neutral 1.0 and double shot is off.
			if (string.IsNullOrEmpty(weaponId))
			{
				return 1.0f;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);

			return wm.GetUpgradeLevel(weaponLevel).DamageModifier;
		}

		/// <summary>
		/// Gets the weapon speed modifier.
		/// </summary>
		/// <returns>The weapon speed modifier.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public float GetWeaponSpeedModifier(string weaponId)
		{
			if (string.IsNullOrEmpty(weaponId))
			{
				return 1.0f;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);

			return wm.GetUpgradeLevel(weaponLevel).SpeedModifier;
		}

		/// <summary>
		/// Gets the weapon direct hit damage modifier.  
		/// </summary>
		/// <returns>The weapon direct hit damage modifier.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public float GetWeaponDirectHitDamageModifier(string weaponId)
		{
			if (string.IsNullOrEmpty(weaponId))
			{
				return 1.0f;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);

			return wm.GetUpgradeLevel(weaponLevel).DirectHitDamageModifier;
		}

		/// <summary>
		/// Gets the weapon homing modifier  
		/// </summary>
		/// <returns>The weapon homing modifier .</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public float GetWeaponHomingModifier(string weaponId)
		{
			if (string.IsNullOrEmpty(weaponId))
			{
				return 1.0f;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);

			return wm.GetUpgradeLevel(weaponLevel).HomingModifier;
		}

		/// <summary>
		/// Whether the weapon becomes a special double shot weapon
		/// </summary>
		/// <returns><c>true</c>, if has double shot was weaponed, <c>false</c> otherwise.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		public bool WeaponHasDoubleShot(string weaponId)
		{
			if (string.IsNullOrEmpty(weaponId))
			{
				return false;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);

			return wm.GetUpgradeLevel(weaponLevel).DoubleShot;
		}

		/// <summary>
		/// Gets the consecutive hit damage modifier.  
		/// </summary>
		/// <returns>The consecutive hit modifier.</returns>
		/// <param name="weaponId">Weapon identifier.</param>
		/// <param name="consecutiveHitCount">Consecutive hit count.</param>
		public float GetConsecutiveHitDamageModifier(string weaponId, int consecutiveHitCount)
		{
			if (string.IsNullOrEmpty(weaponId))
			{
				return 1.0f;		
			}

			WeaponManifest wm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
			int weaponLevel = GetWeaponLevel(weaponId);
			WeaponUpgradeLevel wul = wm.GetUpgradeLevel(weaponLevel);

			if (wul.ConsecutiveHitModifiers.Length <= 0)
			{
				return 1.0f;
			}

			// Hit counts past the table reuse its last entry. For example, with 3 entries a count
			// of 5 reads index 2.
			if (consecutiveHitCount >= wul.ConsecutiveHitModifiers.Length)
			{
				consecutiveHitCount = wul.ConsecutiveHitModifiers.Length - 1;
			}

			return wul.ConsecutiveHitModifiers[consecutiveHitCount];
		}

		/// <summary>
		/// Gets the current special weapon manifest  
		/// </summary>
		/// <returns>The current special weapon.</returns>
		public SpecialWeaponManifest GetCurrentSpecialWeapon()
		{
			return EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<SpecialWeaponManifest>();
		}

		#region Lives and Timers
		
		/// <summary>
		/// Updates the lives and is also used for daily gift.
		/// </summary>
		void Update()
		{
			DateTime nowTime = DateTime.UtcNow;

			// The refill timer only runs below MAX_LIVES. At full lives the stored time goes
			// stale, which DecrementLives accounts for.
			if (GetNumLives() < MAX_LIVES)
			{
				long nextEarnedLifeBinary = GetRequiredInfoItemLong(kNextEarnedLife);
				
				if (nextEarnedLifeBinary == 0)
				{
					// Set next earn a life date to a delay from now
					nextEarnedLifeBinary = nowTime.AddSeconds(LIVES_EARNED_TIME).ToBinary();
					SetInfoItem(kNextEarnedLife, nextEarnedLifeBinary.ToString());
				}
				
				DateTime nextEarnedLifeTime = DateTime.FromBinary(nextEarnedLifeBinary);
				
				if (nowTime >= nextEarnedLifeTime)
				{
					// Increment Lives by the number of times we've crossed the LIVES_EARNED_TIME Boundary
					TimeSpan dt = (nowTime - nextEarnedLifeTime);
					// One life for reaching the due time, plus one for each full interval since.
					// For example, 1500 s past due gives 1 + 1500/600 = 3 lives. IncrementLives
					// clamps any surplus.
					int earnedLives = 1 + (int) (dt.TotalSeconds / LIVES_EARNED_TIME);
					IncrementLives(earnedLives);
					
					// The leftover fraction carries over to the next due time. In the same
					// example, 1500 % 600 = 300, so the next life is due in 600 - 300 = 300 s.
					float timeRemainder = ((float)dt.TotalSeconds) % LIVES_EARNED_TIME;
					
					nextEarnedLifeTime = nowTime.AddSeconds(LIVES_EARNED_TIME - timeRemainder);
					SetInfoItem(kNextEarnedLife, nextEarnedLifeTime.ToBinary().ToString());
				}
			}

			// Once the gift is flagged ready, this check stops until ShowDailyGiftDialog clears
			// the flag, so the signal is emitted once per ready gift.
			if (!NeedToShowDailyGiftDialog)
			{
				long nextDailyBinary = GetRequiredInfoItemLong(kNextDailyGift);

				if (nextDailyBinary == 0)
				{
					// Set next daily gift to a delay from now
					nextDailyBinary = nowTime.AddSeconds(DAILY_GIFT_DELAY).ToBinary();
					SetInfoItem(kNextDailyGift, nextDailyBinary.ToString());
				}

				DateTime nextDailyTime = DateTime.FromBinary(nextDailyBinary);
				if (nowTime >= nextDailyTime)
				{
					// ready for daily gift
					NeedToShowDailyGiftDialog = true;
					EchoSignalManager.Instance.EmitSignal("DailyGiftReady");

				}
			}
		}

		/// <summary>
		/// Shows the daily gift dialog.
		/// This will swap UI to the dialog, which
		/// shows a couple of things, including the amount of coins given.
		/// </summary>
		public void ShowDailyGiftDialog()
		{
			NeedToShowDailyGiftDialog = false;

			// get previous next daily gift time
			long nextDailyBinary = GetRequiredInfoItemLong(kNextDailyGift);
			// The previous due time must be read before the write below replaces it, because the
			// streak check depends on it.
			DateTime previousNextDailyTime = DateTime.FromBinary(nextDailyBinary);
			
			DateTime nowTime = DateTime.UtcNow;

			// update next daily gift time
			long newNextDailyBinary = nowTime.AddSeconds(DAILY_GIFT_DELAY).ToBinary();			
			SetInfoItem(kNextDailyGift, newNextDailyBinary.ToString());

			// update the consecutive gift value
			// but only if we didn't wait more than a day past the previous gift time.
			int newConsecutiveDailyGifts = 0;

			// The streak continues only if the gift is claimed within one day after it became due.
			// For example, a claim 20 h after due adds 1, and a claim 25 h after due resets the
			// streak to 0.
			if ((nowTime - previousNextDailyTime).TotalSeconds <= DAILY_GIFT_DELAY)
			{
				// we've got a consecutive day.
				newConsecutiveDailyGifts = GetRequiredInfoItemInt(kConsecutiveDailyGifts);
				newConsecutiveDailyGifts++;
			}

			SetInfoItem(kConsecutiveDailyGifts, newConsecutiveDailyGifts.ToString());

			// set the UI to the dialog
			VelvaLia.UIManager.singleton.SwapDialogs("DailyGiftDialog", "TitleUI", null);
		}

		/// <summary>
		/// Gets the daily gift amount.
		/// </summary>
		/// <returns>The daily gift amount.</returns>
		public int GetDailyGiftAmount()
		{
			// The streak selects the reward and is capped at the last entry. Streak 0 gives 5, 3
			// gives 20, and 7 gives 25.
			int consecutiveDailyGifts = GetRequiredInfoItemInt(kConsecutiveDailyGifts);
			if (consecutiveDailyGifts >= DailyGiftRewards.Length)
			{
				return DailyGiftRewards[DailyGiftRewards.Length - 1];
			}
			
			return DailyGiftRewards[consecutiveDailyGifts];
		}

		/// <summary>
		/// Gets the daily gift cooldown in seconds.
		/// </summary>
		/// <returns>The daily gift cooldown.</returns>
		public long GetTimeToNextDailyGift()
		{
			// While a gift is waiting to be shown, the cooldown reads 0.
			if (!NeedToShowDailyGiftDialog)
			{
				long nextDailyBinary = GetRequiredInfoItemLong(kNextDailyGift);
				if (nextDailyBinary > 0)
				{
					DateTime nextDailyTime = DateTime.FromBinary(nextDailyBinary);

					DateTime nowTime = DateTime.UtcNow;
					if (nextDailyTime > nowTime)
					{
						// The fraction of a second is dropped when converting to seconds.
						return (long)(nextDailyTime - nowTime).TotalSeconds;
					}
				}
			}
			
			return 0;
		}
		
		public TimeSpan GetTimeToNextLife()
		{
			if (GetNumLives() < MAX_LIVES)
			{
				DateTime nowTime = DateTime.UtcNow;
				
				long nextEarnedLifeBinary = GetRequiredInfoItemLong(kNextEarnedLife);
				
				if (nextEarnedLifeBinary > 0)
				{
					DateTime nextEarnedLifeTime = DateTime.FromBinary(nextEarnedLifeBinary);
					
					// This can be zero or negative if the due time passed before Update granted
					// the life.
					return nextEarnedLifeTime - nowTime;
				}
				
				// Below max with no timer stored yet, a full interval is reported.
				return TimeSpan.FromSeconds(LIVES_EARNED_TIME);
			}
			
			return TimeSpan.Zero;
		}
		
		public string GetTimeToNextLifeString()
		{
			if (GetNumLives() < MAX_LIVES)
			{
				TimeSpan duration = GetTimeToNextLife();

				string timeString = GetTimespanDisplayString(duration);
				if (!String.IsNullOrEmpty(timeString))
				{
					return timeString;
				}

				// A non-positive time gives an empty string from GetTimespanDisplayString, so it
				// is shown as "00:00".
				return "00:00";
			}
			
			return string.Empty;
		}

		public static string GetTimespanDisplayString(TimeSpan duration)
		{
			if (duration.Ticks > 0)
			{
				// Hours are shown only when the Hours component is at least 1. For example, 1 h 5
				// min 3 s shows "01:05:03", and 9 min 7 s shows "09:07".
				if (duration.Hours > 0)
				{
					return string.Format("{0:D2}:{1:D2}:{2:D2}", duration.Hours, duration.Minutes, duration.Seconds);
				}
				return string.Format("{0:D2}:{1:D2}", duration.Minutes, duration.Seconds);
			}

			return string.Empty;
		}
		
		public int GetNumLives()
		{
			return GetRequiredInfoItemInt(kLives);
		}
		
		public void DecrementLives(int amount = 1)
		{
			int numLives = GetNumLives();
			
			int cacheNumLives = numLives;
			
			numLives -= amount;
			// The result is clamped to 0 through MAX_LIVES. For example, 2 lives minus 5 gives 0.
			numLives = Mathf.Clamp(numLives, 0, MAX_LIVES);
			
			SetLives(numLives);
			
			// Starting from full, the stored due time is stale because Update skipped the timer.
			// Without this reset, the next Update would grant lives at once.
			if (cacheNumLives == MAX_LIVES)
			{
				// Refresh Time for Lives
				DateTime nowTime = DateTime.UtcNow;
				DateTime nextEarnedLife = nowTime.AddSeconds(LIVES_EARNED_TIME);
				
				SetInfoItem(kNextEarnedLife, nextEarnedLife.ToBinary().ToString());
				
			}
		}
		
		public void IncrementLives(int amount = 1)
		{
			int numLives = GetNumLives();
			
			numLives += amount;
			// Lives over MAX_LIVES are discarded. For example, 6 + 3 gives 7.
			numLives = Mathf.Clamp(numLives, 0, MAX_LIVES);
			
			SetLives(numLives);
		}
		
		public void RefillLives()
		{
			int numLives = GetNumLives();
			
			// currently the same as maxing out - not incrementing withing constraints
			numLives = Mathf.Max(numLives, MAX_LIVES);
		
			SetLives(numLives);
		}
		
		public void SetLives(int numLives)
		{
			SetInfoItem(kLives, numLives.ToString());
			Save();
		}
		#endregion

		public void OnApplicationFocus(bool pauseStatus)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("##################### OnApplicationPause ... " + pauseStatus);
			}
		}		

		#endregion
	}
}
