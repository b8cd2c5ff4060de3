// The player's progress and the platform services for the boot scene: save data, catalogue, stats,
// missions, tutorial, store, notifications, sign-in and ads, with the catalogue's manifests; and the
// end of the start's session (quit the run, show the progress, put the game away, quit).
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace Echo.Start
{
	public static class Progress
	{
		/// <summary>
		/// These names serve both as the LootBoxName of the catalogue's boxes and as the rewards in
		/// the experience table, which ties the two together.
		/// </summary>
		public const string BronzeBox = "BronzeBox";
		public const string SilverBox = "SilverBox";

		/// <summary>
		/// Skin lists keyed by car CodeName; SkinsFor indexes it directly, so a code that is not in
		/// Cars throws KeyNotFoundException.
		/// </summary>
		static Dictionary<string, List<SkinManifest>> s_skins = new Dictionary<string, List<SkinManifest>>();

		public static List<CarManifest> Cars { get; private set; }
		public static List<WeaponManifest> Weapons { get; private set; }
		public static List<LootBoxManifest> LootBoxes { get; private set; }

		// The skins of one car: "Default" (free) and "<CodeName>_Red".
		public static List<SkinManifest> SkinsFor(string carCode) { return s_skins[carCode]; }

		// The catalogue's manifests (cars, skins, weapons, loot boxes), made anew at each boot.
		public static void BuildCatalogue()
		{
			// Spectre is the starter car, Roadster the default "PlayerCar" (owned through the init
			// unlocks), Bruiser a limited edition that only the store sells.
			Cars = new List<CarManifest>
			{
				Car("Spectre", 0, true, CarManifest.LootPriorityLevel.Common, 50, 101, 25),
				Car("Roadster", 1, true, CarManifest.LootPriorityLevel.Uncommon, 100, 201, 50),
				Car("Bruiser", 2, false, CarManifest.LootPriorityLevel.Never, 200, 301, 100),
			};
			// A fresh dictionary on every build, so a second boot keeps no skins from the first.
			s_skins = new Dictionary<string, List<SkinManifest>>();
			foreach (CarManifest car in Cars)
			{
				// Example: for "Spectre" this adds "Default" at cost 0 in white and "Spectre_Red"
				// at cost 100 in red.
				s_skins[car.CodeName] = new List<SkinManifest> { Skin("Default", 0, Color.white), Skin(car.CodeName + "_Red", 100, Color.red) };
			}

			WeaponManifest homing = Weapon<WeaponManifest>("homingWeapon");
			WeaponManifest lob = Weapon<WeaponManifest>("lobWeapon");
			LightningWeaponManifest lightning = Weapon<LightningWeaponManifest>("lightningWeapon");
			lightning.UnlockLevel = 4;
			// Indices 1 to 3 exist because Weapon<T> adds four upgrade levels, 0 to 3; an index of
			// 4 would throw.
			homing.UpgradeLevels[1].DamageModifier = 1.25f;
			homing.UpgradeLevels[2].HomingModifier = 1.5f;
			homing.UpgradeLevels[3].DoubleShot = true;
			lob.UpgradeLevels[1].DamageModifier = 1.25f;
			lob.UpgradeLevels[2].SpeedModifier = 1.25f;
			lob.UpgradeLevels[3].DirectHitDamageModifier = 1.5f;
			lob.UpgradeLevels[3].ConsecutiveHitModifiers = new float[] { 1f, 1.2f, 1.5f };
			// The order is homing, lob, lightning, and the inventory manager receives a copy in
			// this order.
			Weapons = new List<WeaponManifest> { homing, lob, lightning };

			LootBoxes = new List<LootBoxManifest>
			{
				LootBox(BronzeBox, "COIN_20,60", 3, "CMD_ALL_AVAILABLE_CAR", 1),
				LootBox(SilverBox, "COIN_150", 1, "CMD_ALL_AVAILABLE_CAR", 2),
			};
		}

		static CarManifest Car(string code, int garageIndex, bool lootable, CarManifest.LootPriorityLevel priority, int minCoins, int maxCoins, int dupeCoins)
		{
			// Example: Car("Roadster", 1, ...) gives an object named "Roadster" with DisplayName
			// "loc_car_Roadster" and GarageIndex 1.
			CarManifest car = ScriptableObject.CreateInstance<CarManifest>();
			car.name = code;
			car.CodeName = code;
			car.DisplayName = "loc_car_" + code;
			car.GarageIndex = garageIndex;
			car.IsLootable = lootable;
			car.LootPriority = priority;
			car.MinCoinAward = minCoins;
			car.MaxCoinAward = maxCoins;
			car.DupeCoinValue = dupeCoins;
			return car;
		}

		static SkinManifest Skin(string code, int cost, Color color)
		{
			SkinManifest skin = ScriptableObject.CreateInstance<SkinManifest>();
			skin.name = code;
			skin.CodeName = code;
			skin.Cost = cost;
			skin.DefaultColor = color;
			// Each skin gets its own new material, named after the skin's code.
			skin.GarageSkin = new Material((Shader)null) { name = code };
			return skin;
		}

		// Stock plus three stages, 100/250/500 coins.
		static T Weapon<T>(string id) where T : WeaponManifest
		{
			T weapon = ScriptableObject.CreateInstance<T>();
			weapon.name = id;
			weapon.Id = id;
			weapon.Name = "loc_weapon_" + id;
			weapon.Icon3D = Kit.Prefab(id + "_Icon3D", typeof(WeaponUIItem));
			int[] costs = { 0, 100, 250, 500 };
			for (int level = 0; level < costs.Length; level++)
			{
				// Level 0 is the free stock level with the null description key; level 2 of
				// "lobWeapon" costs 250 and reads "loc_weapon_lobWeapon_upgrade_2".
				weapon.UpgradeLevels.Add(new WeaponUpgradeLevel { UpgradeCost = costs[level], UpgradeDescription = level == 0 ? "loc_null_string" : "loc_weapon_" + id + "_upgrade_" + level });
			}
			return weapon;
		}

		static LootBoxManifest LootBox(string name, string item1, int priority1, string item2, int priority2)
		{
			LootBoxManifest box = ScriptableObject.CreateInstance<LootBoxManifest>();
			box.name = name;
			box.LootBoxName = name;
			// Every box holds exactly two items, each with its own loot priority.
			box.LootItems.Add(new LootItem { itemName = item1, lootPriority = priority1 });
			box.LootItems.Add(new LootItem { itemName = item2, lootPriority = priority2 });
			return box;
		}

		// The end of the start's session: the player quits the run with the HUD's quit button (the
		// run is counted), looks at the progress, puts the game away (the reminders are scheduled)
		// and quits (every object goes, the save file is written).
		public static void EndSession()
		{
			// FindObjectOfType gives null when no quit button is loaded, and then both the click
			// and the wait are skipped.
			QuitButtonPressed quit = Object.FindObjectOfType<QuitButtonPressed>();
			if (quit != null)
			{
				// Invoking onClick runs the button's listeners just as a press would.
				quit.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				EngineHost.Run(3f);
			}
			// Logging after the quit lets the printed totals include the run that was just ended.
			LogProgress();
			// The pause is sent while every object still exists; Reset comes only after it.
			EngineHost.SendApplicationPause(true);
			EngineHost.Reset();
		}

		// What the player has, as the title and garage screens would show it.
		public static void LogProgress()
		{
			// Needs the locator that BootScene.Build made, with its managers running; every
			// manager below is read from the singleton.
			EchoServiceLocator esl = EchoServiceLocator.singleton;
			GameInfo gameInfo = esl.GameInfo;
			StatsManager stats = esl.StatsManager;
			Debug.Log("Progress: save " + Application.persistentDataPath + GameInfo.kUserBlobSaveFile + ", lives " + gameInfo.GetNumLives()
				+ ", coins " + gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins) + ", high score " + gameInfo.GetRequiredInfoItemInt(GameInfo.kHighScore)
				+ ", level " + stats.GetIntItem(StatsManager.kExpLevel) + " (" + stats.GetIntItem(StatsManager.kExpForLevel) + " xp), loot boxes " + gameInfo.GetNumberOfLootBoxesInInventory());
			Debug.Log("Progress: totals distance " + stats.GetIntItem(StatsManager.kTotalDist) + " m, time " + stats.GetIntItem(StatsManager.kTotalTime) + " s, enemies " + stats.GetIntItem(StatsManager.kTotalEnemyKills)
				+ ", rams " + stats.GetIntItem(StatsManager.kTotalEnemyRams) + ", bosses " + stats.GetIntItem(StatsManager.kTotalBossKills) + ", traffic " + stats.GetIntItem(StatsManager.kTotalFodderKills)
				+ ", coins " + stats.GetIntItem(StatsManager.kTotalCoinsCollected) + ", missions " + stats.GetIntItem(StatsManager.kTotalMissionsCompleted));
			List<MissionManifest> missions = esl.MissionManager.GetActiveManifests();
			for (int i = 0; i < missions.Count; i++)
			{
				// A null slot is an open one, and its refresh time is asked for by the slot index
				// i.
				Debug.Log("Progress: mission slot " + i + ": " + (missions[i] != null ? missions[i].MissionId + " " + missions[i].CurrentState : "open, refills in " + esl.MissionManager.GetRefreshTimeString(i)));
			}
			foreach (CarManifest car in Cars)
			{
				// Each car of the catalogue prints as owned, or as locked together with whether
				// the store offers it.
				Debug.Log("Progress: car " + car.CodeName + (esl.EconomyManager.IsVehicleUnlocked(car.CodeName) ? " owned" : " locked, store offers it: " + esl.EconomyManager.IsVehicleUnlockAvailableToPurchase(car.CodeName)));
			}
		}

		public static GameObject GameInfoPrefab()
		{
			GameObject go = Kit.Prefab("GameInfo", typeof(GameInfo));
			// The init unlocks list only "Roadster", the car that BuildCatalogue's comment names
			// as the default player car.
			InventoryManifest initCars = ScriptableObject.CreateInstance<InventoryManifest>();
			initCars.name = "InitCarUnlocks";
			initCars.Items.Add("Roadster");
			go.GetComponent<GameInfo>().m_initCarUnlocks = initCars;
			return go;
		}

		public static GameObject AdManagerPrefab() { return Kit.Prefab("AdManager", typeof(AdManager)); }

		// Level 1 to 2 takes 100 experience, each next level more; every level reached pays a loot box.
		public static GameObject StatsManagerPrefab()
		{
			// The table's five entries hold amounts 0, 100, 250, 500 and 1000. The first has no
			// reward, and the rest name boxes from BuildCatalogue, so a box renamed there must be
			// renamed here too.
			GameObject go = Kit.Prefab("StatsManager", typeof(StatsManager));
			ExperienceTable table = ScriptableObject.CreateInstance<ExperienceTable>();
			table.name = "_ExpTable";
			Kit.Set(table, "m_experienceTable", new List<ExperienceTable.ExperienceItem>
			{
				new ExperienceTable.ExperienceItem { amount = 0, reward = "" },
				new ExperienceTable.ExperienceItem { amount = 100, reward = BronzeBox },
				new ExperienceTable.ExperienceItem { amount = 250, reward = BronzeBox },
				new ExperienceTable.ExperienceItem { amount = 500, reward = SilverBox },
				new ExperienceTable.ExperienceItem { amount = 1000, reward = SilverBox },
			});
			// The table is set on the manager only after its list is filled.
			Kit.Set(go.GetComponent<StatsManager>(), "m_experienceTable", table);
			return go;
		}

		// The loot boxes and weapons, and the car list that asset bundle "initial_cml" serves.
		public static GameObject InventoryManagerPrefab()
		{
			GameObject go = Kit.Prefab("InventoryManager", typeof(InventoryManager));
			InventoryManager inventory = go.GetComponent<InventoryManager>();
			// Copies of the catalogue lists, so the manager's lists can change without changing
			// Progress's, though the manifests inside are shared. This needs BuildCatalogue to
			// have run, since a null list makes the List constructor throw.
			Kit.Set(inventory, "m_lootBoxes", new List<LootBoxManifest>(LootBoxes));
			Kit.Set(inventory, "m_weapons", new List<WeaponManifest>(Weapons));

			GameObject carList = Kit.Prefab("InitCars_CML", typeof(CarManifestList));
			carList.GetComponent<CarManifestList>().CarManifests.AddRange(Cars);
			// The car list is registered under bundle "initial_cml" and asset "InitCars_CML", so a
			// load that asks for that same pair receives this object.
			AssetBundleManager.RegisterAsset("initial_cml", "InitCars_CML", carList);
			return go;
		}

		public static EchoSocialManager SocialManagerPrefab() { return Kit.Prefab("EchoSocialManager", typeof(EchoSocialManager)).GetComponent<EchoSocialManager>(); }
		public static FTUEManager FtueManagerPrefab() { return Kit.Prefab("FTUEManager", typeof(FTUEManager)).GetComponent<FTUEManager>(); }
		public static EchoEconomyManager EconomyManagerPrefab() { return Kit.Prefab("EchoEconomyManager", typeof(EchoEconomyManager)).GetComponent<EchoEconomyManager>(); }
		public static EchoNotificationManager NotificationManagerPrefab() { return Kit.Prefab("EchoNotificationManager", typeof(EchoNotificationManager)).GetComponent<EchoNotificationManager>(); }

		// A few missions on the run's counts, three difficulties, a new mission every 5 minutes.
		public static MissionManager MissionManagerPrefab()
		{
			MissionManager manager = Kit.Prefab("MissionManager", typeof(MissionManager)).GetComponent<MissionManager>();
			Kit.Set(manager, "RefreshTimeInMinutes", 5.0);
			// Six missions over difficulties 0 to 2, as many as the three Difficulties entries.
			// Example: "DefeatBoss" has difficulty 2, unlocks at level 3 and needs kTotalBossKills
			// to reach 1.
			Kit.Set(manager, "Manifests", new MissionManifest[]
			{
				Mission("DestroyEnemies", 0, 1, StatsManager.kTotalEnemyKills, 10),
				Mission("DriveFar", 0, 1, StatsManager.kTotalDist, 2000),
				Mission("CollectCoins", 1, 1, StatsManager.kTotalCoinsCollected, 50),
				Mission("WreckTraffic", 1, 1, StatsManager.kTotalFodderKills, 25),
				Mission("RamEnemies", 2, 2, StatsManager.kTotalEnemyRams, 5),
				Mission("DefeatBoss", 2, 3, StatsManager.kTotalBossKills, 1),
			});
			// The XP doubles with each difficulty step: 50, 100, 200.
			Kit.Set(manager, "Difficulties", new MissionDifficulty[]
			{
				new MissionDifficulty { XP = 50 },
				new MissionDifficulty { XP = 100 },
				new MissionDifficulty { XP = 200 },
			});
			return manager;
		}

		static MissionManifest Mission(string id, int difficulty, int unlockLevel, string statKey, float target)
		{
			// Each mission is its own prefab, named "Mission_" plus its id (for example
			// "Mission_DriveFar"), with a single condition on a StatsManager key.
			MissionManifest mission = Kit.Prefab("Mission_" + id, typeof(MissionManifest)).GetComponent<MissionManifest>();
			Kit.Set(mission, "m_missionId", id);
			Kit.Set(mission, "m_difficulty", difficulty);
			Kit.Set(mission, "m_unlockLevel", unlockLevel);
			Kit.Set(mission, "m_conditions", new List<MissionManifest.MissionCondition> { new MissionManifest.MissionCondition { StatKey = statKey, Target = target } });
			return mission;
		}
	}
}
