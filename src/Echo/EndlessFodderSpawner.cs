/*
 * Keeps a stream of fodder cars and occasional static hazards spawned ahead of the player car
 * across five lanes. Each Update compares the z of the most recently spawned object with the
 * player's z. While that gap is under SpawnRange, it spawns one more object a spread further on:
 * either a static hazard in the longest-unused lane, or a car in a lane picked by
 * CalculateNextFodderSpawnLane. Per-lane counters shared by both paths keep cars from bunching in
 * one lane or beside each other. StartUp must run after Awake: it resets the counters, subscribes
 * to the game signals and, outside endless mode, pre-fills the road.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class EndlessFodderSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_SpawnPointTrigger;
        [SerializeField]
        private bool m_SpawnFodder = true;
        [SerializeField]
        private float m_FodderSpread = 20.0f;
        public bool SpawnFodder
        {
            get { return m_SpawnFodder; }
            set { m_SpawnFodder = value; }
        }

        public float FodderSpread
        {
            get { return m_FodderSpread; }
            set { m_FodderSpread = value; }
        }

        public float SpawnRange
        {
            get { return m_chaseSpawnRange; }
            set { m_chaseSpawnRange = value; }
        }

        GameObject m_lastChaseFodderSpawned;
        public GameObject MyGameObject() { return gameObject; }

        float m_lastCreatedFodderZ;
        int m_carsSinceLastStaticHazard;
        float m_lastRampZ;
        float m_lastSpawnDistance;
        /// <summary>
        /// For each lane, the number of lane picks since that lane last got a car; 0 means it was
        /// just used.
        /// </summary>
        int[] m_numCarsSinceLastSpawn;
        int[] m_fodderLanes;
        GameObject[] mFodderLanes;
        List<CarScript> m_fodderCars;
        List<GameObject> m_staticHazards;
        int m_numFodderCarsSpawned;
        /// <summary>
        /// How far ahead of the player the road is kept filled.
        /// </summary>
        float m_chaseSpawnRange = 300;
        bool m_inGame;
        /// <summary>
        /// Set by OnTriggerEnter from the lane restriction of the last road tile reported. It keeps
        /// cars out of lane 2 and suppresses static hazards entirely.
        /// </summary>
        bool m_centerBlocked;

        public List<CarScript> FodderCars { get { return m_fodderCars; } }
        public List<GameObject> StaticHazards { get { return m_staticHazards; } }
        public int NumFodderCarsSpawned { get { return m_numFodderCarsSpawned; } }

        public GameObject GetLastFodderCar()
        {
            GameObject pRetObj = null;
            if (m_fodderCars.Count > 0)
            {
                pRetObj = m_fodderCars[m_fodderCars.Count - 1].gameObject;
            }
            return pRetObj;
        }
        /// <summary>
        /// Indexes past the end clamp to the last car; callers must keep the list non-empty and the
        /// index non-negative.
        /// </summary>
        public GameObject GetFodderCarN(int _index)
        {
            if (_index >= m_fodderCars.Count)
            {
                _index = m_fodderCars.Count - 1;
            }
            return m_fodderCars[_index].gameObject;
        }

        void Awake()
        {
            m_numCarsSinceLastSpawn = new int[5];
            mFodderLanes = new GameObject[5];
            m_fodderCars = new List<CarScript>();
            m_staticHazards = new List<GameObject>();
        }

        void OnDestroy()
        {
            // clear car list
            m_fodderCars.Clear();
            m_staticHazards.Clear();

            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("kLowerHazards", LowerHazards);
        }

        void StartGame()
        {
            m_inGame = true;
            // This puts the first ramp more than 1000 past the last spawned car, since
            // createFodder only places a ramp beyond m_lastRampZ + 1000.
            m_lastRampZ = m_lastCreatedFodderZ;
        }

        void StopGame()
        {
            m_inGame = false;
        }

        public void StartUp()
        {
            for (int i = 0; i < 5; ++i)
            {
                mFodderLanes[i] = null;
                // Starting every counter high makes every lane eligible for the first picks.
                m_numCarsSinceLastSpawn[i] = 100;
            }

            m_lastChaseFodderSpawned = null;
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);
            EchoSignalManager.Instance.SubscribeToSignal("kLowerHazards", LowerHazards);
            if (!m_SpawnFodder)
            {
                return;
            }

            float fodderStartZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
            m_SpawnPointTrigger.transform.position = new Vector3(0,2,300);
            
            if (!EchoServiceLocator.singleton.LaneBuilder.IsEndlessMode())
            {
                // With range 300 and spread 20, cnt runs from 20 to 280 past the start, giving 14
                // cars at start z + 40, + 60 and so on up to + 300.
                float cnt = fodderStartZ + 20;
                while (cnt - fodderStartZ < m_chaseSpawnRange)
                {
                    int nextLane = CalculateNextFodderSpawnLane();
                    m_lastChaseFodderSpawned = createFodder(cnt + m_FodderSpread, nextLane);
                    cnt += m_FodderSpread;
                }
            }

        }
        void LowerHazards()
        {
            for (int i = 0; i < m_staticHazards.Count; ++i)
            {
                Animator anim = m_staticHazards[i].GetComponent<Animator>();
                if (anim != null)
                {
                    anim.SetTrigger("BaracadeDown");
                }
            }
        }
        // Update is called once per frame
        void Update()
        {
            if (EchoServiceLocator.singleton.PlayerCar == null) return;

            float carDistance = EchoServiceLocator.singleton.PlayerCar.transform.position.z;

            if (!m_SpawnFodder)
            {
                // While spawning is off, the last spawn point tracks the edge of the range.
                // Turning spawning back on then continues from there instead of filling the
                // stretch behind it.
                m_lastCreatedFodderZ = carDistance + m_chaseSpawnRange;
                return;
            }
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, carDistance + m_chaseSpawnRange + 100);

            // An object that is back in the pool no longer marks the front of the stream, so the
            // previously recorded z is kept.
            if (m_lastChaseFodderSpawned != null && !EchoServiceLocator.singleton.PoolableManager.IsObjectPooledAndInactive(m_lastChaseFodderSpawned))
            {
                m_lastCreatedFodderZ = m_lastChaseFodderSpawned.transform.position.z;
            }

            // At most one object spawns per frame, so a large gap is closed over several frames.
            if (m_lastCreatedFodderZ - carDistance < m_chaseSpawnRange)
            {
                bool placeStaticHazard = false;
                // The roll is over 0 to 2, so the chance of a hazard is half this value. After 4
                // waves the value is 0.4, a 20% chance; from 10 waves on it is 50%. A hazard also
                // needs more than one wave, more than five cars since the last hazard, and a game
                // in progress.
                float valueOfStaticHazardSpawn = Mathf.Clamp((float)EchoServiceLocator.singleton.AiSpawner.NumAiWavesSpawned / 10, 0, 1);
                if (EchoServiceLocator.singleton.AiSpawner.NumAiWavesSpawned > 1 && Random.Range(0f, 2f) < valueOfStaticHazardSpawn && m_carsSinceLastStaticHazard > 5 && m_inGame)
                {
                    placeStaticHazard = true;
                }

                // These AI spawn types suppress hazards, just as they suppress ramps in
                // createFodder.
                if (EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Behemoth
                   || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Copter
                   || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossCream
                   || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossGhost
                   || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossJet)
                {

                    placeStaticHazard = false;
                }

                int expLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
                // Hazards also need an experience level of at least 3.
                if (expLevel < 3)
                    placeStaticHazard = false;

                if (m_centerBlocked)
                    placeStaticHazard = false;

                if (placeStaticHazard)
                {

                    m_carsSinceLastStaticHazard = 0;

                    // Picks the lane with the highest counter; ties go to the lowest index because
                    // the comparison is strict.
                    int longestUnusedLane = 0;
                    for (int i = 0; i < 5; ++i)
                    {
                        if (m_numCarsSinceLastSpawn[i] > m_numCarsSinceLastSpawn[longestUnusedLane])
                        {
                            longestUnusedLane = i;
                        }
                    }

                    // Lanes 0 to 4 map to -20, -10, 0, 10 and 20 before scaling by
                    // MathHelper.FeetToMeters, so lane 3 gives 10.
                    float laneX = (longestUnusedLane * 10) - 20;
                    laneX *= MathHelper.FeetToMeters;

                    //calc z
                    Vector3 start = new Vector3(laneX, 0.25f, m_lastCreatedFodderZ + m_FodderSpread + 120);
                    m_lastChaseFodderSpawned = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Static Hazards", start, transform.rotation);
                    Animator animatorComp = m_lastChaseFodderSpawned.GetComponent<Animator>();
                    if (animatorComp != null)
                    {
                        animatorComp.SetTrigger("BaracadeUp");
                    }
                    // Tracked so LowerHazards can trigger "BaracadeDown" on each hazard; entries
                    // leave the list through StaticHazardDied.
                    m_staticHazards.Add(m_lastChaseFodderSpawned);
                    m_lastChaseFodderSpawned.transform.parent = transform;
                }


                else
                {

                    // Only cars advance this count; once it exceeds five, the next hazard roll is
                    // allowed.
                    m_carsSinceLastStaticHazard++;



                    // calculate spawn lane
                    int spawnLane = CalculateNextFodderSpawnLane();

                    m_lastChaseFodderSpawned = createFodder(m_lastCreatedFodderZ + m_FodderSpread, spawnLane);

                }
            }
        }

        /// <summary>
        /// Picks a random lane for the next car. A lane is rejected if it got a car in the last two
        /// picks, if a neighbouring lane got the very last one, or if it is the center lane while
        /// the center is blocked. After 21 rejected tries it falls back to lane 0. The chosen
        /// lane's counter is then reset to 0 and the others are incremented, including when the
        /// fallback is used.
        /// </summary>
        int CalculateNextFodderSpawnLane()
        {
            int spawnLane = 0;


            bool validLane = false;
            int tries = 0;
            while (!validLane)
            {
                if (tries++ > 20)
                    break;

                // Random.Range with integers excludes its upper bound, so this yields 0 to 98
                // before the lane is taken modulo 5.
                int randLane = Random.Range(0, 99) % 5;

                if (m_numCarsSinceLastSpawn[randLane] < 2)
                {
                    continue;
                }

                if (randLane > 0)
                {
                    if (m_numCarsSinceLastSpawn[randLane - 1] == 0)
                    {
                        continue;
                    }
                }

                if (randLane < 4)
                {
                    if (m_numCarsSinceLastSpawn[randLane + 1] == 0)
                    {
                        continue;
                    }
                }

                if (randLane == 2)
                {
                    if (m_centerBlocked)
                        continue;

                }

                spawnLane = randLane;

                validLane = true;
            }

            if (!validLane)
            {
                spawnLane = 0;
            }

            for (int lane = 0; lane < 5; ++lane)
            {
                if (lane == spawnLane)
                {
                    m_numCarsSinceLastSpawn[lane] = 0;
                }

                else
                {
                    m_numCarsSinceLastSpawn[lane]++;
                }
            }
            return spawnLane;
        }
        GameObject createFodder(float _distanceAheadOfPlayer, int _spawnLane)
        {
            float laneX = (_spawnLane * 10) - 20;
            laneX *= MathHelper.FeetToMeters;

            Vector3 start = new Vector3(laneX, 0.0f, _distanceAheadOfPlayer);
            bool satRampEligible = true;
            if (EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Behemoth
               || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Copter
                || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossCream
                || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossJet
               || EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossGhost)
            {
                satRampEligible = false;
            }
            GameObject newFodderCar = null;
            // Ramps are spaced more than 1000 apart along z, and appear only during a game and
            // when the current AI spawn type is not one of the five listed above.
            if (start.z > (m_lastRampZ + 1000) && m_inGame && satRampEligible)
            {
                m_lastRampZ = start.z;
                newFodderCar = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Special Fodder", "Ramp", start, transform.rotation);
                // The coin sits 2 ahead of and 5 above the ramp and is parented to it, so it moves
                // with the ramp.
                start.z += 2;
                start.y += 5;
                GameObject coin = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Pickups", "Coin", start, transform.rotation);
                coin.transform.parent = newFodderCar.transform;
            }
            else
            {

                newFodderCar = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Fodder Cars", start, transform.rotation);
            }

            m_numFodderCarsSpawned++;
            CarScript carScript = newFodderCar.GetComponent<CarScript>();
            // Ramps go through the same setup as cars: speed 35, the player as target, and an
            // entry in m_fodderCars.
            carScript.Speed = 35;
            carScript.SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);
            newFodderCar.transform.parent = transform;
            m_fodderCars.Add(carScript);
            return newFodderCar;
        }

        public void FodderDied(GameObject _deadFodder)
        {


            if (m_fodderCars != null)
            {
                // Removes the matching CarScript; an object that is not in the list leaves the
                // list unchanged.
                m_fodderCars.Remove(_deadFodder.GetComponent<CarScript>());
            }
        }

        public void StaticHazardDied(GameObject _deadHazard)
        {


            if (m_staticHazards != null)
            {
                m_staticHazards.Remove(_deadHazard);
            }
        }

        public void OnTriggerEnter(Collider _other)
        {
            // Only "RoadExtents" colliders count, and the lane restriction is read from the
            // collider's parent tile.
            if (!_other.gameObject.CompareTag("RoadExtents"))
                return;

            GameObject roadTile = null;
            if (_other.gameObject.transform.parent)
                roadTile = _other.gameObject.transform.parent.gameObject;

            if (roadTile)
            {
                RoadTileScript rts = roadTile.GetComponent<RoadTileScript>();
                if (rts)
                {
                    if (rts.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
                    {
                        m_centerBlocked = true;
                    }
                    else
                    {
                        m_centerBlocked = false;
                    }
                }
            }
        }
    }
}
