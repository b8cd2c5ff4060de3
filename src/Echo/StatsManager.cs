using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace Echo
{
	/// <summary>
	/// The player's lifetime stats, experience and level, counted from the game's signals during a
	/// run ("StartGame" to "StopGame" or the player's death) while RecordStats is on. At the run's
	/// end the run is added to the totals in GameInfo's "StatsCategory" inventory (saved with the
	/// save file), coins to "TotalCoins", the high score to "HighScore", the active missions get
	/// their progress, experience raises the level (each level reached grants the loot box named
	/// by its ExperienceTable reward), and LastSessionStats describes the run for the results.
	/// </summary>
	public class StatsManager : MonoBehaviour
	{
		public const string kStatsCategory = "StatsCategory";

		public const string kExpLevel = "kExpLevel";			// player level, from 1
		public const string kExpForLevel = "kExpForLevel";		// experience earned within the level
		public const string kTotalBossKills = "TotalBossKills";
		public const string kTotalEnemyKills = "TotalEnemyKills";
		public const string kTotalFodderKills = "TotalFodderKills";
		public const string kTotalCoinsCollected = "TotalCoinsCollected";
		public const string kTotalEnemyRams = "TotalEnemyRams";
		public const string kTotalMissionsCompleted = "TotalMissionsCompleted";
		public const string kTotalDist = "kTotalDist";			// metres
		public const string kTotalTime = "kTotalTime";			// seconds

		/// <summary>
		/// ExpTable[n] is the row of level n + 1: its amount is the experience needed to reach that
		/// level from the one below, its reward the loot box granted on reaching it. Row 0 (level 1,
		/// where the player starts) is not used; levels past the table repeat the last amount.
		/// </summary>
		[SerializeField]
		private ExperienceTable m_experienceTable;

		private bool m_recordStats = true;
		private bool m_inRun = false;

		// this run's counts, by the keys of the totals
		private Dictionary<string, float> m_runStats = new Dictionary<string, float>();
		private int m_runDestructionScore;
		private int m_runBonusScore;
		private int m_runExp;

		private SessionStatsEarnedData m_lastSessionStats;

		public bool RecordStats
		{
			get { return m_recordStats; }
			set { m_recordStats = value; }
		}

		/// <summary>
		/// The last finished run; before any run, a run that earned nothing.
		/// </summary>
		public SessionStatsEarnedData LastSessionStats
		{
			get
			{
				if (m_lastSessionStats == null)
				{
					m_lastSessionStats = BuildSessionStats(0, 0);
				}
				return m_lastSessionStats;
			}
		}

		void Awake()
		{
			EchoSignalManager.Instance.SubscribeToSignal("StartGame", OnStartGame);
			EchoSignalManager.Instance.SubscribeToSignal("StopGame", OnEndRun);
			EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnSetStateTrigger);
			EchoSignalManager.Instance.SubscribeToSignal<float>("kPlayerMovedForward", OnPlayerMovedForward);
			EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj);
			EchoSignalManager.Instance.SubscribeToSignal<int>("kPlayerCollectedCoin", OnPlayerCollectedCoin);
		}

		void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", OnStartGame);
			EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", OnEndRun);
			EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnSetStateTrigger);
			EchoSignalManager.Instance.UnsubscribeToSignal<float>("kPlayerMovedForward", OnPlayerMovedForward);
			EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj);
			EchoSignalManager.Instance.UnsubscribeToSignal<int>("kPlayerCollectedCoin", OnPlayerCollectedCoin);
		}

		void Update()
		{
			if (IsRecording())
			{
				AddRunStat(kTotalTime, Time.deltaTime);
			}
		}

		#region Items

		/// <summary>
		/// A lifetime total or the level; an unknown key gives 0.
		/// </summary>
		public int GetIntItem(string key)
		{
			string value = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey(kStatsCategory, key);
			if (string.IsNullOrEmpty(value))
			{
				return key == kExpLevel ? 1 : 0;
			}
			return (int)float.Parse(value, CultureInfo.InvariantCulture);
		}

		public float GetFloatItem(string key)
		{
			string value = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey(kStatsCategory, key);
			if (string.IsNullOrEmpty(value))
			{
				return key == kExpLevel ? 1f : 0f;
			}
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		private void SetItem(string key, float value)
		{
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory(kStatsCategory, key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Experience to earn at the given level to reach the next one (always above 0).
		/// </summary>
		public int GetExperienceNeededForLevel(int level)
		{
			List<ExperienceTable.ExperienceItem> table = m_experienceTable.ExpTable;
			int row = Mathf.Clamp(level, 0, table.Count - 1);
			return Mathf.Max(1, table[row].amount);
		}

		#endregion

		#region Run

		private bool IsRecording()
		{
			return m_inRun && m_recordStats;
		}

		private void AddRunStat(string key, float amount)
		{
			float value;
			m_runStats.TryGetValue(key, out value);
			m_runStats[key] = value + amount;
		}

		private void OnStartGame()
		{
			m_inRun = true;
			m_runStats.Clear();
			m_runDestructionScore = 0;
			m_runBonusScore = 0;
			m_runExp = 0;
		}

		private void OnSetStateTrigger(string trigger)
		{
			if (trigger == "Player Dieing")
			{
				OnEndRun();
			}
		}

		private void OnPlayerMovedForward(float metres)
		{
			if (IsRecording())
			{
				AddRunStat(kTotalDist, metres);
			}
		}

		private void OnPlayerCollectedCoin(int coins)
		{
			if (IsRecording())
			{
				AddRunStat(kTotalCoinsCollected, coins);
			}
		}

		/// <summary>
		/// Bosses are told by name, as HealthComp does; an enemy destroyed by the player's car
		/// ("Player" hit) is also a ram. Points adjusted by a shockwave or frenzy count the
		/// adjustment as bonus score.
		/// </summary>
		private void OnPlayerDestroyedObj(GameObject victim, int coins, bool unused, string hitByType)
		{
			if (!IsRecording())
			{
				return;
			}

			if (victim.name.Contains("Boss"))
			{
				AddRunStat(kTotalBossKills, 1);
			}
			else if (victim.CompareTag("AiCar"))
			{
				AddRunStat(kTotalEnemyKills, 1);
				if (hitByType == "Player")
				{
					AddRunStat(kTotalEnemyRams, 1);
				}
			}
			else if (victim.CompareTag("Fodder"))
			{
				AddRunStat(kTotalFodderKills, 1);
			}

			ScoreData scoreData = victim.GetComponent<ScoreData>();
			if (scoreData != null)
			{
				m_runDestructionScore += scoreData.OnDestroyPointsNonAdjusted;
				m_runBonusScore += scoreData.OnDestroyPoints - scoreData.OnDestroyPointsNonAdjusted;
				m_runExp += scoreData.OnDestroyExp;
			}
		}

		/// <summary>
		/// Ends the run once: fills LastSessionStats, then adds the run to the saved totals.
		/// </summary>
		private void OnEndRun()
		{
			if (!m_inRun)
			{
				return;
			}
			m_inRun = false;

			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

			// missions take their progress from this run's counts
			int missionExp = 0;
			MissionManager missionManager = EchoServiceLocator.singleton.MissionManager;
			if (missionManager != null)
			{
				foreach (MissionManifest mission in missionManager.GetActiveManifests())
				{
					if (mission != null && mission.CurrentState == MissionManifest.MissionState.Provided && mission.AddProgress(m_runStats))
					{
						missionExp += missionManager.GetExperienceForDifficulty(mission.Difficulty);
						AddRunStat(kTotalMissionsCompleted, 1);
						// rewarded, so its slot opens and refills after the refresh time
						missionManager.RemoveMission(mission);
					}
				}
			}

			m_lastSessionStats = BuildSessionStats(m_runExp, missionExp);
			SessionStatsEarnedData session = m_lastSessionStats;

			// lifetime totals
			foreach (KeyValuePair<string, float> stat in m_runStats)
			{
				SetItem(stat.Key, GetFloatItem(stat.Key) + stat.Value);
			}

			// experience and level
			int level = session.baseExpLevel;
			int exp = session.baseExpPtsLevel + session.expPtsFromDestructionEarned + session.expPtsFromMissionsEarned;
			// the results screens level up when the experience passes the amount needed
			while (exp > GetExperienceNeededForLevel(level))
			{
				exp -= GetExperienceNeededForLevel(level);
				level++;

				if (level - 1 < m_experienceTable.ExpTable.Count)
				{
					string reward = m_experienceTable.ExpTable[level - 1].reward;
					if (!string.IsNullOrEmpty(reward))
					{
						gameInfo.AddLootBoxToPlayerInventory(reward);
					}
				}
			}
			SetItem(kExpLevel, level);
			SetItem(kExpForLevel, exp);

			// high score and coins (SetInfoItem writes the save file)
			int score = session.distanceTraveled + session.destructionScore + session.bonusScore;
			if (score > session.prevHighScore)
			{
				gameInfo.SetInfoItem(GameInfo.kHighScore, score.ToString());
			}
			gameInfo.SetInfoItem(GameInfo.kTotalCoins, (session.baseCoins + session.coinsEarned).ToString());

			if (Debug.isDebugBuild)
			{
				Debug.Log("StatsManager run ended: score " + score + ", coins " + session.coinsEarned + ", exp " + (session.expPtsFromDestructionEarned + session.expPtsFromMissionsEarned) + ", level " + session.baseExpLevel + " -> " + level);
			}

			// achievements and leaderboard from the new totals
			EchoSocialManager socialManager = EchoServiceLocator.singleton.SocialManager;
			if (socialManager != null)
			{
				socialManager.ReportMainLeaderboardScore(gameInfo.GetRequiredInfoItemInt(GameInfo.kHighScore));
				socialManager.ReportEndOfTurnAchievementProgress();
			}
		}

		private SessionStatsEarnedData BuildSessionStats(int destructionExp, int missionExp)
		{
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			SessionStatsEarnedData session = new SessionStatsEarnedData();
			float value;

			session.baseExpLevel = GetIntItem(kExpLevel);
			session.baseExpPtsLevel = GetIntItem(kExpForLevel);
			session.expPtsFromDestructionEarned = destructionExp;
			session.expPtsFromMissionsEarned = missionExp;

			session.baseCoins = gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			m_runStats.TryGetValue(kTotalCoinsCollected, out value);
			session.coinsEarned = (int)value;

			session.expPtsNeededForThis = GetExperienceNeededForLevel(session.baseExpLevel);
			session.expPtsNeededForNext = GetExperienceNeededForLevel(session.baseExpLevel + 1);

			m_runStats.TryGetValue(kTotalDist, out value);
			session.distanceTraveled = (int)value;
			session.destructionScore = m_runDestructionScore;
			session.bonusScore = m_runBonusScore;
			session.prevHighScore = gameInfo.GetRequiredInfoItemInt(GameInfo.kHighScore);

			return session;
		}

		#endregion
	}
}
