using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 6: missions and the first-run tutorial.
	public class MissionTests
	{
		// The catalogue's missions: one condition each (stat key and target).
		static readonly Dictionary<string, KeyValuePair<string, float>> s_conditions = new Dictionary<string, KeyValuePair<string, float>>
		{
			{ "DestroyEnemies", new KeyValuePair<string, float>(StatsManager.kTotalEnemyKills, 10) },
			{ "DriveFar", new KeyValuePair<string, float>(StatsManager.kTotalDist, 2000) },
			{ "CollectCoins", new KeyValuePair<string, float>(StatsManager.kTotalCoinsCollected, 50) },
			{ "WreckTraffic", new KeyValuePair<string, float>(StatsManager.kTotalFodderKills, 25) },
			{ "RamEnemies", new KeyValuePair<string, float>(StatsManager.kTotalEnemyRams, 5) },
			{ "DefeatBoss", new KeyValuePair<string, float>(StatsManager.kTotalBossKills, 1) },
		};

		static Dictionary<string, float> Share(MissionManifest mission, float part)
		{
			KeyValuePair<string, float> condition = s_conditions[mission.MissionId];
			return new Dictionary<string, float> { { condition.Key, condition.Value * part } };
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
			missions.TryRefreshMissions();
			Assert.Equal(1, missions.GetActiveManifests().Count(m => m == null));
			Assert.Matches("^0[23]:[0-9]{2}$", missions.GetRefreshTimeString());

			missions.RemoveMission(missions.GetActiveManifests().First(m => m != null));
			EngineHost.Step();
			missions.SetRefreshTime(DateTime.Now.AddMinutes(-62));
			missions.TryRefreshMissions();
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
			Assert.Equal(s_conditions.Keys.OrderBy(id => id), offered.OrderBy(id => id));
		}
	}
}
