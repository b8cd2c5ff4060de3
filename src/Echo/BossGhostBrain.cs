/*
 * Runs a boss car that alternates between lane-based chasing and scripted spline runs. Start hands
 * control to the nav, car and chase components and starts the turn-in timer. When that timer runs
 * out, ActivateSplineInController steers the boss into a target lane and arms a short wait. Update
 * then passes control to the spline animator once the boss has stayed in that lane long enough.
 * DeactivateSplineInController restores lane control with the boss turned around and the turret
 * firing, and starts the turn-out timer. ActivateSplineOutController and
 * DeactivateSplineOutController repeat the same exchange in the other direction and restart the
 * turn-in timer. LateUpdate keeps the boss from closing on the player and moves the active spline
 * along with the player's z.
 */
using UnityEngine;
using SplineKitPro;

namespace Echo
{
public class BossGhostBrain : MonoBehaviour
{
    [SerializeField]
    private GameObject          m_body                  = null;
    [SerializeField]
    private GameObject          m_undercarriage         = null;
    [SerializeField]
    private FireManager         m_mineFireManager       = null;
    [SerializeField]
    private FireManager         m_missileFireManager    = null;
    [SerializeField]
    private FireManager         m_turretFireManager     = null;
    [SerializeField]
    private Transform           m_dustLoc               = null;
    [SerializeField]
    private float               m_turnInInterval        = 15;
    [SerializeField]
    private float               m_turnOutInterval       = 30;
    [SerializeField]
    private GameObject          m_splinePrefab          = null;
    [SerializeField]
    private GameObject          m_splinePrefabOut       = null;
    [SerializeField]
    private GameObject          m_damagePfxPrefab       = null;
    [SerializeField]
    private GameObject          m_destroyFxPrefab       = null;
    [SerializeField]
    private int                 m_splineTargetLane      = 0;

    private Animator                m_animator              = null;
    private SplineKitPro.SKSplineAnimator m_splineAnim      = null;
    private CarScript               m_carScript             = null;
    private AiNavBrain              m_aiNavBrain            = null;
    private Propulsion              m_propulsion            = null;
    private CarVisualDynScript      m_carVisDyn             = null;
    private AiChaseBehavior         m_aiChaseBehaviour      = null;
    private SKDemoCarController     m_skCarCtrl             = null;
    private HealthComp              m_healthComp            = null;
    private Vector3                 m_splinePrefabPos       = Vector3.zero;

    /// <summary>
    /// Seconds the boss must spend in m_splineTargetLane before the spline takes over; it only
    /// counts down on frames where the boss is in that lane.
    /// </summary>
    private float                   m_waitForTargetLaneTimer= 0;
    private float                   m_turnInTimer           = 0;
    private float                   m_turnOutTimer          = 0;
    /// <summary>
    /// When true, LateUpdate stops moving the spline with the player, so the spline stays where it
    /// was last placed.
    /// </summary>
    private bool                    m_stopSplineMovement    = false;
    private bool                    m_damaged               = false;
    private bool                    m_inDelayedDeath        = false;

    [SerializeField]
    private float                   m_minDistFromPlayer     = 45;

    [SerializeField]
    private float                   m_bankLookAheadScalar   = 1.0f;
    [SerializeField]
    private float                   m_maxBank               = 35.0f;
    [SerializeField]
    private float                   m_bankAmplifier         = 25.0f;

    /// <summary>
    /// Boss-to-player z gap, captured when a spline run starts. LateUpdate adds it to the player's
    /// z so the spline keeps the same spacing from the player as the player moves forward.
    /// </summary>
    private float                   m_playerOffsetZ         = -1;

    void Start () 
    {
        m_animator          = GetComponent<Animator>();
        m_splineAnim        = GetComponent<SKSplineAnimator>();
        m_carScript         = GetComponent<CarScript>();
        m_aiNavBrain        = GetComponent<AiNavBrain>();
        m_propulsion        = GetComponent<Propulsion>();
        m_carVisDyn         = GetComponent<CarVisualDynScript>();
        m_skCarCtrl         = GetComponent<SKDemoCarController>();
        m_aiChaseBehaviour  = GetComponent<AiChaseBehavior>();
        m_healthComp        = GetComponent<HealthComp>();

        // The spline controller and turret stay off until the first turn-in. The boss begins under
        // nav and car control, with mines and missiles left in their serialized state.
        m_skCarCtrl.enabled         = false;
        m_splineAnim.enabled        = false;
        m_turretFireManager.enabled = false;
        m_turnInTimer               = m_turnInInterval;
    }

    void OnDestroy()
    {
        EchoSignalManager.Instance.EmitSignal( "kScreenWipe" );
    }

    void CreateDust(SKCmd cmd)
    {
        // The dust is spawned as a child of m_dustLoc, snapped to that point, and handed to
        // Exterminate with 3.
        GameObject newdust = Instantiate(cmd.GameObj,m_dustLoc);
        if( newdust ) {
            newdust.transform.localPosition = Vector3.zero;
            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate( newdust, 3 );
        }
    }

    void StopSplineMovement()
    {
        m_stopSplineMovement = true;
    }

    void ActivateSplineInController()
    {
        // Resets the spline to its start with no acceleration, and takes a fresh instance of the
        // turn-in spline placed at the prefab's position.
        m_splineAnim.tVal           = 0;
        m_splineAnim.Acceleration   = 0;
        m_splineAnim.SplineGameObject = Instantiate<GameObject>(m_splinePrefab);
        m_splineAnim.SplineGameObject.transform.position = m_splinePrefab.transform.position;
        m_splinePrefabPos            = m_splinePrefab.transform.position;
        
        m_mineFireManager.enabled       = false;
        m_missileFireManager.enabled    = false;

        // The spline is not enabled here. Update enables it after 0.5 s spent in the forced lane,
        // and the +25 speed helps the boss reach that lane.
        m_waitForTargetLaneTimer     = 0.5f;
        m_carScript.Speed           += 25f;
        m_aiNavBrain.TargetLane     = m_splineTargetLane;
        m_aiNavBrain.ForceToLane    = m_splineTargetLane;

        m_stopSplineMovement        = false;
    }

    void DeactivateSplineInController(SKCmd cmd)
    {
        // Lane control comes back from here on: the spline instance is removed and the nav, car,
        // propulsion, visual and chase components are re-enabled.
        VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject,0);

        m_splineAnim.enabled            = false;
        m_aiNavBrain.enabled            = true;
        m_carScript.enabled             = true;
        m_propulsion.enabled            = true;
        m_skCarCtrl.enabled             = false;
        m_carVisDyn.enabled             = true;
        m_aiChaseBehaviour.enabled      = true;

        float playerSpeed = 75f;
        if( EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null ) 
        {
            playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
        }

        // When the boss ends up within 30 units of the player, the target is raised by 35. For
        // example, a player speed of 60 becomes 95.
        if( Vector3.Distance( transform.position, EchoServiceLocator.singleton.PlayerCar.transform.position ) < 30 ) {
            playerSpeed += 35;
        }

        m_carScript.SetTargetSpeed( playerSpeed );
        // The body heading and the undercarriage are both turned 180 degrees for the turret phase.
        // DeactivateSplineOutController turns the undercarriage a further 180 degrees and sets the
        // heading back to 0.
        m_carVisDyn.BodyHeading      = 180;
        m_undercarriage.transform.Rotate(transform.up,180.0f);
        m_aiNavBrain.ForceToLane    = 2;

        m_animator.SetTrigger("StartTurretFire");
        m_turretFireManager.enabled = true;
                
        m_turnOutTimer              = m_turnOutInterval;
    }

    void ActivateSplineOutController()
    {
        m_splineAnim.tVal           = 0;
        // The spline starts at the car's current speed so the handover keeps the same pace.
        m_splineAnim.Velocity       = m_carScript.Speed;                 
        m_splineAnim.Acceleration   = 0;
        m_splineAnim.SplineGameObject = Instantiate<GameObject>(m_splinePrefabOut);
        m_splineAnim.SplineGameObject.transform.position = m_splinePrefabOut.transform.position;
        m_splinePrefabPos            = m_splinePrefabOut.transform.position;        

        m_mineFireManager.enabled       = false;
        m_missileFireManager.enabled    = false;

        // Unlike the turn-in, the spline takes over at once, with no lane wait.
        m_splineAnim.enabled            = true;
        m_skCarCtrl.enabled             = true;
        m_aiNavBrain.enabled            = false;
        m_carScript.enabled             = false;
        m_propulsion.enabled            = false;
        m_carVisDyn.enabled             = false;
        m_aiChaseBehaviour.enabled      = false;

        // Setting the flag stops LateUpdate from moving this spline. It is placed once below,
        // relative to the player, and then stays fixed in the world.
        m_stopSplineMovement            = true;       

        m_animator.SetTrigger("StopTurretFire");
        m_turretFireManager.enabled = false;
        
        m_playerOffsetZ         = transform.position.z - EchoServiceLocator.singleton.PlayerCar.transform.position.z;
        // Example: prefab z 10, player z 500 and boss 25 ahead place the spline at z 535.
        m_splineAnim.SplineGameObject.transform.position = new Vector3( m_splinePrefabPos.x, 
                                                                        m_splinePrefabPos.y, 
                                                                        m_splinePrefabPos.z + EchoServiceLocator.singleton.PlayerCar.transform.position.z + m_playerOffsetZ );
    }

    void DeactivateSplineOutController(SKCmd cmd)
    {
        VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject,0);

        m_splineAnim.enabled            = false;
        m_aiNavBrain.enabled            = true;
        m_carScript.enabled             = true;
        m_propulsion.enabled            = true;
        m_skCarCtrl.enabled             = false;
        m_carVisDyn.enabled             = true;
        m_aiChaseBehaviour.enabled      = true;

        m_mineFireManager.enabled       = true;
        m_missileFireManager.enabled    = true;

        float playerSpeed = 75f;
        if( EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null ) {
            playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
        }    
        m_carScript.Speed           = playerSpeed+15f;
        m_carVisDyn.BodyHeading     = 0;
        m_undercarriage.transform.Rotate(transform.up,180.0f);
        // Setting ForceToLane to -1 releases the lane lock set during the turn-in and turret
        // phases.
        m_aiNavBrain.ForceToLane    = -1;

        m_turnInTimer               = m_turnInInterval;
    }

    void Update()
    {
        if( m_inDelayedDeath )
            return;

        // Runs at most once. For example, 74 of 100 health gives 0.74, which spawns the damage
        // effect under the boss. Health above 75% or an already-set flag skips it.
        if( !m_damaged && m_healthComp.Health / m_healthComp.FullHealth < 0.75f )
        {
            if(m_damagePfxPrefab != null) {
                GameObject pfx      = Instantiate( m_damagePfxPrefab, transform );
                pfx.transform.localPosition = m_damagePfxPrefab.transform.localPosition;    
            }

            m_damaged = true;
        }

        // While either timer is running, Update returns here, so the lane wait and body banking
        // below only run once both timers have reached zero.
        if( m_turnInTimer > 0 ) {
            m_turnInTimer -= Time.deltaTime;

            if( m_turnInTimer <= 0 ) {
                ActivateSplineInController();
            }

            return;
        }
        else if( m_turnOutTimer > 0 ) {
            m_turnOutTimer -= Time.deltaTime;
            if( m_turnOutTimer <= 0 )
            {
                ActivateSplineOutController();
            }

            return;
        }

        // During the spline-in wait, the countdown only advances on frames where the nav brain
        // reports the target lane.
        if( m_waitForTargetLaneTimer > 0 && m_aiNavBrain.CurrentLane == m_splineTargetLane )
        {
            m_waitForTargetLaneTimer -= Time.deltaTime;

            if( m_waitForTargetLaneTimer <= 0 ) {
                m_splineAnim.enabled            = true;
                m_skCarCtrl.enabled             = true;
                m_aiNavBrain.enabled            = false;
                m_carScript.enabled             = false;
                m_propulsion.enabled            = false;
                m_carVisDyn.enabled             = false;
                m_aiChaseBehaviour.enabled      = false;

                // Captures the current gap so LateUpdate moves the spline along with the player
                // from this point on.
                m_playerOffsetZ         = transform.position.z - EchoServiceLocator.singleton.PlayerCar.transform.position.z;
            }
        }

        // Body roll follows the spline bank smoothly: each frame it moves 10% of the remaining
        // angle toward GetBank, using LerpAngle so it turns through the shorter way around 360.
        if( m_splineAnim.enabled == true && m_splineAnim.Velocity != 0)
        {
            var euler     = m_body.transform.localRotation.eulerAngles;
            float zAngle  = m_splineAnim.GetBank( m_bankLookAheadScalar, m_bankAmplifier, m_maxBank );
            float bank    = Mathf.LerpAngle( euler.z, zAngle, 0.1f);

            m_body.transform.localRotation = Quaternion.Euler( euler.x, euler.y, bank );
        }
    }

    void LateUpdate()
    {
        // While the boss is off the spline, coming closer than m_minDistFromPlayer (45 by default)
        // sets the target speed to the player's speed plus 35. If the locator or player car is
        // missing, 75 + 35 is used instead.
        if( m_splineAnim.enabled == false ) 
        {
            float distFromPlayer = Vector3.Distance(transform.position,EchoServiceLocator.singleton.PlayerCar.transform.position);
            if( distFromPlayer < m_minDistFromPlayer ) 
            {
                float playerSpeed = 75f;
                if( EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null ) {
                    playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
                }
                playerSpeed += 35;
                m_carScript.SetTargetSpeed(playerSpeed);
            }
        }

        // During the delayed death the spline keeps following the player even after
        // StopSplineMovement has been set.
        if( !m_stopSplineMovement || m_inDelayedDeath ) {
            if(m_splineAnim.SplineGameObject != null) {
                m_splineAnim.SplineGameObject.transform.position = new Vector3( m_splinePrefabPos.x, 
                                                                                m_splinePrefabPos.y, 
                                                                                m_splinePrefabPos.z + EchoServiceLocator.singleton.PlayerCar.transform.position.z + m_playerOffsetZ );
            }
        }
    }

    public void HealthWentToZero(string hitByType)
    {
        // Only the first call acts. It locks out Update's timer logic and switches off navigation
        // and all three weapon managers.
        if( m_inDelayedDeath == false ) {
            m_inDelayedDeath    = true;
            m_aiNavBrain.enabled = false;
            m_mineFireManager.enabled = false;
            m_missileFireManager.enabled = false;
            m_turretFireManager.enabled = false;

            if( m_destroyFxPrefab != null ) 
            {
                // The effect spawns at the prefab's stored position used as an offset from the
                // boss, raised 1 unit, and receives the boss's current speed. DontRequireReceiver
                // means the send raises no error when nothing on the marker handles SetSpeed.
                Vector3 spawnpos        = m_destroyFxPrefab.transform.position + transform.position;
                spawnpos.y              += 1.0f;
                GameObject deathMarker  = Instantiate( m_destroyFxPrefab, spawnpos, m_destroyFxPrefab.transform.rotation );
                deathMarker.SendMessage( "SetSpeed", m_carScript.Speed, SendMessageOptions.DontRequireReceiver );

                float selfDestructTime          = 0;
                SelfDestruct selfDestructComp   = deathMarker.GetComponent<SelfDestruct>();

                if( selfDestructComp ) {
                    selfDestructTime = selfDestructComp.selfdestruct_in;
                } else {
                    // Exterminate is only called here when the marker has no SelfDestruct
                    // component. The delay is the ParticleSystem's duration, or 1 s when there is
                    // no ParticleSystem.
                    ParticleSystem ps = deathMarker.GetComponent<ParticleSystem>();
                    selfDestructTime  = ps != null ? ps.duration : 1.0f;
                    VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate( deathMarker, selfDestructTime );
                }                
            }
        }
    }
}
}
