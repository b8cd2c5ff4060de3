// Stands in for Google Play Games' PlayGamesPlatform (namespace GooglePlayGames): the social
// platform that Activate() makes UnityEngine.Social's active one. Sign-in, scores, achievements
// and users are handed on to the platform that Social had before (Unity's local one); the Play
// Games calls of its own are kept for tests to read: LeaderboardUIShown (the board ids asked
// for) and AchievementSteps (the steps reached per achievement id). With DebugLogEnabled each call
// is logged. Reset() drops the instance.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform s_instance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if(s_instance == null) s_instance = new PlayGamesPlatform();
				return s_instance;
			}
		}

		/// <summary>Makes Play Games the active Social platform and returns it.</summary>
		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform pgp = Instance;
			ISocialPlatform current = Social.Active;
			if(current != pgp) pgp.m_inner = current;
			Social.Active = pgp;
			Log("Activate");
			return pgp;
		}

		/// <summary>Test hook: forgets the instance and what it recorded.</summary>
		public static void Reset() { s_instance = null; }

		ISocialPlatform m_inner;

		public readonly List<string> LeaderboardUIShown = new List<string>();
		public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

		ISocialPlatform Inner
		{
			get
			{
				if(m_inner == null) m_inner = new LocalSocialPlatform();
				return m_inner;
			}
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Log("ShowLeaderboardUI(" + leaderboardId + ")");
			LeaderboardUIShown.Add(leaderboardId);
		}

		/// <summary>Raises the achievement's count to steps, if it is below, and reports success.</summary>
		public void SetStepsAtLeast(string achievementID, int steps, Action<bool> callback)
		{
			Log("SetStepsAtLeast(" + achievementID + ", " + steps + ")");
			int have;
			AchievementSteps.TryGetValue(achievementID, out have);
			AchievementSteps[achievementID] = Math.Max(have, steps);
			if(callback != null) callback(true);
		}

		// ---- ISocialPlatform, handed on ----
		public ILocalUser localUser { get { return Inner.localUser; } }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Inner.LoadUsers(userIDs, callback); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Inner.ReportProgress(achievementID, progress, callback); }
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Inner.LoadAchievementDescriptions(callback); }
		public void LoadAchievements(Action<IAchievement[]> callback) { Inner.LoadAchievements(callback); }
		public IAchievement CreateAchievement() { return Inner.CreateAchievement(); }
		public void ReportScore(long score, string board, Action<bool> callback) { Inner.ReportScore(score, board, callback); }
		public ILeaderboard CreateLeaderboard() { return Inner.CreateLeaderboard(); }
		public void ShowAchievementsUI() { Inner.ShowAchievementsUI(); }
		public void ShowLeaderboardUI() { Inner.ShowLeaderboardUI(); }

		static void Log(string msg)
		{
			if(DebugLogEnabled) Debug.Log("[Play Games] " + msg);
		}
	}
}
