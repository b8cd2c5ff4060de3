/*
 * Spawns the boss ahead of the player and provides a helper for spawning filler cars across five
 * lanes. UpdateBossLogic counts down a 2 s respawn timer whenever no boss exists. It reserves a
 * random lane in the last second and then calls CreateBoss in that lane, 35 units ahead.
 * CreateBossModeFodder picks a lane using per-lane counts of spawns since that lane was last used,
 * and avoids the reserved boss lane.
 */
using UnityEngine;

namespace Echo
{
public class BossSpawner : MonoBehaviour 
{
    [SerializeField]
    private bool    m_enableFodder = true;
    [SerializeField]
    private string  m_bossName = null;

    private float                           m_lastSpawnDistance         = 0;
    private float                           m_spawnDistanceInterval     = 20f;
    private float                           m_spawnAheadOfPlayerDist    = 30f;
    private float                           m_chaseSpread               = 60f;
    private float                           m_chaseSpawnRange           = 400f;
    private CarScript                       playerCar;
    /// <summary>
    /// Per lane, the number of fodder spawns since that lane last got a car; 0 means the lane was
    /// just used.
    /// </summary>
    private int[]                           m_numCarsSinceLastSpawn     = null;
    private int[]                           m_fodderLanes               = null;
    private GameObject[]                    mFodderLanes                = null;
    private GameObject                      m_lastChaseFodderSpawned    = null;
    private int                             m_smartAiSpawnLane          = -1;

    private bool                            m_endless                   = true;
    private GameObject                      m_smartAi                   = null;
    private float                           m_chaseFodderModeZAdjust    = 0;
    private float                           m_smartAiRespawnTimer       = 2;
    private float                           m_smartAiTimeSinceLastSpawn = 0;

    void Awake()
    {
        playerCar = EchoServiceLocator.singleton.PlayerCar;
        m_numCarsSinceLastSpawn = new int[5];
        mFodderLanes            = new GameObject[5];
        for(int i=0; i < 5; i++ ) {
            mFodderLanes[i] =null;
            // Starting at 100 makes every lane count as long empty for the first pick.
            m_numCarsSinceLastSpawn[i] = 100;
        }
        m_lastChaseFodderSpawned    = null;
        m_chaseFodderModeZAdjust    = 0;
    }

    void Update () 
    {
        UpdateBossLogic();
        UpdateFodder();
    }

    private void UpdateFodder()
    {
    }

    private GameObject CreateBossModeFodder( float _distanceAheadOfPlayer )
    {
        float playerCarPos      = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
        int lane                = 0;

        bool foundSpawnLane     = false;
        int count = 0;
        while(!foundSpawnLane) 
        {
            // Allows at most 11 random candidates. If none passes, lane stays 0.
            if( count++ > 10 ) {
                break;
            }

            // Range(0,99) yields 0 to 98, and % 5 folds that into lanes 0 to 4.
            int laneCandidate = (((Random.Range(0,99)))%5 );
            // A count below 2 means the lane received one of the last two spawns.
            if( m_numCarsSinceLastSpawn[laneCandidate] < 2 ) {
                // lane is occupied
                continue;
            }

            if( laneCandidate > 0 && m_numCarsSinceLastSpawn[laneCandidate-1] == 0 ) {
                // lane has a car to the left
                continue;
            }
            if( laneCandidate < 4 && m_numCarsSinceLastSpawn[laneCandidate+1] == 0 ) {
                // lane has a car to the right
                continue;
            }

            if( laneCandidate == m_smartAiSpawnLane ) {
                continue;
            }

            lane = laneCandidate;

            foundSpawnLane = true;
            break;
        }

        // The chosen lane goes to 0 and every other lane goes up by one. Starting from 100s and
        // choosing lane 2 gives 101, 101, 0, 101, 101.
        for( int i = 0; i < 5; i++ ) {
            if( i == lane ) {
                m_numCarsSinceLastSpawn[i] = 0;
            } else {
                m_numCarsSinceLastSpawn[i] ++;
            }
        }

        // Lanes sit 10 ft apart, centred on zero. Lanes 0 to 4 map to -20, -10, 0, 10 and 20 ft,
        // then convert to metres; lane 3, for example, gives 10 ft.
        float newCarLoc         = lane * 10 - 20;
        newCarLoc               *= MathHelper.FeetToMeters;
        Vector3 spawnpos        = new Vector3(newCarLoc, 0, _distanceAheadOfPlayer);
        GameObject newcar       = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Behemoths", spawnpos, transform.rotation);
        CarScript cs            = newcar.GetComponent<CarScript>();
        cs.Speed                = 20;
        newcar.transform.parent = transform;
        return newcar;
    }

    private void UpdateBossLogic()
    {
        bool createBoss = false;
        // Unity compares a destroyed object equal to null, so this branch resumes once the boss
        // has been destroyed.
        if( m_smartAi == null ) 
        {
            m_smartAiRespawnTimer -= Time.deltaTime;
            if( m_smartAiRespawnTimer <= 0 ) {
                m_smartAiRespawnTimer       = 2;
                m_smartAiTimeSinceLastSpawn = 0;
                createBoss                  = true;
            } else if( m_smartAiRespawnTimer <= 1 && m_smartAiSpawnLane == -1 ) {
                m_smartAiSpawnLane  = Random.Range(0,5);
            }
        } 
        else 
        {
            m_smartAiTimeSinceLastSpawn += Time.deltaTime;
            // Two seconds after a spawn, the lane reservation is released.
            if( m_smartAiTimeSinceLastSpawn > 2 ) {
                m_smartAiSpawnLane = -1;
            }
        }

        if( createBoss ) {
            CreateBoss(35, m_smartAiSpawnLane);
        }

        return;
    }

    void CreateBoss( float _distanceAheadOfPlayer, int _lane )
    {
        float playerCarPos      = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
        float newCarLoc         = _lane * 10 - 20;
        newCarLoc               *= MathHelper.FeetToMeters;
        // The x position uses the same lane formula as the fodder; z is the given distance ahead
        // of the player's current z.
        Vector3 spawnpos        = new Vector3(newCarLoc, 0, playerCarPos + _distanceAheadOfPlayer);
        // With no boss name configured, nothing spawns and m_smartAi stays null, so the timer
        // restarts every 2 s.
        if( m_bossName != null && m_bossName != string.Empty ) 
        {
            GameObject newcar                           = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", m_bossName, spawnpos, transform.rotation);
            newcar.transform.parent                     = transform;
            CarScript cs                                = newcar.GetComponent<CarScript>();
            cs.SetTarget( EchoServiceLocator.singleton.PlayerCar.gameObject );
            cs.Speed                                    = 50;
            // The new boss becomes the locator's Target and the player's target, and the boss
            // itself targets the player car.
            EchoServiceLocator.singleton.Target         = newcar;
            EchoServiceLocator.singleton.PlayerCar.SetTarget( newcar );
            m_smartAi = newcar;
        }
    }
}
}
