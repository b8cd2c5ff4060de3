/*
 * Runs a chained lightning attack from the firing car. It lasts while its duration remains, or for
 * as long as the fire manager's TuneLevel is zero or more. Each frame it takes the nearest AI cars
 * in the car's TargetCone and cuts the chain at the first hop longer than the level's jump radius.
 * It then refreshes, stuns or drops existing bolts, spawns a new bolt for each hop on a fixed
 * interval, and applies damage per second scaled by frame time. Level data comes from
 * LightningWeaponManifest, indexed by the player's weapon level or by TuneLevel. FireManager must
 * be assigned before Start, because Start and Update both use it. The IProjectile setters ignore
 * their arguments.
 */
using System;
using System.Collections.Generic;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class LightningProjectile : MonoBehaviour, IProjectile
    {
        /// <summary>
        /// Instantiated under a bolt source when the source has no LightningBoltScript of its own.
        /// </summary>
        [SerializeField]
        private GameObject m_lightningGeneratorPrefab;
        /// <summary>
        /// Shape settings from here to m_boltInterval are copied into every LightningBoltParameters
        /// a BoltEntry creates.
        /// </summary>
        public int m_generations = 8;
        public int m_boltCount = 3;
        public float m_chaosFactor = 0.06f;
        public float m_trunkWidth = 0.2f;
        public float m_glowIntensity = 0.3f;
        public float m_glowWidthMultiplier = 4.0f;
        public float m_forkedness = 0.1f;
        public float m_fadePercent = 0.15f;
        public float m_growthMultiplier;
        public float m_boltInterval = 0.15f;
        [SerializeField]
        private float m_damagePerSecond = 10f;
        private string m_weaponId = "lightningWeapon";

        /// <summary>
        /// Counts down only while TuneLevel is negative. Its ratio to m_totalTime is sent to the
        /// HUD each frame.
        /// </summary>
        private float m_remainingTime;
        private float m_totalTime = 1;
        private TargetCone m_targetCone;

        /// <summary>
        /// Starts at 0, so the first Update spawns bolts straight away.
        /// </summary>
        private float m_boltTimer;

        private LightningFireManager m_fireManager;
        private List<BoltEntry> m_boltEntries = new List<BoltEntry>();

        /// <summary>
        /// One link of the chain from a source to a target. It creates m_boltCount bolts but keeps
        /// only the last one in Bolt, which Update uses to track the link.
        /// </summary>
        private class BoltEntry
        {
            public LightningBoltParameters[] LightningParameters;
            public LightningBolt Bolt;
            public GameObject Source;
            public GameObject Target;

            public LightningBoltScript m_lightningBoltScript;

            public BoltEntry(LightningProjectile projectile, GameObject source, GameObject target, float duration)
            {
                Source = source;
                Target = target;
                // Reuses a LightningBoltScript already on the source or its children. Otherwise it
                // instantiates the generator as a child with a zeroed local transform.
                m_lightningBoltScript = source.gameObject.GetComponentInChildren<LightningBoltScript>();

                if (m_lightningBoltScript == null)
                {
                    GameObject theLightningGo = Instantiate(projectile.LightningGeneratorPrefab, source.transform);
                    m_lightningBoltScript = theLightningGo.GetComponent<LightningBoltScript>();
                    m_lightningBoltScript.transform.localPosition = Vector3.zero;
                    m_lightningBoltScript.transform.localRotation = Quaternion.identity;
                    m_lightningBoltScript.transform.localScale = Vector3.one;
                }

                float halfDuration = 0;
                System.Random random = new System.Random();
                // Splits the duration across the bolts, with a floor of one 30 fps frame. With the
                // duration 0.3 s passed by GenerateBolt and 3 bolts, each bolt gets 0.1 s.
                float boltDuration = Mathf.Max(1.0f / 30.0f, duration / projectile.m_boltCount);
                LightningParameters = new LightningBoltParameters[projectile.m_boltCount];
                for (int i = 0; i < projectile.m_boltCount; i++)
                {
                    LightningParameters[i] = new LightningBoltParameters();
                    // Both ends are raised 1 unit above the car pivots.
                    LightningParameters[i].Start = Source.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
                    LightningParameters[i].End = Target.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
                    LightningParameters[i].Generations = projectile.m_generations;
                    // A single bolt uses the exact duration. Several bolts each get a random
                    // 0.8–1.2 times it, so 0.08–0.12 s in the example above.
                    LightningParameters[i].LifeTime = (projectile.m_boltCount == 1 ? boltDuration : boltDuration * (((float)random.NextDouble() * 0.4f) + 0.8f));
                    LightningParameters[i].Delay = 0.0f;
                    LightningParameters[i].ChaosFactor = projectile.m_chaosFactor;
                    LightningParameters[i].TrunkWidth = projectile.m_trunkWidth;
                    LightningParameters[i].GlowIntensity = projectile.m_glowIntensity;
                    LightningParameters[i].GlowWidthMultiplier = projectile.m_glowWidthMultiplier;
                    LightningParameters[i].Forkedness = projectile.m_forkedness;
                    // Each bolt gets its own random generator, seeded from Unity's Random, so
                    // bolts created in the same frame get different seeds.
                    LightningParameters[i].Random = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
                    LightningParameters[i].FadePercent = projectile.m_fadePercent;
                    LightningParameters[i].GrowthMultiplier = projectile.m_growthMultiplier;

                    // Overwritten on each pass, so only the final bolt's lifetime decides when
                    // Update treats the link as finished.
                    Bolt = m_lightningBoltScript.CreateLightningBolt(LightningParameters[i]);
                    halfDuration += boltDuration * (((float)random.NextDouble() * 0.8f) + 0.4f);
                }
            }
        }

        public GameObject LightningGeneratorPrefab
        {
            get { return m_lightningGeneratorPrefab; }
        }

        public LightningFireManager FireManager
        {
            get
            {
                return m_fireManager;
            }

            set
            {
                m_fireManager = value;
            }
        }

        public GameObject GameObj
        {
            get
            {
                return this.gameObject;
            }
        }

        /// <summary>
        /// Sets the first duration from the manifest entry for the player's current weapon level
        /// and starts the sound.
        /// </summary>
        private void Start()
        {
            m_targetCone = m_fireManager.Car.GetComponent<TargetCone>();
            LightningWeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<LightningWeaponManifest>();
            int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(m_weaponId);
            m_remainingTime = manifest.Levels[level].Duration;
            m_totalTime = m_remainingTime;
            EchoServiceLocator.singleton.SoundManager.PlayClip("Lightning weapon");
        }

        public void SetWeaponUpgradeCategory(int _value) { }

        public void SetTypeId(string typeId) { }

        public void SetLauncher(GameObject launcher) { }

        public void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius) { }

        private void GenerateBolt(GameObject source, GameObject target)
        {
            // Each batch of bolts lasts twice the spawn interval, so consecutive batches overlap.
            BoltEntry boltEntry = new BoltEntry(this, source, target, m_boltInterval * 2);
            m_boltEntries.Add(boltEntry);
        }

        private void Update()
        {
            // A TuneLevel of zero or more keeps the weapon running whatever the remaining time.
            // When the check fails, the else branch removes the projectile.
            if (m_fireManager.TuneLevel >= 0 || m_remainingTime > 0)
            {
                if (m_fireManager.TuneLevel < 0)
                {
                    m_remainingTime -= Time.deltaTime;
                }

                // Update HUD
                EchoSignalManager.Instance.EmitSignal<string, float>("WeapAmmoPercentUpdated", m_weaponId, m_remainingTime / m_totalTime);

                // Read each frame, and TuneLevel replaces the player's weapon level when it is
                // set.
                LightningWeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<LightningWeaponManifest>();
                int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(m_weaponId);

                if (m_fireManager.TuneLevel >= 0)
                {
                    level = m_fireManager.TuneLevel;
                }

                // The list holds only AI cars; the chain starts at the firing car, so the jump
                // radius is measured from it to the first target.
                List<GameObject> targets = m_targetCone.GetClosestXAiInCone(manifest.Levels[level].ChainNumber, manifest.Levels[level].MaxRange);
                // Chain distance check, manually clear out far away targets
                for (int i = 0; i < targets.Count; ++i)
                {
                    // Example: the car is 5 from A, A is 20 from B, and the jump radius is 15.
                    // Then B and everything after it are removed, leaving only A.
                    float distance = Vector3.Distance((i == 0 ? m_fireManager.Car.gameObject : targets[i - 1]).transform.position, targets[i].transform.position);
                    if (distance > manifest.Levels[level].JumpRadius)
                    {
                        targets.RemoveRange(i, targets.Count - i);
                        break;
                    }
                }

                // Walks backwards so that RemoveAt does not skip entries. A finished bolt, or one
                // whose source or target is gone or no longer in the chain, releases its target
                // via LightningDone. A live one is re-aimed and keeps stunning its target.
                for (int i = m_boltEntries.Count - 1; i >= 0; i--)
                {
                    if (m_boltEntries[i].Bolt == null)
                    {
                        if (m_boltEntries[i].Target != null)
                        {
                            AiNavBrain aiNavBrain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
                            if (aiNavBrain != null)
                            {
                                aiNavBrain.LightningDone();
                            }
                        }
                        m_boltEntries.RemoveAt(i);
                    }
                    else if (m_boltEntries[i].Source == null || m_boltEntries[i].Target == null || !targets.Contains(m_boltEntries[i].Target))
                    {
                        if (m_boltEntries[i].Target != null)
                        {
                            AiNavBrain aiNavBrain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
                            if (aiNavBrain != null)
                            {
                                aiNavBrain.LightningDone();
                            }
                        }
                        // A bolt still alive but off the chain is destroyed explicitly. Finished
                        // bolts in the branch above only need their entry removed.
                        m_boltEntries[i].m_lightningBoltScript.DestroyBolt(m_boltEntries[i].Bolt);
                        m_boltEntries.RemoveAt(i);
                    }
                    else
                    {
                        Vector3 diff = m_boltEntries[i].Target.transform.position - m_boltEntries[i].Source.transform.position;
                        m_boltEntries[i].Bolt.SetRotation(Quaternion.LookRotation(diff));

                        AiNavBrain aiNavBrain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
                        if (aiNavBrain != null)
                        {
                            // Looks up the hit effects for this AI type, falling back to the entry
                            // keyed by MaxTypes as the default.
                            LightningFireManager.ClassHitPFX classHitPFX = m_fireManager.ClassHitPFXList.Find(x => x.AiCarType == aiNavBrain.AiCarType);
                            if (classHitPFX == null)
                            {
                                classHitPFX = m_fireManager.ClassHitPFXList.Find(x => x.AiCarType == AiChaserSpawnerScript.AiType.MaxTypes);
                            }
                            // The last argument is true only at level 8.
                            aiNavBrain.HitByLightning(classHitPFX.ZapPFXPrefab, classHitPFX.StunPFXPrefab, manifest.Levels[level].StunTime, level == 8);
                        }
                    }
                }

                // When the timer runs out, each hop gets a new bolt, starting at the car, and the
                // timer is reset to the interval.
                m_boltTimer -= Time.deltaTime;
                if (m_boltTimer <= 0.0f)
                {
                    for (int i = 0; i < targets.Count; i++)
                    {
                        GenerateBolt((i == 0 ? m_fireManager.Car.gameObject : targets[i - 1]), targets[i]);
                    }
                    m_boltTimer = m_boltInterval;
                }

                for (int i = 0; i < targets.Count; i++)
                {
                    // Example: 10 damage per second, modifier 1.5 and a 0.016 s frame give 0.24
                    // damage to each chained target that frame.
                    float damage = m_damagePerSecond * manifest.Levels[level].DamageModifier * Time.deltaTime;
                    HealthComp hc = targets[i].GetComponent<HealthComp>();
                    hc.TakeDamage(damage, targets[i].transform.position, m_fireManager.Car.gameObject, m_weaponId);
                }
            }
            else
            {
                TALDEVANGameObject.Exterminate(gameObject, 0);
            }
        }
    }
}
