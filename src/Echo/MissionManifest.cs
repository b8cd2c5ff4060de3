using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Echo
{
	/// <summary>
	/// One mission (a prefab that MissionManager copies into a slot): its conditions are targets
	/// on StatsManager's run counts (e.g. "TotalEnemyKills" 20, "kTotalDist" 5000) that add up over
	/// runs; when every target is reached the mission is Complete. The state and each condition's
	/// progress are saved in "MissionsCategory" under "ActiveMissionData_{MissionId}" and
	/// "ActiveMission_{MissionId}_{condition}".
	/// </summary>
	public class MissionManifest : MonoBehaviour
	{
		public enum MissionState
		{
			Provided,
			Complete
		}

		[Serializable]
		public class MissionCondition
		{
			public string StatKey;
			public float Target;
		}

		[SerializeField]
		private string m_missionId;
		[SerializeField]
		private int m_difficulty;		// index into MissionManager's difficulties
		[SerializeField]
		private int m_unlockLevel = 1;
		[SerializeField]
		private List<MissionCondition> m_conditions = new List<MissionCondition>();

		private MissionState m_state = MissionState.Provided;
		private List<float> m_progress = new List<float>();

		public string MissionId { get { return m_missionId; } }
		public int Difficulty { get { return m_difficulty; } }
		public MissionState CurrentState { get { return m_state; } }

		public bool IsMissionUnlocked()
		{
			return EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel") >= m_unlockLevel;
		}

		public void Load()
		{
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			string state = gameInfo.GetInventoryValueForKey(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionDataKey, m_missionId));
			m_state = state == MissionState.Complete.ToString() ? MissionState.Complete : MissionState.Provided;

			m_progress.Clear();
			for (int i = 0; i < m_conditions.Count; i++)
			{
				string value = gameInfo.GetInventoryValueForKey(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionConditionDataKey, m_missionId, i));
				m_progress.Add(string.IsNullOrEmpty(value) ? 0f : float.Parse(value, CultureInfo.InvariantCulture));
			}
		}

		private void Save()
		{
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			gameInfo.AddInventoryItemToCategory(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionDataKey, m_missionId), m_state.ToString());
			for (int i = 0; i < m_progress.Count; i++)
			{
				gameInfo.AddInventoryItemToCategory(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionConditionDataKey, m_missionId, i), m_progress[i].ToString(CultureInfo.InvariantCulture));
			}
		}

		public void ClearManifestSaveData()
		{
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			gameInfo.ClearInventoryKey(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionDataKey, m_missionId));
			for (int i = 0; i < m_conditions.Count; i++)
			{
				gameInfo.ClearInventoryKey(GameInfo.kMissionsCategory, string.Format(MissionManager.kActiveMissionConditionDataKey, m_missionId, i));
			}
		}

		/// <summary>
		/// Adds one run's counts (by stats key) to the conditions and saves them. Returns true when
		/// this completes the mission.
		/// </summary>
		public bool AddProgress(Dictionary<string, float> runStats)
		{
			if (m_state == MissionState.Complete)
			{
				return false;
			}

			bool complete = true;
			for (int i = 0; i < m_conditions.Count; i++)
			{
				if (m_progress.Count <= i)
				{
					m_progress.Add(0f);
				}

				float amount;
				if (runStats.TryGetValue(m_conditions[i].StatKey, out amount))
				{
					m_progress[i] += amount;
				}

				if (m_progress[i] < m_conditions[i].Target)
				{
					complete = false;
				}
			}

			if (complete)
			{
				m_state = MissionState.Complete;
			}
			Save();

			return complete;
		}
	}
}
