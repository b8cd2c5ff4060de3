/*
 * A lobbed projectile carried along a spline by an SKSplineAnimator. It ends either when that
 * animator signals completion or when it directly hits a fodder, AI car or player with a
 * HealthComp that is not part of its own car. On destruction it always spawns a ground-level
 * shockwave, plays the explosion sound and removes the spline object. The directly hit object is
 * added to the shockwave's skip list, so it takes the direct-hit damage rather than the
 * shockwave's.
 */
using UnityEngine;
using SplineKitPro;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class LobProjectile : MonoBehaviour, IProjectile
    {
        [SerializeField]
        private float m_damageAtCenter = 100;
        [SerializeField]
        private GameObject m_shockwavePrefab;
        [SerializeField]
        private GameObject m_hitSfx;

        private GameObject m_shockwaveObj;
        private GameObject m_directHitObj;

        private string m_weaponId = "lobWeapon";


        // NOTE: If we need multiples of these, we need to store them on this script (Or this needs to be accessible at the ProjectileManager layer)
        private SKSplineAnimator m_splineAnim;
        /// <summary>
        /// Set by the launcher. When it is null, every car counts as a valid target and damage
        /// carries no source object.
        /// </summary>
        private CarScript m_car;
        public CarScript Car
        {
            get { return m_car; }
            set { m_car = value; }
        }

        void Awake()
        {
            // The completion signal is broadcast for every animator, so the handler compares
            // against this projectile's own animator.
            SKSplineSignalManager.Instance.SubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
        }

        void Start()
        {
            m_splineAnim = GetComponent<SKSplineAnimator>();
        }

        /// <summary>
        /// Runs for both ways of ending, so the shockwave and explosion sound happen whether the
        /// lob lands or hits something.
        /// </summary>
        void OnDestroy()
        {
            SpawnShockwave();
            EchoServiceLocator.singleton.SoundManager.PlayClip("LOB explosion");

            // clean up our spline
            if (m_splineAnim != null && m_splineAnim.Spline != null)
            {
                TALDEVANGameObject.Exterminate(m_splineAnim.Spline.gameObject, 0);
            }
            SKSplineSignalManager.Instance.UnsubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
        }

        public void OnSplineAnimComplete(SKSplineAnimator splineAnim)
        {
            if (m_splineAnim == splineAnim)
            {
                TALDEVANGameObject.Exterminate(this.gameObject, 0);
            }
        }

        public void SetWeaponUpgradeCategory(int _value) { }

        public void SetTypeId(string typeId) { }

        public void SetLauncher(GameObject launcher) { }

        public void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius) { }


        private void SpawnShockwave()
        {
            if (m_shockwavePrefab != null)
            {
                // The shockwave is placed at ground height below the projectile, whatever its
                // height when it is destroyed.
                Vector3 spawnPosition = new Vector3(transform.position.x, 0.0f, transform.position.z);
                m_shockwaveObj = Instantiate(m_shockwavePrefab, spawnPosition, m_shockwavePrefab.transform.rotation);
                Shockwave shockwaveScript = m_shockwaveObj.GetComponent<Shockwave>();
                shockwaveScript.DamageAtCenter = m_damageAtCenter;


                if (m_directHitObj != null)
                {
                    shockwaveScript.AddToSkipList(m_directHitObj);
                }
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            GameObject other_go = other.gameObject;
            if (other_go.CompareTag("Fodder") || other_go.CompareTag("AiCar") || other_go.CompareTag("Player"))
            {
                // NOTE: we care about this specific part of the player (for now, c'mon!)
                HealthComp hc = other_go.GetComponent<HealthComp>();
                if (hc != null)
                {
                    CarScript targetCarScript = other_go.GetComponentInParent<CarScript>();
                    // Ignores colliders under the projectile's own car. When no car is set,
                    // anything with health counts.
                    if (m_car == null || m_car != targetCarScript)
                    {
                        // Hit a fodder
                        m_directHitObj = other_go;
                        SimpleLogChannels.SLC.Log("PROJECTILE HIT: " + other_go.name, "Lob", LogType.Log);
                        float directHitDamageModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponDirectHitDamageModifier(m_weaponId);
                        // A direct-hit modifier of 0 means none is configured, so the general
                        // damage modifier is used. For example, 100 times 1.2 gives 120 damage.
                        if (directHitDamageModifier == 0f)
                        {
                            directHitDamageModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier(m_weaponId);
                        }
                        float damage = m_damageAtCenter * directHitDamageModifier;
                        hc.TakeDamage(damage, transform.position, m_car == null ? null : m_car.gameObject, m_weaponId);
                        TALDEVANGameObject.Exterminate(this.gameObject, 0);
                    }
                }
            }
        }
    }
}
