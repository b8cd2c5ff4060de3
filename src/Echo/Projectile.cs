/*
 * Moves a pooled projectile each frame, optionally steers it toward a target, and finds hits by
 * raycasting back along the step it just took. SetLauncher must get a non-null launcher before
 * flight, because the launcher car's speed it captures is added to the z movement every frame.
 * SetTarget, SetTypeId and SetWeaponUpgradeCategory supply homing, damage type and upgrade
 * scaling. InitializeForActivate runs from Start and again from OnPoolGet. A hit stacks damage
 * modifiers, spawns an effect, applies damage, emits ProjectileHit and removes the projectile at
 * once.
 */
using UnityEngine;
using VelvaLia.Util.API;
using DG.Tweening;
using VelvaLia.Util.Impl;
using VelvaLia.Extentions;
using VelvaLia.Util;
using VelvaLia.Math;
using VelvaLia.IO;

namespace Echo
{
    public class Projectile : MonoBehaviour, IPoolable, IProjectile
    {
        #region PUBLIC_EDITOR_VARS
        [SerializeField] private GameObject m_hitFxPrefab = null;
        /// <summary>
        /// Returned by GetInitialPoolSize to the pool that reuses these objects.
        /// </summary>
        [SerializeField] private int m_initialPoolSize = 5;
        [SerializeField] private float m_damage = 10f;
        [SerializeField] private string m_weaponId = string.Empty;
        [SerializeField] private float m_speed = 50f;
        /// <summary>
        /// Seconds after activation until the prefab factory removes the projectile, unless a hit
        /// or a cleanup trigger removes it first.
        /// </summary>
        [SerializeField] private float m_duration = 4f;
        #endregion //PUBLIC_EDITOR_VARS

        #region PRIVATE_VARS
        private string m_typeId;
        private GameObject m_launcher;
        private GameObject m_target;
        private float m_activeTime;
        /// <summary>
        /// Added to the z component of each frame's movement, so the projectile keeps the launcher
        /// car's speed on top of its own; it is 1 when the launcher has no CarScript above it.
        /// </summary>
        private float m_launcherSpeedAtLaunch;
        private Vector3 m_movement;
        /// <summary>
        /// Unit heading that is set from transform.forward on activation and replaced by the
        /// steered forward while tracking.
        /// </summary>
        private Vector3 m_normalizedMovementDirVec;
        private Vector3 m_prevTrans;
        /// <summary>
        /// Zeroed on activation and captured on the first Update, then compared with the current
        /// heading to detect a turn of more than 90 degrees.
        /// </summary>
        private Vector3 m_startingMovementDirVec;
        private int m_weaponUpgradeCategory;
        #endregion //PRIVATE_VARS

        #region PROPERTIES
        public float Damage { get { return m_damage; } set { m_damage = value; } }
        public float Speed { get { return m_speed; } set { m_speed = value; } }
        public float Duration { get { return m_duration; } set { m_duration = value; } }
        public GameObject HitFxPrefab { get { return m_hitFxPrefab; } set { m_hitFxPrefab = value; } }
        public string WeaponId { get { return m_weaponId; } }
        public GameObject Launcher { get { return m_launcher; } }
        #endregion //PROPERTIES

        #region UNITY_CALLBACKS
        private void InitializeForActivate()
        {
            // Schedules removal m_duration seconds from now; a pooled reuse schedules it again
            // because OnPoolGet calls this method too.
            EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, m_duration);
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            m_normalizedMovementDirVec = transform.forward;
            // Zero marks the starting heading as unset until Update captures it.
            m_startingMovementDirVec = Vector3.zero;
            m_prevTrans = transform.position;
            m_activeTime = 0f;
            // Sound volume follows the current SFX setting each time the projectile is activated.
            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.volume = EchoServiceLocator.singleton.SoundManager.SFXVolume;
            }
        }
        // Use this for initialization
        void Start()
        {
            InitializeForActivate();
        }

        private void OnDestroy()
        {
            
        }


        /// <summary>
        /// Negative defaults mean no homing: Update only steers when a target is set and a smoother
        /// is above zero, and a homing radius of -1 means there is no distance limit.
        /// </summary>
        float m_pitchSmoother = -1;
        float m_headingSmoother = -1;
        float m_homingRadius = -1;
        float m_targetSpeed = 0f;
        public void SetWeaponUpgradeCategory(int _value) { m_weaponUpgradeCategory = _value; }
        public void SetTypeId(string typeId) { m_typeId = typeId; }
        /// <summary>
        /// launcher must not be null, since GetComponentInParent is called on it directly.
        /// </summary>
        public void SetLauncher(GameObject launcher) { m_launcher = launcher; CarScript carScript = launcher.GetComponentInParent<CarScript>(); if (carScript != null) {m_launcherSpeedAtLaunch = carScript.Speed; } else { m_launcherSpeedAtLaunch = 1; } }
        public void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius) 
        { 
            m_target = target; 
            m_pitchSmoother = pitchSmoother;
            m_headingSmoother = headingSmoother;
            m_homingRadius = homingRadius;
            // The weapon's homing modifier scales both smoothers, e.g. smoothers 2 and 1.5 with a
            // modifier of 2 become 4 and 3.
            if (!string.IsNullOrEmpty(m_weaponId))
            {
                float homingModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponHomingModifier(m_weaponId);
                m_pitchSmoother *= homingModifier;
                m_headingSmoother *= homingModifier;
            }
            if (m_target != null)
            {
                CarScript targetCar = m_target.GetComponentInParent<CarScript>();
                if (targetCar != null)
                {
                    m_targetSpeed = targetCar.Speed;
                }
            }
        }

        void Update()
        {
            // Are we active and were we located as standard fodder?  If so, locate ourselves like other fodder.
            if (m_target == null || m_pitchSmoother <= 0)
            {
                Vector3 trans = transform.position;
                trans.y = Mathf.Lerp(trans.y, 1f, 0.1f);
                transform.position = trans;
            }
            m_activeTime += Time.deltaTime;
            if (m_target != null)
            {
                // Tracking stops once both smoothers are zero, which UpdateTracking sets within 5
                // units of the target.
                if (m_pitchSmoother > 0f || m_headingSmoother > 0f)
                {
                    UpdateTracking();
                }
            }
            // Captured after the first tracking step, so the 90-degree turn check is measured from
            // the heading on the first active frame.
            if (m_startingMovementDirVec.magnitude == 0f)
            {
                m_startingMovementDirVec = m_normalizedMovementDirVec;
            }
            UpdateMovement();
        }
        #endregion //UNITY_CALLBACKS

        #region PRIVATE_METHODS
        private void UpdateMovement()
        {
            // Speed is recomputed every frame, so a changed weapon speed modifier takes effect
            // mid-flight.
            float finalSpeed = m_speed;
            if (!string.IsNullOrEmpty(m_weaponId))
            {
                float speedModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponSpeedModifier(m_weaponId);
                finalSpeed *= speedModifier;
            }
            // Only an AI-tagged launcher's inherited speed is reduced, and it is halved on each
            // frame that the heading points toward negative z.
            if (m_normalizedMovementDirVec.z < 0f)
            {
                CarScript launcherCar = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                if (launcherCar && launcherCar.CompareTag("AiCar"))
                {
                    m_launcherSpeedAtLaunch = m_launcherSpeedAtLaunch * 0.5f;
                }
            }
            m_movement = m_normalizedMovementDirVec * finalSpeed;
            // LookRotation needs a non-zero vector, so zero speed leaves the rotation unchanged;
            // the launcher speed is added afterwards and does not affect facing.
            if (m_movement.magnitude > 0f)
            {
                transform.rotation = Quaternion.LookRotation(m_movement);
            }
            
            m_movement.z += m_launcherSpeedAtLaunch;

            // The pre-move position is kept so the raycast can cover the segment just travelled.
            m_prevTrans = transform.position;
            transform.position += m_movement * Time.deltaTime;

            // Upgrade Projectile Collision
            Vector3 prevTransToCurrentTrans = transform.position - m_prevTrans;
            prevTransToCurrentTrans.Normalize();
            // Range grows with the square of the z part of the step direction: a step straight
            // along z gives 5, a 45-degree heading in the x-z plane gives about 2.5, and a purely
            // sideways step gives 0.
            float raycastRange = 5f * (prevTransToCurrentTrans.z * prevTransToCurrentTrans.z);
            // With zero weapon speed, the projectile sinks halfway toward y = 0 each frame and
            // casts 10 units along -z, from 10 units ahead of it back to its current position.
            if (finalSpeed == 0)
            {
                Vector3 position = transform.position;
                position.y = Mathf.Lerp(position.y, 0f, 0.5f);
                transform.position = position;
                prevTransToCurrentTrans = new Vector3(0, 0, -1);
                raycastRange = 10f;
            }
            Vector3 positionToCast = prevTransToCurrentTrans * raycastRange;
            Vector3 trans = transform.position;
            // Starting the ray range units back along the step direction makes it end at the
            // current position, so objects passed during the step are found.
            Vector3 rayOrigin = trans - positionToCast;
            RaycastHit hit;
            // Only fodder, player, AI car, static hazard and fodder ramp layers can be hit by the
            // raycast.
            int layerMask = LayerMask.GetMask(ePhysicsLayerName.Fodder.ToString());
            layerMask |= LayerMask.GetMask(ePhysicsLayerName.Player.ToString());
            layerMask |= LayerMask.GetMask(ePhysicsLayerName.AiCar.ToString());
            layerMask |= LayerMask.GetMask(ePhysicsLayerName.StaticHazard.ToString());
            layerMask |= LayerMask.GetMask(ePhysicsLayerName.FodderRamp.ToString());
            if (Physics.Raycast(rayOrigin, prevTransToCurrentTrans, out hit, raycastRange, layerMask))
            {
                HealthComp targetHealth = hit.collider.gameObject.GetComponent<HealthComp>();
                CarScript launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                CarScript hitCarScript = hit.collider.gameObject.GetComponentInParent<CarScript>();
                bool bAiVsAi = false;
                // A hit between two AI-tagged cars is ignored entirely, and the projectile flies
                // on.
                if (launcherCarScript && hitCarScript) { if (launcherCarScript.CompareTag("AiCar")) { if (hitCarScript.CompareTag("AiCar")) { bAiVsAi = true; } } }
                if (!bAiVsAi) {
                    // A projectile never damages its own launcher car; without a launcher car, any
                    // hit counts.
                    if (launcherCarScript == null || launcherCarScript != hitCarScript)
                    {
                        GameObject launchingCarRoot = null;
                        if (launcherCarScript != null)
                        {
                            launchingCarRoot = launcherCarScript.gameObject;
                        }
                        float computedDamage = m_damage;
                        if (launcherCarScript != null)
                        {
                            // e.g. base 10 with an upgrade percentage of 0.2 gives 12 before the
                            // weapon modifiers.
                            float upgradePercentage = launcherCarScript.GetWeaponUpgradePercentage(m_weaponUpgradeCategory);
                            // The launcher's weapon level; the weapon's modifiers below stack on it.
                            computedDamage = m_damage * (1 + upgradePercentage);
                        }
                        if (!string.IsNullOrEmpty(m_weaponId))
                        {
                            float damageMod = EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier(m_weaponId);
                            // Stacks on the upgraded damage, e.g. 10 base, no upgrade and modifier
                            // 1.5 give 15, then the consecutive-hit multiplier applies.
                            computedDamage *= damageMod;
                            if (launcherCarScript != null)
                            {
                                PlayerWeaponManager weaponMan = launcherCarScript.GetComponent<PlayerWeaponManager>();
                                if (weaponMan != null)
                                {
                                    // Consecutive-hit scaling applies only when the launcher's
                                    // streak belongs to this same weapon id and is above zero.
                                    if (weaponMan.ConsecutiveHitWeaponId == m_weaponId && weaponMan.ConsecutiveHitCount > 0)
                                    {
                                        computedDamage *= EchoServiceLocator.singleton.GameInfo.GetConsecutiveHitDamageModifier(m_weaponId, weaponMan.ConsecutiveHitCount);
                                    }
                                }
                            }
                        }
                        if (launcherCarScript != null && launcherCarScript == EchoServiceLocator.singleton.PlayerCar && launcherCarScript.KillerWeapons)
                        {
                            computedDamage *= 1e6f;
                        }
                        if (m_hitFxPrefab != null)
                        {
                            // The effect is raised 1 unit above the hit point and, on hits that
                            // are not cars, pulled 1 unit back along z.
                            Vector3 spawnPos = hit.point;
                            spawnPos.y += 1;
                            if (hitCarScript == null)
                            {
                                spawnPos.z -= 1;
                            }
                            Quaternion rot = transform.rotation;
                            GameObject fx = Instantiate(m_hitFxPrefab, spawnPos, rot);
                            if (hitCarScript != null)
                            {
                                // Parenting keeps the effect on the car as it moves.
                                fx.transform.SetParent(hitCarScript.transform);
                            }
                            ParticleSystem fxParticleSystem = fx.GetComponent<ParticleSystem>();
                            // Effect lifetime follows its particle system's duration, or 1 second
                            // if it has none.
                            float fxTime = (fxParticleSystem != null ? fxParticleSystem.duration : 1f);
                            fx.Exterminate(fxTime);
                        }
                        if (targetHealth)
                        {
                            // Damage is applied only when the hit collider's own GameObject has a
                            // HealthComp; the effect, signal and removal happen regardless.
                            targetHealth.TakeDamage(computedDamage, hit, launchingCarRoot, m_typeId);
                        }
                        EchoSignalManager.Instance.EmitSignal<Projectile, CarScript, CarScript>( // Generically for UX.
                            "ProjectileHit",
                            this,
                            launcherCarScript,
                            hitCarScript);
                        // Every type id except bullet01 plays the missile impact sound.
                        if (m_typeId != "bullet01")
                        {
                            EchoServiceLocator.singleton.SoundManager.PlayClip("Missile Impact", 128, 1f, false, true, true, true);
                        }
                        EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0f);
                    }
                }
            }

            // A heading turned more than 90 degrees from the starting heading removes the
            // projectile after 0.1 seconds, e.g. when homing swings it back past its target.
            if (Vector3.Dot(m_startingMovementDirVec, m_normalizedMovementDirVec) < 0f)
            {
                EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0.1f);
            }
        }

        private void UpdateTracking()
        {
            // Collider positions drive both the homing radius check and the 5-unit cutoff below.
            Vector3 targetPos = m_target.GetColliderPosition();
            Vector3 currentPos = gameObject.GetColliderPosition();
            Vector3 toTargetVec = targetPos - currentPos;
            if (m_homingRadius == -1 || toTargetVec.magnitude <= m_homingRadius)
            {
                Quaternion lookDir = Quaternion.LookRotation(toTargetVec);
                Vector3 lookAngles = lookDir.eulerAngles;
                // Each axis is eased separately from its current Euler angle toward the look
                // direction's angle, in radians; an axis whose smoother is not positive keeps its
                // angle, and roll is preserved.
                float pitch = transform.rotation.eulerAngles.x;
                if (m_pitchSmoother > 0f)
                {
                    pitch = Mathf.Rad2Deg * TALDEVANMath.SmoothEasyInAngle(pitch * Mathf.Deg2Rad, lookAngles.x * Mathf.Deg2Rad, m_pitchSmoother, Time.deltaTime * 0.003f);
                }
                float yaw = transform.rotation.eulerAngles.y;
                if (m_headingSmoother > 0f)
                {
                    yaw = Mathf.Rad2Deg * TALDEVANMath.SmoothEasyInAngle(yaw * Mathf.Deg2Rad, lookAngles.y * Mathf.Deg2Rad, m_headingSmoother, Time.deltaTime * 0.003f);
                }

                transform.rotation = Quaternion.Euler(new Vector3(pitch, yaw, transform.rotation.eulerAngles.z));
                // The new forward becomes the movement direction that UpdateMovement uses this
                // frame.
                m_normalizedMovementDirVec = transform.forward;

                // If we're close turn off tracking.
                if (toTargetVec.magnitude < 5f)
                {
                    // Zeroing the smoothers also re-enables the height easing toward 1 in Update,
                    // because pitch smoothing is no longer positive.
                    m_pitchSmoother = 0;
                    m_headingSmoother = 0;
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Physics collisions use only the base damage, with no upgrade, weapon modifiers or
            // hit effect, and skip the launcher's own car.
            HealthComp collisionHealth = collision.collider.gameObject.GetComponent<HealthComp>();
            if (collisionHealth != null)
            {
                // Projectile launcher is not in controller's sub-hierarchy...
                CarScript launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                CarScript collisionCarScript = collision.collider.gameObject.GetComponentInParent<CarScript>();
                if (launcherCarScript == null || launcherCarScript != collisionCarScript)
                {
                    collisionHealth.TakeDamage(m_damage, collision, launcherCarScript != null ? launcherCarScript.gameObject : null, m_typeId);
                    gameObject.Exterminate();
                }
            }
        }

        private void OnTriggerEnter(Collider _other)
        {
            // Entering a trigger tagged as the rear cleanup trigger removes the projectile at
            // once, unless it carries DontCleanUp.
            if (_other.CompareTag(ePhysicsTagName.PlayerRearCleanupTrigger.ToString()) && GetComponent<DontCleanUp>() == null)
            {
                EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0);
            }
        }

        private void OnTriggerExit(Collider _other)
        {
            // Leaving a player trigger counts as a near miss only for projectiles from a car other
            // than the player car; with no launcher car, no signal is sent.
            if (_other.CompareTag("Player") && _other.isTrigger) // Near Miss
            {
                CarScript launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                if (launcherCarScript != null && launcherCarScript != EchoServiceLocator.singleton.PlayerCar)
                {
                    EchoSignalManager.Instance.EmitSignal<Projectile>("ProjectileNearMiss", this);
                }
            }
        }
        #endregion //PRIVATE_METHODS

        #region IPoolable
        public int GetInitialPoolSize() { return m_initialPoolSize; }
        public PoolExpandType GetPoolExpandType() { return PoolExpandType.INCREMENT; }
        public void OnPoolCreate() {}
        /// <summary>
        /// Reuse re-runs the activation reset; the launcher, type id, smoothers and upgrade
        /// category keep their previous values until their setters run again.
        /// </summary>
        public void OnPoolGet() { InitializeForActivate(); }
        /// <summary>
        /// Only the target is cleared here, which turns homing off until SetTarget is called.
        /// </summary>
        public void OnPoolStart() { m_target = null; }
        public void OnRepool() {}
        #endregion
    }
}
