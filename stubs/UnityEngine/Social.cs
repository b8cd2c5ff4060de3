// Stands in for Unity's social API: UnityEngine.Social and UnityEngine.SocialPlatforms (ISocialPlatform,
// ILocalUser, IUserProfile, ILeaderboard, IScore, IAchievement, IAchievementDescription, Range).
// The default platform is LocalSocialPlatform, a plain local one: sign-in succeeds with a local player,
// reported scores and achievement progress are kept and read back, and the Show*UI calls are recorded.
// Test hooks: LocalSocialPlatform.Scores / Achievements / LeaderboardUIShown; Social.Active is settable (a Play Games stand-in puts its own platform there);
// Social.Reset() puts back a fresh local platform and clears what was kept.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get { if(s_active == null) s_active = new LocalSocialPlatform(); return s_active; }
			set { s_active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		/// <summary>Host/test hook: a fresh local platform, nothing kept.</summary>
		public static void Reset()
		{
			LocalSocialPlatform.Clear();
			s_active = new LocalSocialPlatform();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public struct Range
	{
		public int from;
		public int count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public interface IScore
	{
		long value { get; }
		string userID { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		Range range { get; set; }
		bool loading { get; }
		IScore[] scores { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
	}

	/// <summary>A score kept by the local platform.</summary>
	public class LocalScore : IScore
	{
		public string leaderboardID { get; set; }
		public long value { get; set; }
		public string userID { get; set; }
		public int rank { get; set; }
	}

	/// <summary>An achievement's progress kept by the local platform, in percent.</summary>
	public class LocalAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }
	}

	/// <summary>The local player: signs in at once as "Local Player", id "0"; has no friends.</summary>
	public class LocalUser : ILocalUser
	{
		IUserProfile[] m_friends = new IUserProfile[0];

		public string userName { get; private set; }
		public string id { get; private set; }
		public bool authenticated { get; private set; }
		public IUserProfile[] friends { get { return m_friends; } }

		public LocalUser() { userName = string.Empty; id = "0"; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			userName = "Local Player";
			if(callback != null) callback(true);
		}

		public void LoadFriends(Action<bool> callback)
		{
			if(callback != null) callback(authenticated);
		}

		public override string ToString() { return id + " - " + userName; }
	}

	/// <summary>A leaderboard of the local platform; LoadScores hands back the kept scores in range, best first.</summary>
	public class LocalLeaderboard : ILeaderboard
	{
		IScore[] m_scores = new IScore[0];

		public LocalLeaderboard() { range = new Range(1, 10); }

		public string id { get; set; }
		public Range range { get; set; }
		public bool loading { get; private set; }
		public IScore[] scores { get { return m_scores; } }

		public void LoadScores(Action<bool> callback)
		{
			loading = true;
			List<LocalScore> all = LocalSocialPlatform.SortedScores(id);
			List<IScore> page = new List<IScore>();
			int first = Math.Max(range.from, 1) - 1;
			for(int i = first; i < all.Count && (range.count <= 0 || i < first + range.count); i++) page.Add(all[i]);
			m_scores = page.ToArray();
			loading = false;
			if(callback != null) callback(true);
		}
	}

	public class LocalAchievementDescription : IAchievementDescription
	{
		public string id { get; set; }
		public string title { get; set; }
	}

	/// <summary>
	/// Unity's default platform, local only. What the game reported stays here for tests to read:
	/// Scores (best score per user per leaderboard id), Achievements (progress per achievement id, in
	/// percent), LeaderboardUIShown.
	/// Reporting before sign-in fails (callback false), as on a real platform.
	/// </summary>
	public class LocalSocialPlatform : ISocialPlatform
	{
		public static readonly Dictionary<string, List<LocalScore>> Scores = new Dictionary<string, List<LocalScore>>();
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public static int LeaderboardUIShown;

		readonly LocalUser m_localUser = new LocalUser();

		public static void Clear()
		{
			Scores.Clear();
			Achievements.Clear();
			LeaderboardUIShown = 0;
		}

		/// <summary>The kept scores of a leaderboard, highest first, ranks set from 1.</summary>
		public static List<LocalScore> SortedScores(string board)
		{
			List<LocalScore> list = board != null && Scores.ContainsKey(board) ? new List<LocalScore>(Scores[board]) : new List<LocalScore>();
			list.Sort((a, b) => b.value.CompareTo(a.value));
			for(int i = 0; i < list.Count; i++) list[i].rank = i + 1;
			return list;
		}

		public ILocalUser localUser { get { return m_localUser; } }

		/// <summary>Only the local player is known here.</summary>
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> profiles = new List<IUserProfile>();
			foreach(string userID in userIDs)
			{
				if(userID == m_localUser.id) profiles.Add(m_localUser);
			}
			if(callback != null) callback(profiles.ToArray());
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if(!m_localUser.authenticated) { if(callback != null) callback(false); return; }
			Achievements[achievementID] = progress;
			if(callback != null) callback(true);
		}

		/// <summary>Only the achievements reported so far are known here; each is described by its id.</summary>
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			List<IAchievementDescription> list = new List<IAchievementDescription>();
			foreach(string achievementID in Achievements.Keys) list.Add(new LocalAchievementDescription { id = achievementID, title = achievementID });
			if(callback != null) callback(list.ToArray());
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			foreach(KeyValuePair<string, double> pair in Achievements)
			{
				list.Add(new LocalAchievement { id = pair.Key, percentCompleted = pair.Value });
			}
			if(callback != null) callback(list.ToArray());
		}

		public IAchievement CreateAchievement() { return new LocalAchievement(); }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if(!m_localUser.authenticated) { if(callback != null) callback(false); return; }
			LocalScore reported = new LocalScore { leaderboardID = board, value = score, userID = m_localUser.id };
			if(!Scores.ContainsKey(board)) Scores[board] = new List<LocalScore>();
			LocalScore kept = Scores[board].Find(s => s.userID == reported.userID);
			if(kept == null) Scores[board].Add(new LocalScore { leaderboardID = board, value = score, userID = reported.userID });
			else if(score > kept.value) kept.value = score;
			if(callback != null) callback(true);
		}

		public ILeaderboard CreateLeaderboard() { return new LocalLeaderboard(); }

		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { LeaderboardUIShown++; }
	}
}
