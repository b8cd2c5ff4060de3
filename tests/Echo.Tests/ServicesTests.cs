using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Echo.Tests
{
	// Issue 14: store, notifications, sign-in, leaderboard and achievements.
	public class ServicesTests
	{
		// The store sells one unlock per car and answers unpaid: nothing is owned, a purchase fails,
		// and even a purchase that the test lets through fails the receipt check: the car stays locked.
		// Each purchase is answered once with "PurchaseVehicleUnlock".
		[Fact]
		public void StoreSellsCarsButNothingUnpaidUnlocks()
		{
			EchoEconomyManager store = Harness.Boot().EconomyManager;
			Assert.Equal(new[] { "vehicle_unlock_Spectre", "vehicle_unlock_Roadster", "vehicle_unlock_Bruiser" }, FakeStore.ConfiguredProducts.Select(p => p.id));
			Assert.All(FakeStore.Controller.products.all, p => Assert.False(p.hasReceipt));
			Assert.True(store.IsVehicleUnlocked("Spectre"));
			Assert.False(store.IsVehicleUnlocked("Bruiser"));
			Assert.True(store.IsVehicleUnlockAvailableToPurchase("Bruiser"));

			List<string> answers = new List<string>();
			EchoSignalManager.Instance.SubscribeToSignal<bool, string>("PurchaseVehicleUnlock", (success, car) => answers.Add(success + " " + car));
			Assert.True(store.PurchaseVehicleUnlock("Bruiser"));
			Assert.Equal(new[] { "False Bruiser" }, answers);

			FakeStore.NextPurchaseSucceeds = true;
			Assert.True(store.PurchaseVehicleUnlock("Bruiser"));
			Assert.Equal(new[] { "False Bruiser", "False Bruiser" }, answers);
			Assert.False(store.IsVehicleUnlocked("Bruiser"));
			Assert.Equal(new[] { "vehicle_unlock_Bruiser", "vehicle_unlock_Bruiser" }, FakeStore.PurchasesInitiated);

			// a product the store does not sell fails at once
			Assert.False(store.PurchaseVehicleUnlock("NoSuchCar"));
			Assert.Equal("False NoSuchCar", answers.Last());
		}

		// On pause the refuel reminder (lives below the maximum) and the daily-gift reminder are
		// scheduled with their texts; resuming or regaining focus cancels them; with full lives and
		// the gift waiting nothing is scheduled.
		[Fact]
		public void PauseSchedulesRemindersAndResumeCancelsThem()
		{
			GameInfo gameInfo = Harness.Boot().GameInfo;   // the first run spent one
			gameInfo.DecrementLives(2);
			AndroidJavaClass.Calls.Clear();
			EngineHost.SendApplicationPause(true);
			List<AndroidJavaCall> scheduled = AndroidJavaClass.Calls.Where(c => c.methodName == "SetNotification").ToList();
			Assert.Equal(2, scheduled.Count);
			Assert.All(scheduled, c => Assert.Equal("net.agasper.unitynotification.UnityNotificationManager", c.className));
			// 4 lives: two more after the next one, due in 600 s
			Assert.InRange((long)scheduled[0].args[1], 1790000L, 1800000L);
			Assert.Equal("Your tank is full again. Time to hit the road!", scheduled[0].args[3]);
			Assert.InRange((long)scheduled[1].args[1], (GameInfo.DAILY_GIFT_DELAY - 60) * 1000L, GameInfo.DAILY_GIFT_DELAY * 1000L);
			Assert.Equal("Your daily gift is waiting for you!", scheduled[1].args[3]);

			AndroidJavaClass.Calls.Clear();
			EngineHost.SendApplicationPause(false);
			Assert.Equal(scheduled.Select(c => c.args[0]), AndroidJavaClass.Calls.Where(c => c.methodName == "CancelNotification").Select(c => c.args[0]));

			// The focus lost with the pause keeps them (it cancelled them); regaining it cancels them.
			EngineHost.SendApplicationPause(true);
			AndroidJavaClass.Calls.Clear();
			EngineHost.SendApplicationFocus(false);
			Assert.Empty(AndroidJavaClass.Calls);
			EngineHost.SendApplicationFocus(true);
			Assert.Equal(2, AndroidJavaClass.Calls.Count(c => c.methodName == "CancelNotification"));

			gameInfo.RefillLives();
			gameInfo.SetInfoItem(GameInfo.kNextDailyGift, DateTime.UtcNow.AddMinutes(-1).ToBinary().ToString());
			EngineHost.Step();
			AndroidJavaClass.Calls.Clear();
			EngineHost.SendApplicationPause(true);
			Assert.Empty(AndroidJavaClass.Calls);
		}

		// Sign-in through Play Games loads the main leaderboard; scores and the 24 tiered
		// achievements are reported from the stats totals: done tiers as reports of 100 %, tiers
		// under way as Play Games steps, untouched ones not at all.
		[Fact]
		public void SignInReportsScoresAndAchievements()
		{
			EchoServiceLocator esl = Harness.Boot();
			EchoSocialManager social = esl.SocialManager;
			Assert.Same(PlayGamesPlatform.Instance, Social.Active);
			Assert.True(Social.localUser.authenticated);
			Assert.NotNull(social.GetMainLeaderboard());
			Assert.Equal("Local Player", social.GetLocalUserName());

			social.ReportMainLeaderboardScore(1234);
			Assert.Equal(1234, LocalSocialPlatform.Scores["LEADERBOARD_ID_MAIN"].Single().value);
			social.ShowMainLeaderboard();
			Assert.Equal(new[] { "LEADERBOARD_ID_MAIN" }, PlayGamesPlatform.Instance.LeaderboardUIShown);

			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kTotalBossKills, "4");
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kTotalDist, "2500000");
			social.ReportEndOfTurnAchievementProgress();
			EngineHost.Step();
			Assert.Equal(100.0, LocalSocialPlatform.Achievements["ACHIEVEMENT_ID_BOSS_KILLS_1"]);
			Assert.Equal(100.0, LocalSocialPlatform.Achievements["ACHIEVEMENT_ID_DISTANCE_1"]);
			Assert.Equal(new Dictionary<string, int> { { "ACHIEVEMENT_ID_BOSS_KILLS_2", 40 }, { "ACHIEVEMENT_ID_BOSS_KILLS_3", 4 }, { "ACHIEVEMENT_ID_DISTANCE_2", 25 }, { "ACHIEVEMENT_ID_DISTANCE_3", 2 } },
				PlayGamesPlatform.Instance.AchievementSteps);
			Assert.Equal(2, LocalSocialPlatform.Achievements.Count);

			// Progress is reported as it stands, not added up (40 and then 60 made 100).
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kTotalBossKills, "6");
			social.ReportEndOfTurnAchievementProgress();
			EngineHost.Step();
			Assert.Equal(60, PlayGamesPlatform.Instance.AchievementSteps["ACHIEVEMENT_ID_BOSS_KILLS_2"]);
		}
	}
}
