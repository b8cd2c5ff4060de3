/*
 * Holds an object's health, applies armor-scaled instant and per-second damage, and runs the death
 * sequence. The inspector's health value becomes the maximum in Awake and is restored in Start.
 * Every change then passes through AddDelta, which clamps to the maximum and updates the slider
 * and the optional ratio signal. On reaching zero it spawns the drop and explosion, emits reward
 * and player-death signals, schedules removal and sends HealthWentToZero. Per-second damage sits
 * in a list that Update drains frame by frame.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class HealthComp : MonoBehaviour
    {
        /// <summary>
        /// When false, death still runs its effects and signals but leaves the object in place.
        /// </summary>
        [SerializeField]
        bool m_destroyOnZeroHealth = true;
        
        /// <summary>
        /// Blocks only negative deltas, so healing still applies in god mode.
        /// </summary>
        bool m_godMode = false;

        /// <summary>
        /// When above zero, removal goes through PrefabFactory after this many seconds instead of
        /// following the explosion's lifetime.
        /// </summary>
        [SerializeField]
        float m_deathDelay = 0f;

        [SerializeField]
        float m_health;

        [SerializeField]
        private GameObject m_hitFxPrefab;

        [SerializeField]
        private GameObject m_destroyFxPrefab;

        public float DeathDelay
        {
            get { return m_deathDelay; }
        }

        [SerializeField]
        private Slider m_healthSlider;

        [SerializeField]
        private string m_onHealthChangeSignal;

        /// <summary>
        /// Replaced in Awake by the serialized m_health, so the value 10 only holds before Awake
        /// runs.
        /// </summary>
        private float m_fullHealth = 10f;

        [SerializeField]
        GameObject m_drop;

        public GameObject Drop
        {
            get
            {
                return m_drop;
            }
            set
            {
                m_drop = value;
            }
        }

        public GameObject HitFxPrefab
        {
            get
            {
                return m_hitFxPrefab;
            }
        }

        public bool GodMode
        {
            get
            {
                return m_godMode;
            }
            set
            {
                m_godMode = value;
            }
        }

        public float Health
        {
            get
            {
                return m_health;
            }
            set
            {
                m_health = value;
            }
        }

        public float FullHealth
        {
            get
            {
                return m_fullHealth;
            }
        }

        public void ResetHealth()
        {
            // Refills to m_fullHealth and refreshes the slider and signal; EnemyHeliBrain also
            // calls this from its Start.
            m_health = m_fullHealth;
            if(m_healthSlider != null)
			{
                m_healthSlider.value = m_health / m_fullHealth;
			}

            TryEmitHealthSignal();
        }

        void InitializeForActivate()
        {
            ResetHealth();
        }

        private void Awake()
        {
            // The serialized health becomes the maximum, and Start's ResetHealth then refills to
            // it.
            m_fullHealth = m_health;
        }

        private CarScript m_myCar;
        void Start()
        {
            m_myCar = gameObject.GetComponent<CarScript>();
            InitializeForActivate();
        }

		public void TakeDamage( float damage, Collision collision, GameObject fromCar, string hitByType )
		{
			if( m_myCar != null )
			{
				// Armor cuts damage by up to half, since the factor is 1 minus half the armor
				// fraction. At full armor, 10 damage becomes 5; at half of kMaxArmorLevel, it
				// becomes 7.5. The other overloads and TakeDamagePerSecond use the same factor.
				damage *= ( 1.0f - ( m_myCar.GetArmorLevel() / (float)CarScript.kMaxArmorLevel ) * 0.5f );
			}

            // Uses the first contact point, so the collision must carry at least one contact.
            AddDelta( -damage, collision.contacts[0].point, fromCar, hitByType );
        }

		public void TakeDamage( float damage, RaycastHit hitInfo, GameObject fromCar, string hitByType )
		{
			if( m_myCar != null )
			{
				damage *= ( 1.0f - ( m_myCar.GetArmorLevel() / (float)CarScript.kMaxArmorLevel ) * 0.5f );
			}
			
			AddDelta( -damage, hitInfo.point, fromCar, hitByType );
		}

		public void TakeDamage( float damage, Vector3 impactPos, GameObject fromCar, string hitByType )
		{
			if( m_myCar != null )
			{
				damage *= ( 1.0f - ( m_myCar.GetArmorLevel() / (float)CarScript.kMaxArmorLevel ) * 0.5f );
			}

            AddDelta( -damage, impactPos, fromCar, hitByType );
        }

		public void TakeDamagePerSecond( float dps, float duration, GameObject fromCar, string hitByType )
		{
			if( m_myCar != null )
			{
				dps *= ( 1.0f - ( m_myCar.GetArmorLevel() / (float)CarScript.kMaxArmorLevel ) * 0.5f );
			}

			// The damage is stored rather than applied; Update deals it each frame until the
			// duration runs out.
			m_dpsEntries.Add( new DPSEntry( dps, duration, fromCar, hitByType ) );
		}
		
		private class DPSEntry
		{
			public DPSEntry( float dps, float duration, GameObject fromCar = null, string hitByType = "" )
			{
				DPS = dps;
				DPSTimer = duration;
				FromCar = fromCar;
				HitByType = hitByType;
			}
			public float DPS;
			public float DPSTimer;
			
			public GameObject FromCar;
			public string HitByType;
		}
		private List<DPSEntry> m_dpsEntries = new List<DPSEntry>();

        private void Update()
        {
            // Walks backward so RemoveAt does not shift entries still to be visited. The last tick
            // runs a whole frame even past the duration: with 0.5 seconds and 0.2-second frames,
            // damage is dealt for 0.6 seconds.
            for (int i = m_dpsEntries.Count - 1; i >= 0; --i)
            {
                float damage = m_dpsEntries[i].DPS * Time.deltaTime;
                // Subtracted like the TakeDamage twins, so a positive dps deals damage.
                AddDelta(-damage, transform.position, m_dpsEntries[i].FromCar, m_dpsEntries[i].HitByType);
                m_dpsEntries[i].DPSTimer -= Time.deltaTime;
                if (m_dpsEntries[i].DPSTimer <= 0f)
                {
                    m_dpsEntries.RemoveAt(i);
                }
            }
        }

		public void AddDelta( float delta, Vector3 _impactPos, GameObject fromCar, string hitByType )
        {
            {
				// Objects whose names contain "Boss" ignore static hazard hits entirely, with no
				// flash and no health change.
				if( gameObject.name.Contains( "Boss" ) && hitByType == "StaticHazard" )
				{
					return;
				}

                if (delta < 0)
				{
					TakeDamageFlash tdf = GetComponent<TakeDamageFlash>();
					if( tdf != null )
					{
						tdf.Flash();
					}
				}

                float prevHealth = m_health;
                if( !m_godMode || delta > 0.0f )
                {
                    m_health += delta;
                }

                // Clamped to the maximum, so a heal of 1 at 9.5 of 10 only reaches 10.
                if (m_health > m_fullHealth)
                    m_health = m_fullHealth;

                // If health was already at or below zero, the delta is still applied but nothing
                // below runs, so hits arriving then repeat neither the updates nor the death
                // sequence.
                if (prevHealth <= 0)
                {
                    return;
                }
                
                if (m_healthSlider != null)
                {
                    m_healthSlider.value = m_health / m_fullHealth;
                }

                TryEmitHealthSignal();

                CarScript _carScript = gameObject.GetComponent<CarScript>();
				if( _carScript != null )
				{
					// Pickup heals skip the impact wobble.
					if( hitByType != "Pickup" )
					{
						// Bump it up slightly so it feels better.
						_carScript.WobbleImpact( _impactPos, hitByType );
					}
				}

                if (m_health <= 0.0f)
                {
                    if( m_drop != null )
                    {
                        // The drop appears 1 unit above this object, with its rotation.
                        Instantiate( m_drop, new Vector3( transform.position.x, transform.position.y + 1f , transform.position.z ), transform.rotation );
                    }
				
                    if( fromCar != null )
                    {
                        // Only kills by an object tagged "Player" emit the reward signal; other or
                        // null attackers give none.
                        if( fromCar.CompareTag( "Player" ) )
                        {
                            // Copter gets 25 coins.
                            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>( "PlayerDestroyedObj", gameObject, 25, false, hitByType );
                        }
                    }

                    if (gameObject.CompareTag("Player"))
                    {
                        EchoSignalManager.Instance.EmitSignal<string>( "SetStateTrigger", "Player Dieing" );
					
                        if( fromCar != null )
						{
							// If the player dies to an object whose name contains BossCream or
							// BossJet, the lose title is also raised.
							if( fromCar.name.Contains( "BossCream" ) || fromCar.name.Contains( "BossJet" ) )
							{
								EchoSignalManager.Instance.EmitSignal( "kDisplayYouLoseTitle" );
							}
						}
                    }

                    if (m_destroyFxPrefab != null)
                    {
                        Vector3 explodePosition = _impactPos;
                        Quaternion explodeRotation = transform.rotation;
                        // If it is the player, raise the explosion so it looks like an explosion and not a ramp
						if( gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject )
						{
							explodePosition.y += 1f;
						}
                        
                        GameObject explosionObj = Instantiate(m_destroyFxPrefab, explodePosition, explodeRotation);
						explosionObj.SendMessage( "SetSpeed", _carScript != null ? _carScript.Speed : 0f, SendMessageOptions.DontRequireReceiver );
					
                        if( gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject )
                        {
                            EchoServiceLocator.singleton.CameraMgr.SetTarget( explosionObj );
                        }

                        // Removal waits for the explosion's lifetime: SelfDestruct's own timer
                        // when present, else the particle duration, else 1 second. In the last two
                        // cases the explosion is also exterminated here.
                        float selfdestructTime = 0f;
                        SelfDestruct sd = explosionObj.GetComponent<SelfDestruct>();
                        if (sd)
                        {
                            selfdestructTime = sd.selfdestruct_in;
                        }
                        else
                        {
                            ParticleSystem ps = explosionObj.GetComponent<ParticleSystem>();
                            selfdestructTime = ps != null ? ps.duration : 1f;
							TALDEVANGameObject.Exterminate( explosionObj, selfdestructTime );
                        }

						if( m_destroyOnZeroHealth )
						{
							if( m_deathDelay > 0.0f )
							{
								// Kill it later
								EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, m_deathDelay );
							}
							else
							{
								TALDEVANGameObject.Exterminate( gameObject, selfdestructTime );
								// Meshes are hidden at once, so the object vanishes while it waits
								// out the explosion time.
								MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
								for( int i = 0; i < meshes.Length; i++ )
								{
									meshes[i].enabled = false;
								}
							}
						}
					}
                    else if( m_destroyOnZeroHealth )
                    {
                        // Without a destroy effect, removal goes through PrefabFactory after
                        // m_deathDelay, which may be zero.
                        EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, m_deathDelay );
                    }
				
					// Tell the enemy that it has died.
					gameObject.SendMessage( "HealthWentToZero", ( string.IsNullOrEmpty( hitByType ) ? string.Empty : hitByType ), SendMessageOptions.DontRequireReceiver );
                }
                else
				{
					// Non-lethal hits show the hit effect only for the Fodder and Player hit
					// types. The effect is parented so it moves with this object, and it is
					// removed after its particle duration or 1 second.
					if( hitByType == "Fodder" || hitByType == "Player" )
					{
						if( m_hitFxPrefab != null )
						{
							Vector3 HitPosition = _impactPos;
							Quaternion HitRotation = transform.rotation;
							GameObject hitObj = Instantiate( m_hitFxPrefab, HitPosition, HitRotation );
							hitObj.transform.SetParent( transform );
							ParticleSystem ps = hitObj.GetComponent<ParticleSystem>();
							float selfdestructTime = ps != null ? ps.duration : 1f;
							TALDEVANGameObject.Exterminate( hitObj, selfdestructTime );
						}
					}
				}
            }
        }
		
		private void TryEmitHealthSignal()
		{
			if( !string.IsNullOrEmpty( m_onHealthChangeSignal ) )
			{
				// Sends the fraction of full health, so 5 of 10 sends 0.5.
				EchoSignalManager.Instance.EmitSignal<float>( m_onHealthChangeSignal, m_health / m_fullHealth );
			}
		}
	}
}
