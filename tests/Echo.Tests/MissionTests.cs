using System;
using System.Collections.Generic;
using System.Linq;
using Echo.Start;
using UnityEngine;
using VelvaLia;
using Xunit;

namespace Echo.Tests
{
	// Issue 6: missions and the first-run tutorial.
	public class MissionTests
	{
		// A run's counts that bring the mission's condition (one each) to the given part of its target.
		internal static Dictionary<string, float> Share(MissionManifest mission, float part)
		{
			MissionManifest.MissionCondition condition = ((List<MissionManifest.MissionCondition>)Kit.Get(mission, "m_conditions"))[0];
			return new Dictionary<string, float> { { condition.StatKey, condition.Target * part } };
		}

		// A new player gets three different missions of level 1; a mission completes, another is
		// trashed, one keeps its progress; slots, lists, progress and the countdown of each slot
		// survive a restart (an occupied slot, slot 0 too, has no countdown).
		[Fact]
		public void MissionsCompleteTrashAndSurviveARestart()
		{
			string folder = Harness.NewSaveFolder();
			MissionManager missions = Harness.Boot(folder).MissionManager;
			List<MissionManifest> active = missions.GetActiveManifests();
			Assert.DoesNotContain(null, active);
			Assert.Equal(3, active.Select(m => m.MissionId).Distinct().Count());
			Assert.DoesNotContain(active, m => m.MissionId == "RamEnemies" || m.MissionId == "DefeatBoss");
			Assert.Equal("", missions.GetRefreshTimeString());

			string kept = active[0].MissionId, done = active[1].MissionId, trashed = active[2].MissionId;
			Assert.False(active[0].AddProgress(Share(active[0], 0.5f)));
			Assert.True(active[1].AddProgress(Share(active[1], 1f)));
			Assert.Equal(new[] { active[1] }, missions.GetActiveCompleteManifests());
			missions.RemoveMission(active[1]);
			missions.RemoveMission(active[2]);
			EngineHost.Step();
			// A saved mission that the game no longer has leaves its slot open (the load stopped).
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", string.Format(MissionManager.kActiveMissionKey, 1), "Retired");

			missions = Harness.Boot(folder).MissionManager;
			active = missions.GetActiveManifests();
			Assert.Equal(kept, active[0].MissionId);
			Assert.Null(active[1]);
			Assert.Null(active[2]);
			Assert.True(missions.IsMissionComplete(done));
			Assert.True(missions.IsMissionTrashed(trashed));
			Assert.Equal(MissionManifest.MissionState.Provided, active[0].CurrentState);
			Assert.True(active[0].AddProgress(Share(active[0], 0.5f)));

			// one slot each 5 minutes: slot 1 at the timer, slot 2 a period later, slot 0 is occupied
			Assert.Matches("^0[45]:[0-9]{2}$", missions.GetRefreshTimeString());
			Assert.Matches("^0[45]:[0-9]{2}$", missions.GetRefreshTimeString(1));
			Assert.Matches("^(09|10):[0-9]{2}$", missions.GetRefreshTimeString(2));
			Assert.Equal("", missions.GetRefreshTimeString(0));
		}

		// Open slots refill one per elapsed period plus one, the rest of the period carried over;
		// after an hour or more every open slot fills at once and no refresh is left pending.
		[Fact]
		public void OpenSlotsRefillAsTimePasses()
		{
			MissionManager missions = Harness.Boot().MissionManager;
			foreach (MissionManifest mission in missions.GetActiveManifests())
				missions.RemoveMission(mission);
			EngineHost.Step();
			Assert.Equal(3, missions.GetActiveManifests().Count(m => m == null));

			missions.SetRefreshTime(DateTime.Now.AddMinutes(-7));
			EngineHost.Step();
			Assert.Equal(1, missions.GetActiveManifests().Count(m => m == null));
			Assert.Matches("^0[23]:[0-9]{2}$", missions.GetRefreshTimeString());

			missions.RemoveMission(missions.GetActiveManifests().First(m => m != null));
			EngineHost.Step();
			missions.SetRefreshTime(DateTime.Now.AddMinutes(-62));
			EngineHost.Step();
			Assert.DoesNotContain(null, missions.GetActiveManifests());
			Assert.Equal("", missions.GetRefreshTimeString());
		}

		// A mission of a higher level is offered once the player reaches it; with too few missions
		// left the trashed ones come back; the difficulty gives the experience.
		[Fact]
		public void LockedMissionsOpenWithTheLevel()
		{
			EchoServiceLocator esl = Harness.Boot();
			MissionManager missions = esl.MissionManager;
			MissionManifest prefab = missions.GetManifestPrefabs().First(m => m.MissionId == "DefeatBoss");
			Assert.False(prefab.IsMissionUnlocked());
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "3");
			Assert.True(prefab.IsMissionUnlocked());
			Assert.Equal(new[] { 50, 100, 200 }, new[] { 0, 1, 2 }.Select(missions.GetExperienceForDifficulty));

			// the three others come next; once all are trashed, the trashed ones come back
			HashSet<string> offered = new HashSet<string>();
			for (int round = 0; round < 2; round++)
			{
				foreach (MissionManifest mission in missions.GetActiveManifests())
				{
					offered.Add(mission.MissionId);
					missions.RemoveMission(mission);
				}
				EngineHost.Step();
				missions.SetRefreshTime(DateTime.Now.AddMinutes(-20));
				missions.TryRefreshMissions();
				Assert.DoesNotContain(null, missions.GetActiveManifests());
			}
			Assert.Equal(missions.GetManifestPrefabs().Select(m => m.MissionId).OrderBy(id => id), offered.OrderBy(id => id));
		}

		// Over runs: the tutorial's dialog goes with the tutorial; each run that starts spends a life,
		// which the timer gives back; a mission completed in a run leaves its slot once rewarded, and
		// the slot refills after the refresh time.
		[Fact]
		public void RunsSpendLivesAndCompletedMissionsMakeWay()
		{
			EchoServiceLocator esl = Harness.Boot();
			Assert.Equal(GameInfo.MAX_LIVES - 1, esl.GameInfo.GetNumLives());
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game");
			Assert.False(Harness.Shown("FTUEGameDragDialog"));

			ResultsDialog2Controller results = (ResultsDialog2Controller)UIManager.singleton.GetChildDialog("ResultsDialog2", false);
			results.ResultsPlayButtonPressedDoIt();
			Assert.Equal(GameInfo.MAX_LIVES - 2, esl.GameInfo.GetNumLives());
			esl.GameInfo.SetInfoItem(GameInfo.kNextEarnedLife, DateTime.UtcNow.AddSeconds(-1).ToBinary().ToString());
			EngineHost.Step();
			Assert.Equal(GameInfo.MAX_LIVES - 1, esl.GameInfo.GetNumLives());

			MissionManager missions = esl.MissionManager;
			MissionManifest done = missions.GetActiveManifests()[1];
			foreach (KeyValuePair<string, float> stat in Share(done, 1f))
				((Dictionary<string, float>)Kit.Get(esl.StatsManager, "m_runStats"))[stat.Key] = stat.Value;
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game");
			EngineHost.Step();
			Assert.Null(missions.GetActiveManifests()[1]);
			Assert.True(missions.IsMissionComplete(done.MissionId));
			Assert.True(esl.StatsManager.LastSessionStats.expPtsFromMissionsEarned > 0);
			missions.SetRefreshTime(DateTime.Now.AddSeconds(-1));
			EngineHost.Step();
			Assert.NotNull(missions.GetActiveManifests()[1]);
		}

		// New weapons are announced once each, at the level where they start to drop; the special
		// weapon's tutorial waits for its unlock level; a weapon is flagged for an upgrade when newly
		// unlocked or when the coins cover its next stage, until the flag is seen.
		[Fact]
		public void WeaponTutorialsFollowLevelAndCoins()
		{
			EchoServiceLocator esl = Harness.Boot();
			FTUEManager ftue = esl.FTUEManager;
			GameInfo gameInfo = esl.GameInfo;
			Assert.False(ftue.TryShowNewWeaponFTUE());
			Assert.Empty(ftue.GetWeaponsWithUpgradeFTUENotifications());

			gameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "2");
			Assert.True(ftue.TryShowNewWeaponFTUE());
			Assert.True(Harness.Shown("FTUENewWeaponDialog"));
			Assert.Equal("True", gameInfo.GetInventoryValueForKey(GameInfo.kFTUECategory, "HasSeenWeaponUnlockFTUE_lobWeapon"));
			// the lightning's drop curve rises from level 1 too
			Assert.True(ftue.TryShowNewWeaponFTUE());
			Assert.Equal("True", gameInfo.GetInventoryValueForKey(GameInfo.kFTUECategory, "HasSeenWeaponUnlockFTUE_lightningWeapon"));
			Assert.False(ftue.TryShowNewWeaponFTUE());
			Assert.Equal(new[] { 1, 2 }, ftue.GetWeaponsWithUpgradeFTUENotifications());
			ftue.SetHasSeenWeaponUpgradeFTUENotification(1);
			Assert.Equal(new[] { 2 }, ftue.GetWeaponsWithUpgradeFTUENotifications());

			Assert.False(ftue.ShouldShowSpecialFTUE());
			gameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "4");
			Assert.True(ftue.ShouldShowSpecialFTUE());
			ftue.CompleteSpecialFTUE();
			Assert.False(ftue.ShouldShowSpecialFTUE());

			// 100 coins pay stage 1 of the homing and lob weapons; the lightning is still new
			gameInfo.SetInfoItem(GameInfo.kTotalCoins, "100");
			Assert.Equal(new[] { 0, 1, 2 }, ftue.GetWeaponsWithUpgradeFTUENotifications());
			Assert.True(ftue.TryShowForceWeaponUpgradeFTUE());
			Assert.True(Harness.Shown("FTUEWeaponUpgradeDialog"));
			ftue.CompleteForceWeaponUpgradeFTUE();
			Assert.False(ftue.TryShowForceWeaponUpgradeFTUE());
			gameInfo.SetWeaponLevel("homingWeapon", 1);
			ftue.SetHasSeenWeaponUpgradeFTUENotification(1);
			Assert.Equal(new[] { 2 }, ftue.GetWeaponsWithUpgradeFTUENotifications());

			ftue.ResetFTUE();
			Assert.Equal(-1, gameInfo.GetInventoryCategoryCount(GameInfo.kFTUECategory));
		}

		// The first run is the tutorial: no traffic, enemies or stats, the drag tutorial shown and
		// no pause button; its end turns all on, reports the tutorial achievement and is saved, so
		// the next start has no tutorial but the special weapon's, once it is unlocked.
		[Fact]
		public void FirstRunIsTheTutorial()
		{
			string folder = Harness.NewSaveFolder();
			EchoServiceLocator esl = Harness.Boot(folder);
			Assert.False(esl.FodderSpawner.SpawnFodder);
			Assert.False(esl.AiSpawner.m_SpawnAi);
			Assert.False(esl.StatsManager.RecordStats);
			Assert.True(Harness.Shown("FTUEGameDragDialog"));
			GameObject pauseButton = (GameObject)Kit.Get(esl.InGameHud, "m_pauseButton");
			Assert.False(pauseButton.activeSelf);

			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game");
			Assert.True(esl.FTUEManager.HasSeenGameFTUE);
			Assert.True(esl.FodderSpawner.SpawnFodder);
			Assert.True(esl.AiSpawner.m_SpawnAi);
			Assert.True(esl.StatsManager.RecordStats);
			Assert.True(pauseButton.activeSelf);
			Assert.Equal(100.0, UnityEngine.SocialPlatforms.LocalSocialPlatform.Achievements["ACHIEVEMENT_ID_TUTORIAL"]);

			// once the special weapon is unlocked, its tutorial comes at the start of a run
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "4");
			esl = Harness.Boot(folder);
			Assert.True(esl.FodderSpawner.SpawnFodder);
			Assert.True(esl.StatsManager.RecordStats);
			Assert.False(Harness.Shown("FTUEGameDragDialog"));
			Assert.True(Harness.Shown("FTUEGameFireSpecialDialog"));
		}
	}
}
