using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Echo.Start;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 5: the save file, lives, the daily gift, loot boxes and the catalogue, stats and level.
	public class ProgressTests
	{
		// Info items, inventory categories, weapon levels and loot boxes come back after a restart,
		// from a file that is stored encoded; a category counts its own keys.
		[Fact]
		public void SaveDataOutlastsARestart()
		{
			string folder = Harness.NewSaveFolder();
			GameInfo gameInfo = Harness.Boot(folder).GameInfo;
			gameInfo.SetInfoItem(GameInfo.kTotalCoins, "321");
			gameInfo.AddInventoryItemToCategory(GameInfo.kCarSkinsUnlocked, "Spectre_Red", "1");
			gameInfo.SetWeaponLevel("lobWeapon", 2);
			gameInfo.AddLootBoxToPlayerInventory(Progress.BronzeBox);

			string stored = File.ReadAllText(Path.Combine(folder, "user_blob.json"));
			Assert.DoesNotContain("TotalCoins", stored);
			Assert.Contains("\"TotalCoins\"", SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(stored));

			gameInfo = Harness.Boot(folder).GameInfo;
			Assert.Equal(321, gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.Equal("1", gameInfo.GetInventoryValueForKey(GameInfo.kCarSkinsUnlocked, "Spectre_Red"));
			Assert.Equal(2, gameInfo.GetWeaponLevel("lobWeapon"));
			Assert.Equal(1, gameInfo.GetNumberOfLootBoxesInInventory());

			// the slip counted the categories instead of the keys of the one asked for; the cars owned
			// are the starter car and the init unlocks
			Assert.Equal(1, gameInfo.GetInventoryCategoryCount(GameInfo.kCarSkinsUnlocked));
			Assert.Equal(2, gameInfo.GetInventoryCategoryCount(GameInfo.kPlayerCarsCategory));
			Assert.True(gameInfo.IsKeyInInventory(GameInfo.kPlayerCarsCategory, "Roadster"));
			Assert.Equal(-1, gameInfo.GetInventoryCategoryCount("NoSuchCategory"));
		}

		// One life per LIVES_EARNED_TIME below the maximum, the overdue part carried over; the
		// changes stay within 0..MAX_LIVES.
		[Fact]
		public void LivesRefillOverTime()
		{
			string folder = Harness.NewSaveFolder();
			GameInfo gameInfo = Harness.Boot(folder).GameInfo;   // the first run spent one
			gameInfo.DecrementLives(3);
			Assert.Equal(3, gameInfo.GetNumLives());
			Assert.InRange(gameInfo.GetTimeToNextLife().TotalSeconds, 590, 600);

			// 1500 s overdue: one life for the due time, two for the intervals since, 300 s to the next
			gameInfo.SetInfoItem(GameInfo.kNextEarnedLife, DateTime.UtcNow.AddSeconds(-1500).ToBinary().ToString());
			EngineHost.Step();
			Assert.Equal(6, gameInfo.GetNumLives());
			Assert.InRange(gameInfo.GetTimeToNextLife().TotalSeconds, 290, 300);
			Assert.Matches("^0[45]:[0-9]{2}$", gameInfo.GetTimeToNextLifeString());

			gameInfo.IncrementLives(5);
			Assert.Equal(GameInfo.MAX_LIVES, gameInfo.GetNumLives());
			Assert.Equal(TimeSpan.Zero, gameInfo.GetTimeToNextLife());
			gameInfo.DecrementLives(9);
			Assert.Equal(0, gameInfo.GetNumLives());
			gameInfo.RefillLives();
			Assert.Equal(GameInfo.MAX_LIVES, gameInfo.GetNumLives());
			gameInfo.SetLives(2);
			Assert.Equal(1, Harness.Boot(folder).GameInfo.GetNumLives());   // kept, less the next run's
		}

		// The gift is due a day after the last, "DailyGiftReady" comes once, the dialog adds the gift
		// to the coins; a claim within a day of due carries the streak on (a bigger gift), a later
		// one starts it over.
		[Fact]
		public void DailyGiftKeepsItsStreak()
		{
			GameInfo gameInfo = Harness.Boot().GameInfo;
			Assert.InRange(gameInfo.GetTimeToNextDailyGift(), GameInfo.DAILY_GIFT_DELAY - 60, GameInfo.DAILY_GIFT_DELAY);
			int ready = 0;
			EchoSignalManager.Instance.SubscribeToSignal("DailyGiftReady", () => ready++);

			gameInfo.SetInfoItem(GameInfo.kNextDailyGift, DateTime.UtcNow.AddHours(-20).ToBinary().ToString());
			EngineHost.Step();
			EngineHost.Step();
			Assert.Equal(1, ready);
			Assert.Equal(0, gameInfo.GetTimeToNextDailyGift());
			int coins = gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			gameInfo.ShowDailyGiftDialog();
			Assert.False(gameInfo.NeedToShowDailyGiftDialog);
			Assert.Equal(1, gameInfo.GetRequiredInfoItemInt(GameInfo.kConsecutiveDailyGifts));
			Assert.Equal(10, gameInfo.GetDailyGiftAmount());
			// the dialog hands the gift on
			Assert.Equal(coins + 10, gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.InRange(gameInfo.GetTimeToNextDailyGift(), GameInfo.DAILY_GIFT_DELAY - 60, GameInfo.DAILY_GIFT_DELAY);

			gameInfo.SetInfoItem(GameInfo.kConsecutiveDailyGifts, "9");
			Assert.Equal(25, gameInfo.GetDailyGiftAmount());
			gameInfo.SetInfoItem(GameInfo.kNextDailyGift, DateTime.UtcNow.AddHours(-25).ToBinary().ToString());
			EngineHost.Step();
			gameInfo.ShowDailyGiftDialog();
			Assert.Equal(0, gameInfo.GetRequiredInfoItemInt(GameInfo.kConsecutiveDailyGifts));
			Assert.Equal(5, gameInfo.GetDailyGiftAmount());
		}

		// The cars come from asset bundle "initial_cml" in garage order, with the weapons and boxes;
		// a car that is not lootable is never drawn.
		[Fact]
		public void CatalogueLoadsFromTheBundle()
		{
			EchoServiceLocator esl = Harness.Boot();
			InventoryManager inventory = esl.InventoryManager;
			Assert.True(inventory.IsInitialized());
			Assert.Equal(new[] { "Spectre", "Roadster", "Bruiser" }, inventory.GetListOfAvailableCarManifests().Select(car => car.CodeName));
			Assert.Equal(3, inventory.GetWeaponCount());
			Assert.IsType<LightningWeaponManifest>(esl.GameInfo.GetCurrentSpecialWeapon());

			// the all-cars command never draws the car that is not lootable
			for (int i = 0; i < 30; i++)
			{
				string reward = inventory.GenerateRewardsFromLootBoxManifest(Progress.SilverBox);
				Assert.Contains(reward, new[] { "COIN_150", "Spectre", "Roadster" });
			}
		}

		// The reward rules of OpenLootBox, one box of each kind: fixed coins, a coin range (upper
		// bound excluded), a new car (with its coin award), a car owned already (dupe coins), and a
		// box with no manifest (nothing, the box stays). An unowned name opens the first box.
		[Fact]
		public void LootBoxRewardsFollowTheirRules()
		{
			EchoServiceLocator esl = Harness.Boot();
			List<LootBoxManifest> boxes = (List<LootBoxManifest>)Kit.Get(esl.InventoryManager, "m_lootBoxes");
			boxes.Add(OneItemBox("Coins5", "COIN_5"));
			boxes.Add(OneItemBox("Coins7", "COIN_7,8"));
			boxes.Add(OneItemBox("NewCar", "Bruiser"));
			boxes.Add(OneItemBox("OldCar", "Spectre"));
			GameInfo gameInfo = esl.GameInfo;
			foreach (string box in new[] { "Coins5", "Coins7", "NewCar", "OldCar", "Unknown" })
				gameInfo.AddLootBoxToPlayerInventory(box);

			LootBoxOpenResult result = gameInfo.OpenLootBox("NotOwned");
			Assert.Equal(("COINS", 5, 0, false), (result.reward, result.coinDelta, result.baseCoins, result.isDupe));
			result = gameInfo.OpenLootBox("Coins7");
			Assert.Equal(("COINS", 7, 5), (result.reward, result.coinDelta, result.baseCoins));

			result = gameInfo.OpenLootBox("NewCar");
			Assert.Equal(("Bruiser", false, 12), (result.reward, result.isDupe, result.baseCoins));
			Assert.InRange(result.coinDelta, 200, 300);
			Assert.True(gameInfo.IsKeyInInventory(GameInfo.kPlayerCarsCategory, "Bruiser"));
			Assert.Equal("True", gameInfo.ConcatRequiredInfoItem("HasNewCarNotification", ""));
			int coins = 12 + result.coinDelta;

			result = gameInfo.OpenLootBox("OldCar");
			Assert.Equal(("Spectre", true, coins, 25), (result.reward, result.isDupe, result.baseCoins, result.coinDelta));
			Assert.Equal(coins + 25, gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));

			result = gameInfo.OpenLootBox("Unknown");
			Assert.Equal("", result.reward);
			Assert.Equal(1, gameInfo.GetNumberOfLootBoxesInInventory());
		}

		static void Kill(GameObject victim, GameObject byCar, string hitBy = "Projectile")
		{
			victim.GetComponent<HealthComp>().AddDelta(-100000f, victim.transform.position, byCar, hitBy);
		}

		// A run (after the tutorial) counts distance, time, kills, coins, score and experience; its
		// end gives the missions their progress, fills LastSessionStats, and adds the run to the
		// saved totals, coins and high score, which outlast a restart; each level reached pays the
		// loot box of the experience table, which the loot crate opens; the leaderboard and the
		// achievements get the totals.
		[Fact]
		public void ARunCountsIntoTheSavedTotals()
		{
			string folder = Harness.NewSaveFolder();
			Harness.Boot(folder).GameInfo.AddInventoryItemToCategory(GameInfo.kFTUECategory, FTUEManager.kHasSeenGameFTUE, "True");
			EchoServiceLocator esl = Harness.Boot(folder);
			StatsManager stats = esl.StatsManager;
			GameInfo gameInfo = esl.GameInfo;
			// each mission is one count short of its target
			List<MissionManifest> missions = esl.MissionManager.GetActiveManifests();
			foreach (MissionManifest mission in missions)
				mission.AddProgress(MissionTests.Share(mission, 1f).ToDictionary(p => p.Key, p => p.Value - 1f));
			int missionExp = missions.Sum(m => esl.MissionManager.GetExperienceForDifficulty(m.Difficulty));

			// what the game reports during the run, as the stats should count it
			int bosses = 0, enemies = 0, rams = 0, traffic = 0, points = 0, exp = 0, coins = 0;
			bool running = true;
			EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (victim, unused, unused2, hitBy) =>
			{
				if (!running)
					return;
				bosses += victim.name.Contains("Boss") ? 1 : 0;
				enemies += victim.CompareTag("AiCar") && !victim.name.Contains("Boss") ? 1 : 0;
				rams += victim.CompareTag("AiCar") && !victim.name.Contains("Boss") && hitBy == "Player" ? 1 : 0;
				traffic += victim.CompareTag("Fodder") ? 1 : 0;
				ScoreData score = victim.GetComponent<ScoreData>();
				points += score != null ? score.OnDestroyPoints : 0;
				exp += score != null ? score.OnDestroyExp : 0;
			});
			EchoSignalManager.Instance.SubscribeToSignal<int>("kPlayerCollectedCoin", n => coins += running ? n : 0);

			GameObject player = esl.PlayerCar.gameObject;
			float startZ = player.transform.position.z;
			EngineHost.Run(3f);
			PrefabMap map = (PrefabMap)esl.PrefabMap;
			Kill(UnityEngine.Object.Instantiate(map.GetAllPrefabsOfCatagory("AI Chasers")[0], player.transform.position + new Vector3(0f, 0f, 30f), Quaternion.identity), player, "Player");
			Kill(UnityEngine.Object.Instantiate(map.GetAllPrefabsOfCatagory("Bosses")[0], player.transform.position + new Vector3(0f, 0f, 40f), Quaternion.identity), player);
			Kill(esl.FodderSpawner.FodderCars[0].gameObject, player);
			UnityEngine.Object.Instantiate(map.GetAllPrefabsOfCatagory("Pickups")[0], player.transform.position, Quaternion.identity);
			EngineHost.Step();
			float distance = player.transform.position.z - startZ;
			// the run ends with the car's death; what it hits while dying does not count
			Kill(player, null);
			running = false;
			EngineHost.Run(3f);
			Assert.True(bosses == 1 && rams >= 1 && traffic >= 1 && coins >= 1);

			SessionStatsEarnedData run = stats.LastSessionStats;
			// counted from the run's start, a frame before the test took the car's place
			Assert.InRange(run.distanceTraveled, (int)distance, (int)distance + 3);
			Assert.Equal((points, exp, missionExp, coins), (run.destructionScore, run.expPtsFromDestructionEarned, run.expPtsFromMissionsEarned, run.coinsEarned));
			Assert.Equal((1, 0, 100, 250), (run.baseExpLevel, run.baseExpPtsLevel, run.expPtsNeededForThis, run.expPtsNeededForNext));
			Assert.All(missions, m => Assert.Equal(MissionManifest.MissionState.Complete, m.CurrentState));
			int score = run.distanceTraveled + run.destructionScore + run.bonusScore;
			Assert.Equal(score, UnityEngine.SocialPlatforms.LocalSocialPlatform.Scores["LEADERBOARD_ID_MAIN"].Single().value);
			Assert.Equal(100.0, UnityEngine.SocialPlatforms.LocalSocialPlatform.Achievements["ACHIEVEMENT_ID_MISSION_1"]);

			esl = Harness.Boot(folder);
			stats = esl.StatsManager;
			gameInfo = esl.GameInfo;
			Assert.Equal((1, enemies, rams, traffic, coins, 3), (stats.GetIntItem(StatsManager.kTotalBossKills), stats.GetIntItem(StatsManager.kTotalEnemyKills),
				stats.GetIntItem(StatsManager.kTotalEnemyRams), stats.GetIntItem(StatsManager.kTotalFodderKills),
				stats.GetIntItem(StatsManager.kTotalCoinsCollected), stats.GetIntItem(StatsManager.kTotalMissionsCompleted)));
			Assert.Equal(run.distanceTraveled, stats.GetIntItem(StatsManager.kTotalDist));
			Assert.InRange(stats.GetFloatItem(StatsManager.kTotalTime), 3f, 4f);
			Assert.Equal(coins, gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.Equal(score, gameInfo.GetRequiredInfoItemInt(GameInfo.kHighScore));

			// 1 -> 2 takes 100, 2 -> 3 takes 250, then 500: a loot box for each level reached
			int level = 1, left = exp + missionExp;
			while (left > stats.GetExperienceNeededForLevel(level))
				left -= stats.GetExperienceNeededForLevel(level++);
			Assert.True(level >= 2);
			Assert.Equal((level, left), (stats.GetIntItem(StatsManager.kExpLevel), stats.GetIntItem(StatsManager.kExpForLevel)));
			Assert.Equal(level - 1, gameInfo.GetNumberOfLootBoxesInInventory());
			// the loot crate opens one and shows what it gave; its button leads to the title
			VelvaLia.UIManager.singleton.ShowDialog("LootCrateDialog");
			Transform crate = VelvaLia.UIManager.singleton.GetChildDialog("LootCrateDialog", false).transform;
			Assert.NotEqual("", crate.Find("Reward").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(level - 2, gameInfo.GetNumberOfLootBoxesInInventory());
			GarageTests.Tap(crate.Find("OKButton"));
			Assert.False(crate.gameObject.activeSelf);
			Assert.True(VelvaLia.UIManager.singleton.GetChildDialog("TitleUI", false).gameObject.activeSelf);
		}

		static LootBoxManifest OneItemBox(string name, string item)
		{
			LootBoxManifest box = ScriptableObject.CreateInstance<LootBoxManifest>();
			box.LootBoxName = name;
			box.LootItems.Add(new LootItem { itemName = item, lootPriority = 1 });
			return box;
		}
	}
}
