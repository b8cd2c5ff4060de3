/*
 * Binds the game's leaderboard and achievement IDs to the parent social manager's generic calls.
 * Start subscribes to the SocialAuthenticated signal, runs the parent start, then waits until
 * authenticated; the signal handler then loads friends, the main leaderboard and achievements.
 * After a turn, ReportEndOfTurnAchievementProgress reads totals from StatsManager and reports each
 * tiered achievement as a fraction of its target, one report at a time. Single-step achievements
 * are reported with a progress of 1.
 */
using UnityEngine;
using System.Collections;
using VelvaLia;

namespace Echo
{
	public class EchoSocialManager : TaldevanSocialManager
	{
		#region const
		// leaderboard
		protected const string kLeaderboardMain						= "LEADERBOARD_ID_MAIN";

		// achievements
		protected const string kAchievementTutorial					= "ACHIEVEMENT_ID_TUTORIAL";
		/// <summary>
		/// The trailing number on each tiered ID is the total that completes it.
		/// ReportEndOfTurnAchievementProgressEnumerator divides the matching stat by that number.
		/// </summary>
		protected const string kAchievementBossKills1				= "ACHIEVEMENT_ID_BOSS_KILLS_1"; // 1
		protected const string kAchievementBossKills2				= "ACHIEVEMENT_ID_BOSS_KILLS_2"; // 10
		protected const string kAchievementBossKills3				= "ACHIEVEMENT_ID_BOSS_KILLS_3"; // 100
		protected const string kAchievementEnemyKills1				= "ACHIEVEMENT_ID_ENEMY_KILLS_1"; // 100
		protected const string kAchievementEnemyKills2				= "ACHIEVEMENT_ID_ENEMY_KILLS_2"; // 1000
		protected const string kAchievementEnemyKills3				= "ACHIEVEMENT_ID_ENEMY_KILLS_3"; // 10000
		protected const string kAchievementFodderKills1				= "ACHIEVEMENT_ID_FODDER_KILLS_1"; // 1000
		protected const string kAchievementFodderKills2				= "ACHIEVEMENT_ID_FODDER_KILLS_2"; // 10000
		protected const string kAchievementFodderKills3				= "ACHIEVEMENT_ID_FODDER_KILLS_3"; // 100000
		protected const string kAchievementMission1					= "ACHIEVEMENT_ID_MISSION_1"; // 1
		protected const string kAchievementMission2					= "ACHIEVEMENT_ID_MISSION_2"; // 15
		protected const string kAchievementMission3					= "ACHIEVEMENT_ID_MISSION_3"; // 150
		protected const string kAchievementCoinCollect1				= "ACHIEVEMENT_ID_COIN_COLLECT_1"; // 100
		protected const string kAchievementCoinCollect2				= "ACHIEVEMENT_ID_COIN_COLLECT_2"; // 1000
		protected const string kAchievementCoinCollect3				= "ACHIEVEMENT_ID_COIN_COLLECT_3"; // 10000
		protected const string kAchievementEnemyRams1				= "ACHIEVEMENT_ID_ENEMY_RAMS_1"; // 100
		protected const string kAchievementEnemyRams2				= "ACHIEVEMENT_ID_ENEMY_RAMS_2"; // 1000
		protected const string kAchievementEnemyRams3				= "ACHIEVEMENT_ID_ENEMY_RAMS_3"; // 10000
		/// <summary>
		/// The distance targets are given in km, but the loop divides by 1000 times these values,
		/// so the divisor treats kTotalDist as metres.
		/// </summary>
		protected const string kAchievementDistance1				= "ACHIEVEMENT_ID_DISTANCE_1"; // 1000km
		protected const string kAchievementDistance2				= "ACHIEVEMENT_ID_DISTANCE_2"; // 10000km
		protected const string kAchievementDistance3				= "ACHIEVEMENT_ID_DISTANCE_3"; // 100000km
		/// <summary>
		/// The duration targets in hours match divisors of 3600, 18000 and 90000, so kTotalTime is
		/// counted in seconds.
		/// </summary>
		protected const string kAchievementDuration1				= "ACHIEVEMENT_ID_DURATION_1"; // 1hr
		protected const string kAchievementDuration2				= "ACHIEVEMENT_ID_DURATION_2"; // 5hr
		protected const string kAchievementDuration3				= "ACHIEVEMENT_ID_DURATION_3"; // 25hr
		protected const string kAchievementDeathByMine				= "ACHIEVEMENT_ID_DEATH_BY_MINE";
		protected const string kAchievementWatchedCredits			= "ACHIEVEMENT_ID_WATCHED_CREDITS";
		#endregion // const

		#region start
		protected override IEnumerator Start()
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("EchoSocialManager Start()");
			}

			// listen for sucessful authentication
			TaldevanSignalManager.Instance.SubscribeToSignal("SocialAuthenticated", OnAuthenticated);

			// The SocialAuthenticated subscription above is made before this call, so a signal
			// raised while the parent starts is not missed.
			yield return StartCoroutine(base.Start());

			// This holds the coroutine open until m_isAuthentiated is set. If authentication never
			// succeeds, the coroutine never completes.
			while(!m_isAuthentiated)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Raises the authenticated event.
		/// This is where the real social setup starts (requires authenticated state)
		/// </summary>
		protected void OnAuthenticated()
		{
			// done listening for sucessful authentication
			TaldevanSignalManager.Instance.UnsubscribeToSignal("SocialAuthenticated", OnAuthenticated);
			
			// The handler unsubscribed itself just above, so these loads run once per subscription
			// even if the signal fires again.
			LoadFriendsList();
			LoadMainLeaderboard();
			LoadAchievements();
		}
		#endregion // start

		#region leaderboard
		/// <summary>
		/// Shows the main leaderboard.
		/// </summary>
		public void ShowMainLeaderboard()
		{
			ShowLeaderboard(kLeaderboardMain);
		}

		/// <summary>
		/// Loads the main leaderboard.
		/// </summary>
		protected void LoadMainLeaderboard()
		{
			LoadLeaderboard(kLeaderboardMain);
		}

		/// <summary>
		/// Reports the main leaderboard score.
		/// </summary>
		/// <param name="highScore">High score.</param>
		public void ReportMainLeaderboardScore(long highScore)
		{
			ReportLeaderboardScore(highScore, kLeaderboardMain);
		}

		/// <summary>
		/// Gets the main leaderboard.
		/// </summary>
		/// <returns>The main leaderboard.</returns>
		public UnityEngine.SocialPlatforms.ILeaderboard GetMainLeaderboard()
		{
			return GetLeaderboard(kLeaderboardMain);
		}
		#endregion
			
		#region achievements
		public void ReportTutorialAchievementProgress()
		{
			// 1 is the top value the tiered reports use, so this single call completes the
			// achievement.
			ReportAchievementProgress(kAchievementTutorial, 1, false);
		}

		/// <summary>
		/// Reports the end of turn achievement progress.
		/// </summary>
		public void ReportEndOfTurnAchievementProgress()
		{
			// This runs as a coroutine because each report waits until the previous report has
			// finished.
			StartCoroutine(ReportEndOfTurnAchievementProgressEnumerator());
		}
		
		/// <summary>
		/// Reports the end of turn achievement progress.
		/// </summary>
		protected IEnumerator ReportEndOfTurnAchievementProgressEnumerator()
		{
	        if(Debug.isDebugBuild)
	        {
	        	Debug.Log("EchoSocialManager ReportEndOfTurnAchievementProgressEnumerator: START");
	        }
	        
	        // All totals are read once up front, so every report in this pass uses the same
	        // snapshot even if stats change while it waits. The integer totals are held as floats
	        // so the divisions below give fractions rather than truncating to 0.
	        StatsManager sm = EchoServiceLocator.singleton.StatsManager;

			// for readability
			float bossKills = sm.GetIntItem("TotalBossKills");
			float enemyKills = sm.GetIntItem("TotalEnemyKills");
			float fodderKills = sm.GetIntItem("TotalFodderKills");
			float coins = sm.GetIntItem("TotalCoinsCollected");
			float enemyRams = sm.GetIntItem("TotalEnemyRams");
			float missionsComplete = sm.GetIntItem("TotalMissionsCompleted");
			float distance = sm.GetFloatItem("kTotalDist");
			float duration = sm.GetFloatItem("kTotalTime");

			// This must equal the number of cases in the switch; an index without a case reports
			// nothing.
			const int numAchievements = 24;
			for(var i = 0; i < numAchievements; i++)
			{
				// Polls every 0.1 s while the parent flags a report in progress, so this loop
				// starts each report only after the previous one has finished.
				while(m_isAchievementReporting)
				{
					yield return new WaitForSeconds(0.1f);
				}

				switch(i)
				{
				case 0:
					// Progress is the total divided by the tier target, clamped to 0–1. For
					// example, 7 boss kills gives 1.0, 0.7 and 0.07 for the three boss tiers.
					ReportAchievementProgress(kAchievementBossKills1, Mathf.Clamp(bossKills / 1f, 0.0f, 1.0f), false);
					break;
				case 1:
					ReportAchievementProgress(kAchievementBossKills2, Mathf.Clamp(bossKills / 10.0f, 0.0f, 1.0f), false);
					break;
				case 2:
					ReportAchievementProgress(kAchievementBossKills3, Mathf.Clamp(bossKills / 100.0f, 0.0f, 1.0f), false);
					break;
				case 3:
					ReportAchievementProgress(kAchievementEnemyKills1, Mathf.Clamp(enemyKills / 100.0f, 0.0f, 1.0f), false);
					break;
				case 4:
					ReportAchievementProgress(kAchievementEnemyKills2, Mathf.Clamp(enemyKills / 1000.0f, 0.0f, 1.0f), false);
					break;
				case 5:
					ReportAchievementProgress(kAchievementEnemyKills3, Mathf.Clamp(enemyKills / 10000.0f, 0.0f, 1.0f), false);
					break;
				case 6:
					ReportAchievementProgress(kAchievementFodderKills1, Mathf.Clamp(fodderKills / 1000.0f, 0.0f, 1.0f), false);
					break;
				case 7:
					ReportAchievementProgress(kAchievementFodderKills2, Mathf.Clamp(fodderKills / 10000.0f, 0.0f, 1.0f), false);
					break;
				case 8:
					ReportAchievementProgress(kAchievementFodderKills3, Mathf.Clamp(fodderKills / 100000.0f, 0.0f, 1.0f), false);
					break;
				case 9:
					ReportAchievementProgress(kAchievementCoinCollect1, Mathf.Clamp(coins / 100.0f, 0.0f, 1.0f), false);
					break;
				case 10:
					ReportAchievementProgress(kAchievementCoinCollect2, Mathf.Clamp(coins / 1000.0f, 0.0f, 1.0f), false);
					break;
				case 11:
					ReportAchievementProgress(kAchievementCoinCollect3, Mathf.Clamp(coins / 10000.0f, 0.0f, 1.0f), false);
					break;
				case 12:
					ReportAchievementProgress(kAchievementEnemyRams1, Mathf.Clamp(enemyRams / 100.0f, 0.0f, 1.0f), false);
					break;
				case 13:
					ReportAchievementProgress(kAchievementEnemyRams2, Mathf.Clamp(enemyRams / 1000.0f, 0.0f, 1.0f), false);
					break;
				case 14:
					ReportAchievementProgress(kAchievementEnemyRams3, Mathf.Clamp(enemyRams / 10000.0f, 0.0f, 1.0f), false);
					break;
				case 15:
					ReportAchievementProgress(kAchievementMission1, Mathf.Clamp(missionsComplete / 1.0f, 0.0f, 1.0f), false);
					break;
				case 16:
					// Missions use a 1, 15, 150 ladder rather than the powers of ten used by the
					// other stats.
					ReportAchievementProgress(kAchievementMission2, Mathf.Clamp(missionsComplete / 15.0f, 0.0f, 1.0f), false);
					break;
				case 17:
					ReportAchievementProgress(kAchievementMission3, Mathf.Clamp(missionsComplete / 150.0f, 0.0f, 1.0f), false);
					break;
				case 18:
					// For example, 250,000 in kTotalDist (250 km) gives 0.25, 0.025 and 0.0025
					// across the three distance tiers.
					ReportAchievementProgress(kAchievementDistance1, Mathf.Clamp(distance / 1000000.0f, 0.0f, 1.0f), false);
					break;
				case 19:
					ReportAchievementProgress(kAchievementDistance2, Mathf.Clamp(distance / 10000000.0f, 0.0f, 1.0f), false);
					break;
				case 20:
					ReportAchievementProgress(kAchievementDistance3, Mathf.Clamp(distance / 100000000.0f, 0.0f, 1.0f), false);
					break;
				case 21:
					// For example, 5400 s of play gives 1.0 (1.5 clamped), 0.3 and 0.06 for the
					// three duration tiers.
					ReportAchievementProgress(kAchievementDuration1,  Mathf.Clamp(duration / 3600f, 0.0f, 1.0f), false);
					break;
				case 22:
					ReportAchievementProgress(kAchievementDuration2,  Mathf.Clamp(duration / 18000f, 0.0f, 1.0f), false);
					break;
				case 23:
					ReportAchievementProgress(kAchievementDuration3,  Mathf.Clamp(duration / 90000f, 0.0f, 1.0f), false);
					break;
				}
			}


	        if(Debug.isDebugBuild)
	        {
	        	Debug.Log("EchoSocialManager ReportEndOfTurnAchievementProgressEnumerator: FINISH");
	        }
	        
			// Ends the coroutine explicitly; reaching the end of the method would have the same
			// effect.
			yield break;
		}

		/// <summary>
		/// Reports the death by mine achievement progress.
		/// </summary>
		public void ReportDeathByMineAchievementProgress()
		{
			// This is one-shot, like the tutorial. Unlike the tiered achievements, it is not part
			// of the end-of-turn loop and must be called directly.
			ReportAchievementProgress(kAchievementDeathByMine, 1, false);
		}

		/// <summary>
		/// Reports the watched credits achievement progress.
		/// </summary>
		public void ReportWatchedCreditsAchievementProgress()
		{
			ReportAchievementProgress(kAchievementWatchedCredits, 1, false);
		}
		#endregion
	}
}
