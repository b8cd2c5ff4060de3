using System.Collections.Generic;
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// On a random timer, spawns weapon and ammo pickups a fixed distance ahead of the player in a
    /// lane not taken by a nearby hazard.
    /// </summary>
    public class WeaponPickupSpawner : MonoBehaviour
    {
        //Public Inputs

        [SerializeField]
        public DropRateInfo[] DropRateItems;

        [SerializeField]
        GameObject m_SpawnPointTrigger;

        [SerializeField]
        float m_spawnAheadFeet = 100.0f;

        [SerializeField]
        Vector2 m_dropInterval = new Vector2(5.0f, 5.0f);



        //Private State
        private float m_powerupDropTimer = 0;

        private bool m_centerLaneBlocked = false;

        private bool m_spawnPickups = true;

        private bool m_onlySpawnWeapons;


        private void Awake()
        {
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", OnStartGame);
            EchoSignalManager.Instance.SubscribeToSignal("kPlayerDeathStart", PlayerDied);
            EchoSignalManager.Instance.SubscribeToSignal("Revive", OnRevive);
        }

        void Start()
        {
            // This is the starting spot before Update begins to follow the player.
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, 300);
        }

        void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", OnStartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("kPlayerDeathStart", PlayerDied);
            EchoSignalManager.Instance.UnsubscribeToSignal("Revive", OnRevive);
        }

        private void OnStartGame()
        {
            // Before the game tutorial has been seen, no timer is started, so nothing drops until
            // OnEnableWeaponSpawn is called.
            if (m_spawnPickups && EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE)
            {
                SetNextDropTime();
            }
        }

        public void PlayerDied()
        {
            OnDisableWeaponSpawn();
        }
        private void OnRevive()
        {
            OnEnableWeaponSpawn();
        }

        public void OnEnableWeaponSpawn()
        {
            m_spawnPickups = true;
            // A tiny positive timer makes a pickup drop on the next frame. Zero would leave the
            // timer idle.
            m_powerupDropTimer = 0.01f;
        }

        public void OnDisableWeaponSpawn()
        {
            m_spawnPickups = false;
            // A zero timer stops the countdown until SetNextDropTime runs again.
            m_powerupDropTimer = 0.0f;
        }

        public void SetOnlyWeaponPickups(bool onlyWeapons)
        {
            m_onlySpawnWeapons = onlyWeapons;
        }

        void Update()
        {
            if(!m_spawnPickups)
            {
                return;
            }

            //Move the spawn point trigger along with the player
            // note that we use the transform instead of rigidbody because it's cheaper, and since it's a trigger, it's okay to
            // file our position directly.
            float playerZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, playerZ + m_spawnAheadFeet * MathHelper.FeetToMeters);

            Rigidbody myBody = gameObject.GetComponent<Rigidbody>();
            // The Rigidbody has to move with the trigger so OnTriggerEnter sees the road tiles
            // ahead.
            myBody.position = m_SpawnPointTrigger.transform.position;

            if (m_powerupDropTimer > 0.0f)
            {
                m_powerupDropTimer -= Time.deltaTime;
                if (m_powerupDropTimer <= 0.0f)
                {
                    //Determine which lane the hazard spawner above us has chosen to spawn into
                    float powerupSpawnZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z + m_spawnAheadFeet * MathHelper.FeetToMeters;

                    // When several hazards lie within 50 of the spawn z, the last one in the list
                    // decides the lane. -1 means no lane is excluded.
                    int hazardSpawnLane = -1;
                    List<GameObject> hazardList = EchoServiceLocator.singleton.FodderSpawner.StaticHazards;
                    for (int i = 0; i < hazardList.Count; ++i)
                    {
                        if (Mathf.Abs(hazardList[i].transform.position.z - powerupSpawnZ) < 50.0f)
                        {
                            hazardSpawnLane = MathHelper.calculateLane(hazardList[i].transform.position.x);
                        }
                    }

                    //Don't choose the same lane as the corresponding hazard spawner
                    int chosenLane = UnityEngine.Random.Range(0, 5);
                    // This can spin forever if both the blocked centre and the hazard lane leave
                    // no choice. With 5 lanes it always leaves at least 3 options.
                    while ((m_centerLaneBlocked == true && chosenLane == 2)
                        || chosenLane == hazardSpawnLane)
                    {
                        chosenLane = UnityEngine.Random.Range(0, 5);
                    }

                    //Convert our decided lane into an actual spacial position
                    // note that there seem to be 5 lanes, each 10 apart, with lane 4 at -20, and lane 0 at 20ish.
                    float x = chosenLane * 10.0f - 20.0f;
                    x *= MathHelper.FeetToMeters;

                    Vector3 spawnPos = new Vector3(x, 0.25f, powerupSpawnZ);

                    
                    GameObject pickup = GetRandomDropForCurrentLevel();
                    if (pickup)
                    {
                        // The pickup is raised 1.25 above the road.
                        pickup.transform.position = new Vector3(spawnPos.x, spawnPos.y + 1.0f, spawnPos.z);
                    }

                    // The next drop is only rescheduled after a drop fires, so clearing the timer
                    // stops the chain.
                    SetNextDropTime();
                }
            }
        }

        /// <summary>
        /// Weighted random pick using each item's curve at the player's level. Items are skipped in
        /// both passes the same way, so the sums match.
        /// </summary>
        GameObject GetRandomDropForCurrentLevel()
        {
            //The dropchance is a percentage, set at design time in the curve, of the drop rate value, loosely defined as:
            //[0.0, 1.0] where 0.24 means that this drop should occur 24% of the time. A value of 0.0 will never drop.
            //The values should sum to 1.0, although this is not enforced in this code.
            int level = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

            float totalChance = 0.0f;
            for (int i = 0; i < DropRateItems.Length; ++i)
            {
                // Before the tutorial is seen, or in weapons-only mode, prefabs without an
                // AmmoPickupComp are skipped.
                if((!EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE || m_onlySpawnWeapons) && DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>() == null)
                {
                    continue;
                }

                float chance = DropRateItems[i].GetDropRate(level);
                totalChance += chance;
            }

            // If every weight is 0, the first eligible item is still picked, since 0 <= 0. The
            // fallback below is reached only when no item is eligible.
            float randomValue = Random.Range(0.0f, totalChance);

            //run the same process again, this time stopping when we pass the chosen value
            totalChance = 0.0f;
            for (int i = 0; i < DropRateItems.Length; ++i)
            {
                if((!EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE || m_onlySpawnWeapons) && DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>() == null)
                {
                    continue;
                }

                float chance = DropRateItems[i].GetDropRate(level);
                totalChance += chance;

                if (randomValue <= totalChance)
                {
                    return Instantiate(DropRateItems[i].PickupPrefab);
                }
            }

            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("WeaponPickupSpawner couldn't figure out a random pickup, defauling to prefab map.");
            }
            return EchoServiceLocator.singleton.PrefabFactory.GetRandom("Weapon Pickups", new Vector3());
        }

        /// <summary>
        /// Returns null when no ammo pickup's Category matches weaponId.
        /// </summary>
        public DropRateInfo GetDropRateInfo(string weaponId)
        {
            for(int i = 0; i < DropRateItems.Length; ++i)
            {
                AmmoPickupComp pickup = DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>();
                if(pickup != null && pickup.Category == weaponId)
                {
                    return DropRateItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Each road tile boundary entered sets whether the centre lane is blocked for the stretch
        /// ahead.
        /// </summary>
        public void OnTriggerEnter(Collider _other)
        {
            if (!_other.gameObject.CompareTag ("RoadExtents"))
                return;
            
            GameObject road = null;
            
            if (_other.gameObject.transform.parent)
            {
                road = _other.gameObject.transform.parent.gameObject;
            }
            
            if (road)
            {
                RoadTileScript script = road.GetComponent<RoadTileScript>();
                
                if (script)
                {
                    if (script.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
                    {
                        m_centerLaneBlocked = true;
                    }
                    else 
                    {
                        m_centerLaneBlocked = false;
                    }
                }
            }
            
            
        }

        void SetNextDropTime()
        {
            // Both ends of the interval are inclusive for floats. The default 5 to 5 gives a fixed
            // 5 second interval.
            m_powerupDropTimer = Random.Range(m_dropInterval.x, m_dropInterval.y);
        }

        /// <summary>
        /// Configurable information about drop rate purely for design purposes. This info should be fed into the game
        /// info class to be tracked across games, so that the designers can maintain transactional control without engineer
        /// approval.
        /// </summary>
        [System.Serializable]
        public class DropRateInfo
        {
            public GameObject PickupPrefab;

            //dropchance is a percentage, set at design time in the curve, of the drop rate value
            //[0.0, 1.0] where 0.24 means that this drop should occur 24% of the time. A value of 0.0 will never drop.
            //The values should sum to 1.0, although this is not enforced in this code.
            public AnimationCurve DropPercentPerLevel;

            /// <summary>
            /// Level is evaluated on the curve's x axis. Past the last key, the curve's wrap mode
            /// decides the result.
            /// </summary>
            public float GetDropRate(float level)
            {
                return DropPercentPerLevel.Evaluate(level);
            }
        }
    }
}
