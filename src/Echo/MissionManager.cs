/*
 * Keeps up to three active missions in numbered slots, storing each slot's mission id under
 * "MissionsCategory" in GameInfo, with every active mission a spawned child of this object that is
 * found again by its MissionId. Start reads the saved refresh time, waits for the service
 * locator's PrefabMap, then respawns the saved missions and fills empty slots. After that, Update
 * fills slots whenever the refresh time passes. RemoveMission records the mission as completed or
 * trashed, empties its slot, starts the refresh timer if none is pending, and saves both lists. A
 * refresh time of zero ticks means no timer is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Echo
{
    public class MissionManager : MonoBehaviour
    {
        public const int kMaxNumActiveMissions = 3;
        /// <summary>
        /// Format pattern for one slot's stored mission id; slot i uses key "ActiveMission_i" for i
        /// from 0 to kMaxNumActiveMissions - 1.
        /// </summary>
        public const string kActiveMissionKey = "ActiveMission_{0}";
        public const string kActiveMissionDataKey = "ActiveMissionData_{0}";
        public const string kActiveMissionConditionDataKey = "ActiveMission_{0}_{1}";

        public const string kMissionRefreshTimeKey = "MissionRefreshTimeKey";

        /// <summary>
        /// Length of one refill period, in minutes. Each elapsed period lets one more empty slot be
        /// filled.
        /// </summary>
        [SerializeField]
        private double RefreshTimeInMinutes = 5;

        /// <summary>
        /// Prefabs that missions are drawn from; saved slot ids are matched against their
        /// MissionId.
        /// </summary>
        [SerializeField]
        private MissionManifest[] Manifests = null;

        [SerializeField]
        private MissionDifficulty[] Difficulties = null;

        public const string kCompletedMissionsKey = "CompletedMissions";
        public const string kTrashedMissionsKey = "TrashedMissions";

        /// <summary>
        /// Ids of missions removed while Complete, saved as one '|'-joined string. Random picks
        /// skip them until too few candidates remain.
        /// </summary>
        private List<string> completedMissions = new List<string>();
        /// <summary>
        /// Ids of missions removed while still Provided, saved like completedMissions and cleared
        /// first when picks run short.
        /// </summary>
        private List<string> trashedMissions = new List<string>();

        /// <summary>
        /// Time when the next slot may be filled; zero ticks means no timer is running.
        /// </summary>
        private DateTime refreshTime = new DateTime(0);

        /// <summary>
        /// Set only after saved missions are loaded, so Update cannot refill slots before their
        /// saved contents are known.
        /// </summary>
        private bool isInitialized = false;

        private IEnumerator Start()
        {
            LoadRefreshTime();

            // Mission loading waits one frame at a time until the service locator's PrefabMap
            // exists.
            while (EchoServiceLocator.singleton.PrefabMap == null)
            {
                yield return null;
            }

            InitializeMissions();
        }

        private void Update()
        {
            // The zero-ticks check keeps Update from refilling every frame while no timer is set.
            // TryRefreshMissions itself still runs with a zero time, because zero is earlier than
            // now.
            if (isInitialized
                && refreshTime.Ticks > 0
                && refreshTime < DateTime.Now)
            {
                TryRefreshMissions();
            }
        }

        private void InitializeMissions()
        {
            // Slots must be restored before refreshing, because refreshing fills only the slots
            // that hold no id.
            LoadMissions();

            TryRefreshMissions();

            isInitialized = true;
        }

        /// <summary>
        /// Appends to the completed and trashed lists rather than replacing them, so it is meant to
        /// run once, from InitializeMissions.
        /// </summary>
        private void LoadMissions()
        {
            for (int i = 0; i < kMaxNumActiveMissions; i++)
            {
                string key = string.Format(kActiveMissionKey, i);
                string manifestId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", key);
                
                if (!string.IsNullOrEmpty(manifestId))
                {
                    MissionManifest manifestPrefab = GetManifest(manifestId);
                    // An id that no prefab in Manifests has any more leaves its slot open.
                    if (manifestPrefab == null)
                        continue;
                    MissionManifest newManifest = Instantiate(manifestPrefab);
                    newManifest.transform.SetParent(transform);
                    // Loaded missions keep their slots' stored ids; only new missions from
                    // AddMission write a slot key.
                    newManifest.Load();
                }
            }

            string missionsComplete = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kCompletedMissionsKey);
            // An empty stored string splits into one empty piece, which the IsNullOrEmpty check
            // skips, so the list stays empty.
            var completedSplit = missionsComplete.Split('|');
            for (int i = 0; i < completedSplit.Length; i++)
            {
                if (!string.IsNullOrEmpty(completedSplit[i]))
                {
                    completedMissions.Add(completedSplit[i]);
                }
            }

            // Trashed Missions
            string missionsTrashed = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kTrashedMissionsKey);
            var trashedSplit = missionsTrashed.Split('|');
            for (int i = 0; i < trashedSplit.Length; i++)
            {
                if (!string.IsNullOrEmpty(trashedSplit[i]))
                {
                    trashedMissions.Add(trashedSplit[i]);
                }
            }
        }

        /// <summary>
        /// Persists only the completed and trashed lists; slot ids and the refresh time are written
        /// as they change.
        /// </summary>
        private void SaveMissionData()
        {
            string completedMissionsString = string.Empty;
            for (int i = 0; i < completedMissions.Count; i++)
            {
                if (completedMissionsString.Length > 0)
                {
                    completedMissionsString += "|";
                }
                completedMissionsString += completedMissions[i];
            }

            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kCompletedMissionsKey, completedMissionsString);

            // Trashed Missions
            string trashedMissionsString = string.Empty;
            for (int i = 0; i < trashedMissions.Count; i++)
            {
                if (trashedMissionsString.Length > 0)
                {
                    trashedMissionsString += "|";
                }
                trashedMissionsString += trashedMissions[i];
            }

            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kTrashedMissionsKey, trashedMissionsString);
        }

		/// <summary>
		/// Does nothing until the refresh time has passed. It then fills as many empty slots as
		/// whole periods have elapsed (at least one) and carries the leftover time into the next
		/// timer.
		/// </summary>
		public void TryRefreshMissions ()
		{
            // Check if our timer said we're ready for a new mission
            if (IsMissionRefreshReady() == false)
            {
                return;
            }

            // Check the current progress
            TimeSpan timeDif = DateTime.Now - refreshTime;
            // Whole periods in the elapsed minutes. With 5 minutes and 12 elapsed minutes this
            // gives 2, plus 1 makes 3 missions allowed.
            int numToRefresh = (int) (timeDif.TotalMinutes / RefreshTimeInMinutes);
            numToRefresh += 1;

            // Get the remainder time span which we'll use to wait for more missions
            TimeSpan refreshSpan = timeDif - TimeSpan.FromMinutes((numToRefresh - 1) * RefreshTimeInMinutes);

            // Get the open spots available
            List<int> openSlotIndices = new List<int>();
            for (int i = 0; i < kMaxNumActiveMissions; i++)
            {
                string key = string.Format(kActiveMissionKey, i);
                string manifestId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", key);
                if (string.IsNullOrEmpty(manifestId))
                {
                    openSlotIndices.Add(i);
                }
            }

            // Use the smaller of the available spots and the amount available to refresh
            int numToSet = openSlotIndices.Count;
            if (numToSet > numToRefresh)
            {
                numToSet = numToRefresh;
            }

            // Get the Random Manifest list
            List<MissionManifest> manifestList = GetRandomUnlockedManifests(numToSet);

            // Set the missions into the available slots
            for (int i = 0; i < manifestList.Count; i++)
            {
                // The i-th picked mission goes into the i-th open slot, from the lowest slot index
                // up.
                AddMission(manifestList[i], openSlotIndices[i]);
            }

            // Reset the refresh timer if it exists
            if (openSlotIndices.Count > 1 && openSlotIndices.Count > numToSet)
            {
                SetRefreshTime(DateTime.Now.AddMinutes(RefreshTimeInMinutes) - refreshSpan);
            }
            else
            {
                SetRefreshTime(new DateTime(0));
            }

			EchoSignalManager.Instance.EmitSignal("MissionRefresh");
		}

        /// <summary>
        /// The prefab is copied, so the slot holds the new instance and the prefab stays unchanged.
        /// The sibling index keeps the child order the same as the slot order.
        /// </summary>
        public void AddMission(MissionManifest manifest, int index)
        {
            MissionManifest newManifest = Instantiate(manifest);
            newManifest.transform.SetParent(transform);
            newManifest.transform.SetSiblingIndex(index);
            
            string key = string.Format(kActiveMissionKey, index);
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", key, newManifest.MissionId);
        }

        /// <summary>
        /// Accepts only spawned missions parented to this object. Handing it a prefab or a foreign
        /// object just logs in debug builds.
        /// </summary>
        public void RemoveMission(MissionManifest manifest)
        {
            if (manifest == null || manifest.transform.parent != transform)
            {
                string missionId = (manifest == null) ? "null" : manifest.MissionId;
                if (Debug.isDebugBuild)
                {
                    Debug.LogWarning("MissionManager was given manifest (" + missionId + ") but it isn't managing it.  Maybe a prefab was passed when an instance was expected?");
                }
                return;
            }

            // Provided missions count as trashed and Complete ones as completed. Missions in any
            // other state are still removed, but neither list records them.
            if (manifest.CurrentState == MissionManifest.MissionState.Provided)
            {
                trashedMissions.Add(manifest.MissionId);
            }
            else if (manifest.CurrentState == MissionManifest.MissionState.Complete)
            {
                completedMissions.Add(manifest.MissionId);
            }
            else if (Debug.isDebugBuild)
            {
                Debug.LogWarning("Unknown state given to remove mission: " + manifest.MissionId + ", " + manifest.CurrentState);
            }

            for (int i = 0; i < kMaxNumActiveMissions; i++)
            {
                string key = string.Format(kActiveMissionKey, i);
                string manifestId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", key);
                // Only the first slot holding this id is cleared, and the mission's own saved data
                // is cleared along with it.
                if (!string.IsNullOrEmpty(manifestId) && manifestId == manifest.MissionId)
                {
                    EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", key, string.Empty);

                    manifest.ClearManifestSaveData();
                    break;
                }
            }

            Destroy(manifest.gameObject);

            // Starts a full period only when no countdown is pending, so removing a second mission
            // does not push back a timer that is already running.
            if (IsMissionRefreshReady())
            {
                SetRefreshTime(DateTime.Now.AddMinutes(RefreshTimeInMinutes));
            }

            SaveMissionData();
        }

        /// <summary>
        /// Returns the time left until a slot fills, or an empty string if no timer is pending.
        /// Index -1 asks for the timer alone. A filled slot gives an empty string. An empty slot
        /// adds one period for each empty slot before it, because slots fill one per period from
        /// the lowest index. Example: a timer at 2 minutes and slots 0 and 1 empty give slot 1 a
        /// time of 2 + 5 = 7 minutes.
        /// </summary>
        public string GetRefreshTimeString(int index = -1)
        {
            string timeString = string.Empty;
            if (refreshTime > DateTime.Now)
            {
                TimeSpan refreshSpan = refreshTime - DateTime.Now;

                // Check the slot and the slots before it (-1 asks for the timer alone)
                if (index >= 0)
                {
                    // The list is indexed by slot, with null for empty slots, so activeList[index]
                    // is that slot's mission.
                    List<MissionManifest> activeList = GetActiveManifests();

                    if (activeList[index] != null)
                    {
                        return timeString;
                    }
                    
                    for (int i = 0; i < activeList.Count && i < index; i++)
                    {
                        if (activeList[i] == null)
                        {
                            refreshSpan += TimeSpan.FromMinutes(RefreshTimeInMinutes);
                        }
                    }
                }
                
                timeString = GameInfo.GetTimespanDisplayString(refreshSpan);
            }
            return timeString;
        }

        /// <summary>
        /// A zero refresh time also counts as ready, since it lies in the past.
        /// </summary>
        private bool IsMissionRefreshReady()
        {
            return refreshTime < DateTime.Now;
        }

        /// <summary>
        /// Every change is saved right away, so a restart resumes the same countdown.
        /// </summary>
        public void SetRefreshTime(DateTime time)
        {
            refreshTime = time;
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kMissionRefreshTimeKey, refreshTime.ToString());
        }

        private void LoadRefreshTime()
        {
            string timeString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kMissionRefreshTimeKey);
            // Stored with DateTime.ToString and read with DateTime.TryParse, both using the
            // current culture. An empty or unreadable value resets the time to zero ticks and
            // saves it.
            if (string.IsNullOrEmpty(timeString) || !DateTime.TryParse(timeString, out refreshTime))
            {
                SetRefreshTime(new DateTime(0));
            }
        }

        /// <summary>
        /// Always returns exactly kMaxNumActiveMissions entries, one per slot in slot order. An
        /// entry is null when the slot is empty or no child object has the stored id.
        /// </summary>
        public List<MissionManifest> GetActiveManifests()
        {
            List<MissionManifest> activeManifests = new List<MissionManifest>();
            
            // Find the active missions
            for (int i = 0; i < kMaxNumActiveMissions; i++)
            {
                bool foundManifest = false;

                string key = string.Format(MissionManager.kActiveMissionKey, i);
                string manifestId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", key);
                if (!string.IsNullOrEmpty(manifestId))
                {
                    MissionManifest activeManifest = GetActiveManifest(manifestId);
                    if (activeManifest != null)
                    {
                        activeManifests.Add(activeManifest);
                        foundManifest = true;
                    }
                    else if (Debug.isDebugBuild)
                    {
                        Debug.LogWarning("Missions: GameInfo said we had an active manifest, but we couldn't find it.");
                    }
                }

                if (foundManifest == false)
                {
                    activeManifests.Add(null);
                }
            }

            return activeManifests;
        }

        public List<MissionManifest> GetActiveCompleteManifests()
        {
            List<MissionManifest> activeManifests = GetActiveManifests();

            List<MissionManifest> manifests = new List<MissionManifest>();
            
            // Find the active missions
            for (int i = 0; i < activeManifests.Count; i++)
            {
                if (activeManifests[i] != null)
                {
                    if (activeManifests[i].CurrentState == MissionManifest.MissionState.Complete)
                    {
                        manifests.Add(activeManifests[i]);
                    }
                }
            }

            return manifests;
        }

        public MissionManifest[] GetManifestPrefabs()
        {
            return Manifests;
        }

        /// <summary>
        /// Indexes Difficulties directly, so the index must lie within that array.
        /// </summary>
        public int GetExperienceForDifficulty(int index)
        {
            return Difficulties[index].XP;
        }

        public bool IsMissionComplete(string missionId)
        {
            return completedMissions.Contains(missionId);
        }

        public bool IsMissionTrashed(string missionId)
        {
            return trashedMissions.Contains(missionId);
        }

		/// <summary>
		/// Looks up the prefab, not the spawned instance, by MissionId; the first match wins, and
		/// null means no prefab has the id.
		/// </summary>
		private MissionManifest GetManifest(string missionId)
        {
            for (int i = 0; i < Manifests.Length; i++)
            {
                if (Manifests[i].MissionId == missionId)
                {
                    return Manifests[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches this object's child MissionManifest components, which by default include only
        /// active objects. Returns the first with the id, or null.
        /// </summary>
        private MissionManifest GetActiveManifest(string missionId)
        {
            MissionManifest[] allChildren = GetComponentsInChildren<MissionManifest>();
            for (int i = 0; i < allChildren.Length; i++)
            {
                if (allChildren[i].MissionId == missionId)
                {
                    return allChildren[i];
                }
            }
            return null;
        }

        private MissionManifest GetActiveManifest(int index)
        {
            string key = string.Format(kActiveMissionKey, index);
            string manifestId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", key);
            return GetActiveManifest(manifestId);
        }

        /// <summary>
        /// Draws up to numberToGet distinct unlocked prefabs that are not already active.
        /// Candidates are gathered in up to three passes. The first pass excludes completed and
        /// trashed ids. If too few remain, the trashed list is emptied and the gathering repeats,
        /// then the completed list. These clears are saved only at the next SaveMissionData call.
        /// </summary>
        private List<MissionManifest> GetRandomUnlockedManifests(int numberToGet)
        {
            List<MissionManifest> validManifests = new List<MissionManifest>();
            List<MissionManifest> results = new List<MissionManifest>();

            for (int state = 0; state < 3; state++)
            {
                // Start by only considering missions we haven't completed or trashed, nor are active and permitted
                for (int i = 0; i < Manifests.Length; i++)
                {
                    if (Manifests[i].IsMissionUnlocked()
                        && GetActiveManifest(Manifests[i].MissionId) == null
                        && completedMissions.Contains(Manifests[i].MissionId) == false
                        && trashedMissions.Contains(Manifests[i].MissionId) == false)
                    {
                        validManifests.Add(Manifests[i]);
                    }
                }
                
                // Example: when 2 are needed and only 1 candidate passes the first pass, the
                // trashed list is cleared and the candidates are rebuilt from scratch.
                if (validManifests.Count >= numberToGet)
                {
                    break;
                }

                if (state == 0)
                {
                    trashedMissions.Clear();
                    validManifests.Clear();
                }
                else if (state == 1)
                {
                    completedMissions.Clear();
                    validManifests.Clear();
                }
                else if (state == 2 && Debug.isDebugBuild)
                {
                    Debug.LogWarning("Attempting to get random unlocked manifests, cleared trashed missions and completed missions, and still didn't find enough to fill. "
                                     + validManifests.Count + ", " + numberToGet + ", " + Manifests.Length + ", " + completedMissions.Count + ", " + trashedMissions.Count);
                }
            }

            // Picks without replacement: each chosen prefab is removed from the pool, so no prefab
            // is picked twice in one call.
            for (int i = 0; i < numberToGet && validManifests.Count > 0; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, validManifests.Count);
                results.Add(validManifests[randomIndex]);
                validManifests.RemoveAt(randomIndex);
            }

            return results;
        }
    }
}
