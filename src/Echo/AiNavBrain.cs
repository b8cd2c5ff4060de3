/*
 * Steers an AI car sideways between lanes 0..4 while it drives forward. Each frame Update reads
 * the current lane from the x position and eases m_steeringCurrent toward m_steeringTarget. Once
 * the car has settled in its target lane and a route exists, Update may start a lane change from a
 * bump request, a forced lane, the centre grid's path or a buzziness roll. LateUpdate then
 * rebuilds three AiNavGrid searches for the next Update: one from the target lane and one from
 * each lane beside it. FixedUpdate moves the Rigidbody's x toward m_steeringCurrent. Lightning
 * hits stun the car and switch off its cached FireManagers until the timer ends or the car is
 * blown up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Echo
{
    public class AiNavBrain : MonoBehaviour
    {
        /// <summary>
        /// Search bias shared with the three grids. FavorLeft and FavorRight fix the sideways order
        /// tried by AiNavNode.traverse, TrackPlayer aims at the player's lane, and Random flips a
        /// coin at each node. MaxTypes is the exclusive upper bound for Random.Range, so random
        /// picks only return the first four values.
        /// </summary>
        public enum RoadCoverage
        {
            Random = 0,
            FavorLeft,
            FavorRight,
            TrackPlayer,
            MaxTypes
        }

        /// <summary>
        /// Replaced at random every 4 to 7 seconds by updateRoadCoverageFavoring, except for
        /// BossGhost cars, which keep the TrackPlayer value set in Start.
        /// </summary>
        private RoadCoverage m_roadCoverage = RoadCoverage.Random;
        private AiChaserSpawnerScript.AiType m_type;
        /// <summary>
        /// Subtracted from 1 and clamped to 0..1 to scale how fast the smoothed steering step
        /// follows its goal while steering; a value of 1 or more freezes the smoothed step at its
        /// current value.
        /// </summary>
        [SerializeField]
        private float m_slugishness = 0.0f;
        /// <summary>
        /// When set, Start and every Update narrow the usable lanes to 1..3. This limits the
        /// lane-change checks, bump requests and the grids' sideways links.
        /// </summary>
        [SerializeField]
        private bool m_center3LanesOnly = false;
        /// <summary>
        /// Rebuilt each LateUpdate. m_navGrid searches from the target lane, and the side grids
        /// search from one lane to either side. A side grid is skipped when the car's lane is at
        /// that edge, and it then keeps its last contents.
        /// </summary>
        protected AiNavGrid m_navGrid;
        protected AiNavGrid m_navGridLeft;
        protected AiNavGrid m_navGridRight;
        /// <summary>
        /// These are world x positions, not lane indices. The target is a lane centre or a
        /// pushed-away point, and the current value is the eased x that FixedUpdate pulls the
        /// Rigidbody toward.
        /// </summary>
        protected float m_steeringCurrent = 0.0f;
        protected float m_steeringTarget = 0.0f;
        protected int m_currentLane = 0;
        protected int m_leftmostLane = 0;
        private bool m_centerBlocked = false;
        protected GameObject m_zapPFX;
        protected GameObject m_stunPFX;
        /// <summary>
        /// Seconds of stun left. While positive, Update starts no voluntary lane changes; when it
        /// reaches zero, the car either blows up or turns its weapons back on.
        /// </summary>
        protected float m_stunTimer = 0.0f;
        private float m_CoverageChangeTimer = 0.0f;
        protected bool m_stunShouldExplode = false;
        /// <summary>
        /// FireManagers that were enabled when Start last ran. Stuns switch off and later restore
        /// exactly this set, so managers disabled at Start stay off.
        /// </summary>
        protected List<FireManager> m_enabledFireManagers;

        /// <summary>
        /// Steering tuning. The smoother is the Lerp factor toward the per-frame goal step, and the
        /// goal step is m_steeringDelta plus m_steeringBlockerDelta for each unit of blocker scalar
        /// (0..3).
        /// </summary>
        protected float m_steeringSmoother = 0.075f;
        protected float m_steeringDelta = 0.2f;
        protected float m_steeringBlockerDelta = 0.35f;
        protected bool m_sideSwiped = false;
        /// <summary>
        /// Lanes run 0..4 to match AiNavGrid's five columns, unless m_center3LanesOnly narrows
        /// them.
        /// </summary>
        protected int m_rightmostLane = 4;
        /// <summary>
        /// At most this many path nodes, counted from the start node, are read by the need and
        /// dontNeed steering checks.
        /// </summary>
        protected int m_maxCellLookAhead = 5;
        /// <summary>
        /// -1 means no forced lane. Any other value makes Update walk the car one lane at a time
        /// toward it, overriding path and buzziness choices.
        /// </summary>
        private int m_forceToLane = -1;
        protected CarScript m_car;

        protected int m_targetLane = 0;
        /// <summary>
        /// Eased per-frame change of m_steeringCurrent; it is also sent to CarVisualDynScript as
        /// the heading.
        /// </summary>
        protected float m_smoothedSteeringDelta = 0.0f;
        /// <summary>
        /// These record whether the last lane change came from a side grid, so
        /// calculateBlockerScalar reads the blocker distance from that grid.
        /// </summary>
        protected bool m_usedLeftGrid = false;
        protected bool m_usedRightGrid = false;
        /// <summary>
        /// Per-frame chance, as a 0..1 fraction, that a car with nothing else to do tries an
        /// optional lane change.
        /// </summary>
        public float m_buzziness = 0.0f;

        private bool m_bumpPlayerLeft = false;
        private bool m_bumpPlayerRight = false;
        /// <summary>
        /// Lane a bump request aims for; Update clears the bump flags once the car's lane equals
        /// it.
        /// </summary>
        private int m_bumpPlayerTargetLane = -1;

        public bool CenterBlocked { get { return m_centerBlocked; } }

        public int CurrentLane { get { return m_currentLane; } }

        public int TargetLane
        {
            get { return m_targetLane; }
            set { m_targetLane = value; }
        }

        public float SteeringCurrent { get { return m_steeringCurrent; } }

        public AiChaserSpawnerScript.AiType AiCarType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public int ForceToLane
        {
            get { return m_forceToLane; }
            set { m_forceToLane = value; }
        }

        /// <summary>
        /// Unity raises OnEnable before Start, and OnEnable also calls this method. On the first
        /// activation Start therefore runs twice, and it runs once more on each later re-enable, so
        /// every step here must tolerate repeats.
        /// </summary>
        void Start()
        {
            // A car disabled while stunned comes back unstunned, as at the stun's expiry, so the
            // cache below finds its weapons enabled and no leftover stun blows it up.
            if (m_stunTimer > 0)
            {
                m_stunTimer = 0.0f;
                m_enabledFireManagers.ForEach(x => x.enabled = true);
                if (m_stunPFX != null)
                {
                    VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_stunPFX);
                }
            }

            // Only managers on active children that are enabled at this moment are cached.
            m_enabledFireManagers = gameObject.GetComponentsInChildren<FireManager>().ToList().FindAll(x => x.enabled);

            //lets not apply random steering behaviors to boss spawns, it makes that fight way too easy
            if (m_type == AiChaserSpawnerScript.AiType.BossGhost)
            {
                m_roadCoverage = RoadCoverage.TrackPlayer;
            }
            else
            {
                // Range with int arguments excludes the upper bound, so this picks one of the four
                // real modes.
                m_roadCoverage = (RoadCoverage)UnityEngine.Random.Range(0, (int)RoadCoverage.MaxTypes);
            }

            // A zero timer makes the first Update re-roll the mode for non-boss cars, so this pick
            // lasts at most one frame for them.
            m_CoverageChangeTimer = 0;

            m_navGrid = new AiNavGrid();
            m_navGridLeft = new AiNavGrid();
            m_navGridRight = new AiNavGrid();

            m_navGrid.AiRoadCoverage = m_roadCoverage;
            m_navGridLeft.AiRoadCoverage = m_roadCoverage;
            m_navGridRight.AiRoadCoverage = m_roadCoverage;
            // Starting both steering values at the current x keeps the car from sliding toward a
            // stale target.
            m_steeringCurrent = m_steeringTarget = transform.position.x;

            m_car = gameObject.GetComponent<CarScript>();

            // Current and target lane start equal, so no lane change is pending.
            m_currentLane = m_targetLane = MathHelper.calculateLane(transform.position.x);

            if (m_center3LanesOnly)
            {
                m_leftmostLane = 1;
                m_rightmostLane = 3;
            }
        }


        /// <summary>
        /// OnEnable
        /// </summary>
        void OnEnable()
        {
            // Re set up the GameObject because we are recycling EnemeyAttacker prefabs
            Start();
        }


        /// <summary>
        /// OnDestroy
        /// </summary>
        protected virtual void OnDestroy()
        {
            // A Player-tagged object never reports to the AI spawner.
            if (gameObject.CompareTag("Player"))
            {
                return;
            }

            float deathDelay = 0.0f;
            // Boss brains pass their HealthComp death delay to SmartAiDied; all other cars report
            // a zero delay.
            if (GetComponent<BossGhostBrain>() != null || GetComponent<BossCreamAiBrain>() != null)
            {
                deathDelay = GetComponent<HealthComp>().DeathDelay;
            }

            EchoServiceLocator.singleton.AiSpawner.SmartAiDied(this.gameObject, deathDelay);
        }

        /// <summary>
        /// Order matters here. Lane and steering are updated before the lane choices read
        /// m_currentLane, and those choices read grids built by the previous frame's LateUpdate.
        /// </summary>
        protected virtual void Update()
        {
            if (m_center3LanesOnly)
            {
                m_leftmostLane = 1;
                m_rightmostLane = 3;
            }
            m_currentLane = MathHelper.calculateLane(transform.position.x);

            updateSteeringDeltas();

            updateRoadCoverageFavoring();

            float steerValue = m_smoothedSteeringDelta;

            CarVisualDynScript carVis = this.gameObject.GetComponent<CarVisualDynScript>();
            if (carVis)
            {
                // The visual heading is the eased steering step, so the body leans while crossing
                // lanes and straightens as the step decays.
                carVis.SetNewHeadingValue(steerValue);
            }

            // A finished bump is cleared before the decisions below, so the car does not keep
            // pushing past the bump lane.
            if (m_currentLane == m_bumpPlayerTargetLane)
            {
                m_bumpPlayerLeft = false;
                m_bumpPlayerRight = false;
            }

            // This forced-lane pass has no stun check, so a forced car keeps stepping toward its
            // lane while stunned. If it starts a change, m_targetLane moves and the gate below
            // stays shut this frame.
            if (m_forceToLane != -1)
            {
                if(m_currentLane == m_targetLane)
                {
                    // A successful search reaches row 9 from row 0 through at least ten nodes, and
                    // a failed one pops every node. Depth is therefore either 0 or at least 10, so
                    // a value above 6 means a route exists.
                    if (m_navGrid.GetPathStackDepth() > 6)
                    {

                        if (m_forceToLane != -1)
                        {
                            if (m_currentLane < m_forceToLane)
                            {
                                if (clearToRight(m_currentLane, 2))
                                {
                                    initiateRightLaneChange(false, 1);
                                }
                            }
                            else if (m_currentLane > m_forceToLane)
                            {
                                if (clearToLeft(m_currentLane, 2))
                                {
                                    initiateLeftLaneChange(false, 1);
                                }
                            }
                        }
                    }
                }
            }

            // Lane choices start only when the car has settled in its target lane, has a route and
            // is not stunned. At most one lane change begins per frame.
            if (m_currentLane == m_targetLane && m_navGrid.GetPathStackDepth() > 6 && m_stunTimer <= 0.0f)
            {
                //If we have been ahead by X number of nav nodes in the z direction (meaning there are 6 cubes stacked vertically from our origin to the what we see as our target)
                if (m_forceToLane == -1)
                {
                    // A pending bump wins and skips the clearance check. Otherwise the car moves
                    // only if the adjacent lane is clear two rows ahead and the centre path turns
                    // that way within its look-ahead.
                    if ((m_bumpPlayerLeft && m_currentLane != m_bumpPlayerTargetLane) || (clearToLeft(m_currentLane, 2) && needToSteerLeft(m_navGrid, m_currentLane)))
                    {
                        initiateLeftLaneChange(false, 1);
                    }
                    else if ((m_bumpPlayerRight && m_currentLane != m_bumpPlayerTargetLane) || (clearToRight(m_currentLane, 2) && needToSteerRight(m_navGrid, m_currentLane)))
                    {
                        initiateRightLaneChange(false, 1);
                    }
                    else if (UnityEngine.Random.Range(0, 100) < m_buzziness * 100.0f)
                    {
                        // Reached on the buzziness roll. Range(0, 100) gives 0..99, so m_buzziness
                        // 0.25 passes on the values 0..24, which is 25 chances in 100 per frame.
                        bool canGoLeft = false;
                        // An optional move needs six clear rows beside the car. It also needs a
                        // path in the left grid that never goes right of the current lane, or the
                        // mirror case in the right grid; an empty side path also passes.
                        bool canGoRight = false;

                        //do another grid search, but this time move one space over.  If the path doesn't change, we can switch to that lane
                        if (clearToLeft(m_currentLane, 6) && dontNeedToSteerRight(m_navGridLeft, m_currentLane))
                        {
                            canGoLeft = true;
                        }

                        if (clearToRight(m_currentLane, 6) && dontNeedToSteerLeft(m_navGridRight, m_currentLane))
                        {
                            canGoRight = true;
                        }

                        // FavorLeft and FavorRight take the random branch here too; their bias
                        // shows only in the order in which the grids search sideways.
                        if (m_roadCoverage == RoadCoverage.TrackPlayer)
                        {
                            // TrackPlayer will occassionally favor lanes that track the player
                            UpdateTrackPlayerSteering(canGoLeft, canGoRight);
                        }
                        else
                        {
                            // Completely random lane changes or favoring left/right
                            UpdateRandomSteering(canGoLeft, canGoRight);
                        }
                    }
                }
                else
                {
                    // A forced lane overrides path and buzziness choices; when the adjacent two
                    // rows are blocked, the car simply waits for a later frame.
                    if (m_currentLane < m_forceToLane)
                    {
                        if (clearToRight(m_currentLane, 2))
                        {
                            initiateRightLaneChange(false, 1);
                        }
                    }
                    else if (m_currentLane > m_forceToLane)
                    {
                        if (clearToLeft(m_currentLane, 2))
                        {
                            initiateLeftLaneChange(false, 1);
                        }
                    }
                }
            }

            // Runs every frame, even while stunned, and after the lane choices, so its push can
            // overwrite the steering target they set.
            UpdateStayOutOfPlayerSpaceLogic();


            // The frame on which the timer crosses zero ends the stun exactly once.
            if (m_stunTimer > 0)
            {
                m_stunTimer -= Time.deltaTime;
                if (m_stunTimer <= 0.0f)
                {
                    // An exploding stun spawns the shared shockwave at this car and blows it up,
                    // so its weapons are not re-enabled.
                    if (m_stunShouldExplode)
                    {
                        Instantiate(EchoServiceLocator.singleton.StunShockwavePrefab, this.transform.position, EchoServiceLocator.singleton.StunShockwavePrefab.transform.rotation);
                        m_car.BlowUpCar();
                    }
                    else
                    {
                        for (int i = 0; i < m_enabledFireManagers.Count; i++)
                        {
                            m_enabledFireManagers[i].enabled = true;
                        }
                    }

                    // In both outcomes the stun effect is passed to Exterminate.
                    if(m_stunPFX != null)
                    {
                        VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_stunPFX);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps an AI car from overlapping the player sideways by moving it out of a 2-unit band
        /// at once. Its steering adopts the new x so it does not slide back.
        /// </summary>
        private void UpdateStayOutOfPlayerSpaceLogic()
        {
            // don't duck out of own way
            if (this.gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject)
            {
                return;
            }

            Vector3 playerCarPosition = EchoServiceLocator.singleton.PlayerCar.transform.position;

            // Only cars within 2 world units of the player along z are affected. At that range the
            // transform position is rewritten every frame, even when it is unchanged.
            if (Mathf.Abs(playerCarPosition.z - this.transform.position.z) < 2.0f)
            {
                Vector3 pos = this.transform.position;
                // Example: an xDelta of -0.5 is under xDist on the left, so x drops by 1.5 and the
                // car ends exactly 2 units left of the player. An xDelta of exactly 0 takes
                // neither push branch.
                float xDelta = this.transform.position.x - playerCarPosition.x;
                float xDist = 2.0f;

                // too close to the left of the player, nudge over to the left
                if (xDelta < 0.0f && Mathf.Abs(xDelta) < xDist)
                {
                    pos.x -= (xDist - Mathf.Abs(xDelta)) ;
                    m_steeringCurrent = pos.x;
                    m_steeringTarget = pos.x;
                }
                // too close to the right of the player
                else if (xDelta > 0.0f && Mathf.Abs(xDelta) < xDist)
                {
                    pos.x += (xDist - Mathf.Abs(xDelta));
                    m_steeringCurrent = pos.x;
                    m_steeringTarget = pos.x;
                }
                else if (m_steeringCurrent == m_steeringTarget && m_targetLane != m_currentLane)
                {
                    // I think we should be able to just change lanes
                    m_targetLane = m_currentLane;
                }

                // After a push, FixedUpdate holds the car here because m_steeringCurrent equals
                // the new x. The third branch only resyncs a pending target lane when steering has
                // already settled.
                this.transform.position = pos;
            }


        }

        /// <summary>
        /// Counts down a 4 to 7 second timer. On expiry it re-rolls the mode and copies it to all
        /// three grids so their next searches use it; BossGhost cars are excluded.
        /// </summary>
        private void updateRoadCoverageFavoring()
        {
            if (m_type == AiChaserSpawnerScript.AiType.BossGhost)
            {
                return;
            }

            m_CoverageChangeTimer -= Time.deltaTime;
            if (m_CoverageChangeTimer <= 0.0f)
            {
                m_CoverageChangeTimer = UnityEngine.Random.Range(4.0f, 7.0f);
                m_roadCoverage = (RoadCoverage)UnityEngine.Random.Range(0, (int)RoadCoverage.MaxTypes);
                m_navGrid.AiRoadCoverage = m_roadCoverage;
                m_navGridLeft.AiRoadCoverage = m_roadCoverage;
                m_navGridRight.AiRoadCoverage = m_roadCoverage;
            }
        }

        /// <summary>
        /// Steps one lane toward the player's lane if that side passed the checks, and does nothing
        /// in the same lane. Update calls this only once settled, so m_targetLane equals
        /// m_currentLane here.
        /// </summary>
        private void UpdateTrackPlayerSteering(bool _canGoLeft, bool _canGoRight)
        {
            int playerLane = MathHelper.calculateLane(EchoServiceLocator.singleton.PlayerCar.transform.position.x);
            if (playerLane > m_targetLane)
            {
                // Move right towards Player Lane
                if (_canGoRight)
                {
                    initiateRightLaneChange(true, 1);
                }
            }
            else if (playerLane < m_targetLane)
            {
                // Move left towards Player Lane
                if (_canGoLeft)
                {
                    initiateLeftLaneChange(true, 1);
                }
            }
        }

        /// <summary>
        /// Picks a side at random when both are allowed, otherwise the allowed side, otherwise
        /// makes no change.
        /// </summary>
        private void UpdateRandomSteering(bool _canGoLeft, bool _canGoRight)
        {
            if (_canGoLeft && _canGoRight == true)
            {
                //set a random direction to go
                if (UnityEngine.Random.Range(0, 100) > 50)
                {
                    // Range(0, 100) > 50 is true for 51..99, so left is picked on 49 of 100 rolls
                    // and right on 51.
                    initiateLeftLaneChange(true, 1);
                }
                else
                {
                    initiateRightLaneChange(true, 1);
                }
            }
            else if (_canGoLeft == true)
            {
                initiateLeftLaneChange(true, 1);
            }
            else if (_canGoRight == true)
            {
                initiateRightLaneChange(true, 1);
            }
        }

        /// <summary>
        /// Moves left only when the left checks passed; _canGoRight is not read.
        /// </summary>
        private void FavorLeftSteering(bool _canGoLeft, bool _canGoRight)
        {
            if (_canGoLeft == true)
            {
                initiateLeftLaneChange(true, 1);
            }
        }

        /// <summary>
        /// Moves right only when the right checks passed; _canGoLeft is not read.
        /// </summary>
        private void FavorRightSteering(bool _canGoLeft, bool _canGoRight)
        {
            if (_canGoRight == true)
            {
                initiateRightLaneChange(true, 1);
            }
        }

        /// <summary>
        /// Requests a one-lane move left, which Update starts without checking clearance. The
        /// request is ignored when the car is already at the leftmost lane.
        /// </summary>
        public void BumpPlayerToLeft()
        {
            if (m_currentLane > m_leftmostLane)
            {
                m_bumpPlayerLeft = true;
                m_bumpPlayerTargetLane = m_currentLane - 1;
            }
        }

        public void BumpPlayerToRight()
        {
            if (m_currentLane < m_rightmostLane)
            {
                m_bumpPlayerRight = true;
                m_bumpPlayerTargetLane = m_currentLane + 1;
            }
        }

        /// <summary>
        /// Sets the target lane depth lanes to the left and uses its centre, ((lane * 10) - 20)
        /// feet converted by FeetToMeters, as the steering target. Lane 0 maps to -20 feet, lane 2
        /// to 0 and lane 3 to 10. Callers confirm first that the lane exists, through clearToLeft
        /// or the bump guard.
        /// </summary>
        protected void initiateLeftLaneChange(bool _usedLeftGrid = false, int depth = 1)
        {
            m_usedLeftGrid = _usedLeftGrid;
            m_usedRightGrid = false;
            m_targetLane = m_currentLane - depth; // go from 2 to 0 to jump over a lane. Used for Behemoth
            m_steeringTarget = ((m_targetLane * 10.0f) - 20.0f) * MathHelper.FeetToMeters;
        }

        /// <summary>
        /// Mirror of the left change; lane 4 maps to +20 feet.
        /// </summary>
        protected void initiateRightLaneChange(bool _usedRightGrid = false, int depth = 1)
        {
            m_usedRightGrid = _usedRightGrid;
            m_usedLeftGrid = false;
            m_targetLane = m_currentLane + depth; // go from 2 to 4 to jump over a lane. Used for Behemoth
            m_steeringTarget = ((m_targetLane * 10.0f) - 20.0f) * MathHelper.FeetToMeters;
        }

        /// <summary>
        /// Returns 3 minus the first blocked row among rows 0..2 of the car's lane, or 0 if none is
        /// blocked, so nearer blockers make the car steer faster. It reads the grid behind the last
        /// lane change.
        /// </summary>
        protected float calculateBlockerScalar()
        {
            AiNavGrid ourGrid = m_navGrid;

            //try to steer 
            if (m_usedLeftGrid)
            {
                ourGrid = m_navGridLeft;
            }
            else if (m_usedRightGrid)
            {
                ourGrid = m_navGridRight;
            }

            //find how far away the first blocker was
            int firstBlockedRow = 3;

            for (int z = 0; z < 3; z++)
            {
                if (ourGrid.getNode(m_currentLane, z).getBlocked())
                {
                    firstBlockedRow = z;
                    break;
                }
            }

            // Example: a blocker in row 0 gives 3, a blocker in row 2 gives 1, and no blocker
            // gives 3 - 3 = 0.
            float modifier = 3 - firstBlockedRow;
            return modifier;
        }

        /// <summary>
        /// Moves m_steeringCurrent toward m_steeringTarget by an eased step each frame and snaps it
        /// to the target on overshoot. Once the target is reached, it resyncs the target lane.
        /// </summary>
        protected void updateSteeringDeltas()
        {
            // Example: a sluggishness of 0.5 gives 0.5, so the Lerp factor is 0.075 * 0.5 = 0.0375
            // per frame.
            float slugScalar = Mathf.Clamp(1.0f - m_slugishness, 0.0f, 1.0f);

            float blockerScalar = calculateBlockerScalar();

            float steeringDeltaCalc = 0.0f;

            if (m_steeringTarget < m_steeringCurrent)
            {
                // Example: a blocker scalar of 3 makes the goal step -(0.2 + 0.35 * 3) = -1.25.
                // With the defaults, the smoothed step moves 7.5% of the way toward it each frame.
                steeringDeltaCalc = -m_steeringDelta - (m_steeringBlockerDelta * blockerScalar);
                m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, steeringDeltaCalc, m_steeringSmoother * slugScalar);

                m_steeringCurrent += m_smoothedSteeringDelta;
                // Snapping leaves the two values exactly equal, which the equality tests below and
                // in UpdateStayOutOfPlayerSpaceLogic rely on.
                if (m_steeringCurrent < m_steeringTarget)
                {
                    m_steeringCurrent = m_steeringTarget;
                    steeringDeltaCalc = 0.0f;
                }
            }
            else if (m_steeringTarget > m_steeringCurrent)
            {
                steeringDeltaCalc = m_steeringDelta + (m_steeringBlockerDelta * blockerScalar);
                m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, steeringDeltaCalc, m_steeringSmoother * slugScalar);

                m_steeringCurrent += m_smoothedSteeringDelta;
                if (m_steeringCurrent > m_steeringTarget)
                {
                    m_steeringCurrent = m_steeringTarget;
                    steeringDeltaCalc = 0.0f;
                }
            }
            else
            {
                // Once settled, the step decays by 20% of itself per frame, regardless of
                // sluggishness.
                m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, 0.0f, 0.2f);
            }

            //see if we got to the point that we are now not moving and our target lane is not our currentLane, no matter what system change to
            //our current lane to be the target
            if (m_currentLane != m_targetLane && m_steeringTarget == m_steeringCurrent)
            {
                // Steering has stopped, but the lane from position differs from the target, for
                // example after a push. The target is reset so the decision gate in Update can
                // open again.
                m_targetLane = m_currentLane;
            }
        }

        /// <summary>
        /// Returns false at or past the leftmost lane. Otherwise it checks rows 0.._depth-1 of the
        /// lane to the left in the centre grid and fails on the first blocked node that counts.
        /// </summary>
        protected bool clearToLeft(int _lane, int _depth)
        {
            bool clearToLeft = true;
            if (_lane <= m_leftmostLane)
            {
                clearToLeft = false;
            }
            else
            {
                for (int z = 0; z < _depth; z++)
                {
                    AiNavNode node = m_navGrid.getNode(_lane - 1, z);
                    if (node.getBlocked())
                    {
                        // For every car except BossGhost, any blocked node counts. A BossGhost
                        // ignores nodes blocked by Fodder-tagged objects or nodes with no blocker
                        // object.
                        if ((node.getBlocker() && !node.getBlocker().CompareTag("Fodder")) || m_type != AiChaserSpawnerScript.AiType.BossGhost)
                        {
                            //one negative and we can't do it
                            clearToLeft = false;
                            break;
                        }
                    }
                }
            }
            return clearToLeft;
        }

        /// <summary>
        /// Mirror of clearToLeft for the lane to the right; it returns false at or past the
        /// rightmost lane.
        /// </summary>
        protected bool clearToRight(int _lane, int _depth)
        {
            bool clearToRight = true;
            if (_lane >= m_rightmostLane)
            {
                clearToRight = false;
            }
            else
            {
                for (int z = 0; z < _depth; z++)
                {
                    AiNavNode node = m_navGrid.getNode(_lane + 1, z);
                    if (node.getBlocked())
                    {
                        if ((node.getBlocker() && !node.getBlocker().CompareTag("Fodder")) || m_type != AiChaserSpawnerScript.AiType.BossGhost)
                        {
                            //one negative and we can't do it
                            clearToRight = false;
                            break;
                        }
                    }
                }
            }
            return clearToRight;
        }

        /// <summary>
        /// Returns true if any of the first min(m_maxCellLookAhead, path depth) path nodes lies
        /// right of _lane. The index is the step along the path, not the row, so sideways steps use
        /// up look-ahead. An empty path returns false.
        /// </summary>
        protected bool needToSteerRight(AiNavGrid _navGrid, int _lane)
        {
            int pathDepth = _navGrid.GetPathStackDepth();
            //the path is only a certain lenght, so find the min
            int maxCellLookAhead = m_maxCellLookAhead;
            if (maxCellLookAhead > pathDepth)
            {
                maxCellLookAhead = pathDepth;
            }

            for (int z = 0; z < maxCellLookAhead; z++)
            {
                //do we have to steer right?
                if (_navGrid.getPathX(z) > _lane)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of needToSteerRight, looking for a path node left of _lane.
        /// </summary>
        protected bool needToSteerLeft(AiNavGrid _navGrid, int _lane)
        {
            int pathDepth = _navGrid.GetPathStackDepth();
            //the path is only a certain lenght, so find the min
            int maxCellLookAhead = m_maxCellLookAhead;
            if (maxCellLookAhead > pathDepth)
            {
                maxCellLookAhead = pathDepth;
            }

            for (int z = 0; z < maxCellLookAhead; z++)
            {
                //do we have to steer left?
                if (_navGrid.getPathX(z) < _lane)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact negation of needToSteerRight. It returns true when no examined path node lies
        /// right of _lane, including when the path is empty.
        /// </summary>
        protected bool dontNeedToSteerRight(AiNavGrid _navGrid, int _lane)
        {
            int pathDepth = _navGrid.GetPathStackDepth();
            //the path is only a certain lenght, so find the min
            int maxCellLookAhead = m_maxCellLookAhead;
            if (maxCellLookAhead > pathDepth)
            {
                maxCellLookAhead = pathDepth;
            }

            for (int z = 0; z < maxCellLookAhead; z++)
            {
                //do we have to steer right?
                if (_navGrid.getPathX(z) > _lane)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Exact negation of needToSteerLeft; an empty path also returns true.
        /// </summary>
        protected bool dontNeedToSteerLeft(AiNavGrid _navGrid, int _lane)
        {
            int pathDepth = _navGrid.GetPathStackDepth();
            //the path is only a certain lenght, so find the min
            int maxCellLookAhead = m_maxCellLookAhead;
            if (maxCellLookAhead > pathDepth)
            {
                maxCellLookAhead = pathDepth;
            }

            for (int z = 0; z < maxCellLookAhead; z++)
            {
                //do we have to steer left?
                if (_navGrid.getPathX(z) < _lane)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns on the Fodder collision damage in OnCollisionEnter; the flag stays set until a
        /// later call clears it.
        /// </summary>
        public void SetSideSwipedFlag(bool _val)
        {
            m_sideSwiped = _val;
        }

        /// <summary>
        /// Drives only x from m_steeringCurrent. The x and z velocity are zeroed each step while y
        /// is kept, and the clamp below forces the position's y to 0.
        /// </summary>
        void FixedUpdate()
        {
            Rigidbody rgbd = GetComponent<Rigidbody>();

            //try to zero out x velocity from running into other cars
            rgbd.velocity = new Vector3(0.0f, rgbd.velocity.y, 0.0f);

            Vector3 deltaPos = new Vector3(m_steeringCurrent - rgbd.position.x, 0.0f, 0.0f);
            // The gap is scaled by fixedDeltaTime over 0.03333. A 0.02 s step closes 60% of it,
            // and a 0.03333 s step closes all of it.
            rgbd.position += deltaPos * Time.fixedDeltaTime / 0.03333f;

            //keep the car on the screen
            float clampDist = 22.0f;

            //only changing for behemoth since he does swipe attack
            if (m_type == AiChaserSpawnerScript.AiType.Behemoth)
            {
                clampDist = 20.0f;
            }
            // Keeps x within ±22 feet converted to meters, or ±20 feet for Behemoth. Lane centres
            // run from -20 to +20 feet, so a normal car can sit 2 feet past an outer lane.
            rgbd.position = new Vector3(Mathf.Clamp(rgbd.position.x, -clampDist * MathHelper.FeetToMeters, clampDist * MathHelper.FeetToMeters), 0.0f, rgbd.position.z);
        }



        /// <summary>
        /// Runs after every Update, so the grids describe this frame's obstacles and target lane;
        /// the next frame's Update and calculateBlockerScalar read them.
        /// </summary>
        void LateUpdate()
        {
            m_navGrid.init(m_leftmostLane, m_rightmostLane);
            m_navGrid.populateGrid(this.gameObject, m_targetLane);
            m_navGrid.findPath();

            //see if we can use the left grid
            int ourLane = MathHelper.calculateLane(this.transform.position.x);
            // The edge test uses the lane from position, while each search starts from the target
            // lane; a skipped side grid keeps its previous path.
            if (ourLane > m_leftmostLane)
            {
                m_navGridLeft.init(m_leftmostLane, m_rightmostLane);
                m_navGridLeft.populateGrid(this.gameObject, m_targetLane, true, false);
                m_navGridLeft.findPath();
            }

            //see if we can use the right grid
            if (ourLane < m_rightmostLane)
            {
                m_navGridRight.init(m_leftmostLane, m_rightmostLane);
                m_navGridRight.populateGrid(this.gameObject, m_targetLane, false, true);
                m_navGridRight.findPath();
            }
        }

        /// <summary>
        /// Only while m_sideSwiped is set, touching a Fodder-tagged object costs this car 30
        /// health, credited to its own car object.
        /// </summary>
        public void OnCollisionEnter(Collision _collision)
        {
            // AI cars colliding with sideswipers will cause them to hit things
            if (_collision.gameObject.CompareTag("Fodder") && m_sideSwiped == true)
            {
                HealthComp health = gameObject.GetComponent<HealthComp>();
                if (health)
                {
                    health.TakeDamage(30.0f, _collision, m_car.gameObject, "Fodder");
                }
            }
        }

        /// <summary>
        /// Tracks the lane restriction of the road tile whose child collider was entered last.
        /// Trigger colliders without a RoadTileScript parent leave the value as it is.
        /// </summary>
        public void OnTriggerEnter(Collider _other)
        {
            GameObject parent = null;
            if (_other.gameObject.transform.parent)
            {
                parent = _other.gameObject.transform.parent.gameObject;
            }

            if (parent)
            {
                RoadTileScript road = parent.GetComponent<RoadTileScript>();
                if (road)
                {
                    if (road.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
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

        /// <summary>
        /// Each hit sets whether the stun ends in an explosion and spawns the zap effect if none
        /// exists. A positive stunTime restarts the timer, spawns the stun effect if none exists
        /// and switches off the cached weapons; a zero stunTime only zaps.
        /// </summary>
        public void HitByLightning(GameObject zapPFXPrefab, GameObject stunPFXPrefab, float stunTime, bool explode)
        {
            m_stunShouldExplode = explode;

            if (m_zapPFX == null && zapPFXPrefab != null)
            {
                m_zapPFX = Instantiate(zapPFXPrefab);
                m_zapPFX.transform.SetParent(this.transform);
                m_zapPFX.transform.localPosition = zapPFXPrefab.transform.localPosition;
                m_zapPFX.transform.localRotation = Quaternion.identity;
            }

            if (stunTime > 0.0f)
            {
                m_stunTimer = stunTime;
                if (m_stunPFX == null && stunPFXPrefab != null)
                {
                    m_stunPFX = Instantiate(stunPFXPrefab);
                    m_stunPFX.transform.SetParent(this.transform);
                    m_stunPFX.transform.localPosition = stunPFXPrefab.transform.localPosition;
                    m_stunPFX.transform.localRotation = Quaternion.identity;
                }
                for (int i = 0; i < m_enabledFireManagers.Count; i++)
                {
                    m_enabledFireManagers[i].enabled = false;
                }
            }
        }

        /// <summary>
        /// Removes only the zap effect; the stun effect and timer are left to Update.
        /// </summary>
        public void LightningDone()
        {
            if (m_zapPFX != null)
            {
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_zapPFX);
            }
        }
    }
}
