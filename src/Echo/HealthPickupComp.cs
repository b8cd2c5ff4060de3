/*
 * A pooled health pickup that heals the player on trigger contact. On collection it adds a share
 * of the player's full health through HealthComp.AddDelta with the "Pickup" hit type. It then
 * plays sounds and an effect, emits "HealthPickupCollected" and asks PrefabFactory to exterminate
 * it. m_markedForDestroy, cleared whenever the pickup is taken from the pool or started, stops a
 * second collection in between.
 */
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class HealthPickupComp : TALDEVANPoolable_Generic
    {
        [SerializeField]
        GameObject m_pickupFx;

        [SerializeField]
        string m_collectClipName;

        [SerializeField]
        float m_value = 0.1f;

        /// <summary>
        /// When positive, Update pins the pickup's y to this height every frame; zero or less
        /// leaves it where it is.
        /// </summary>
        public float m_height;
        float m_timeSinceStart = 0f;
        bool m_markedForDestroy = false;

        public override void OnPoolGet()
        {
            InitializeForActivate();
        }

        void InitializeForActivate()
        {
            m_markedForDestroy = false;
        }

        // Use this for initialization
        void Start()
        {
            InitializeForActivate();

            m_timeSinceStart = 0f;
        }

        private void Awake()
        {
        }

        void OnDestroy()
        {
        }

        public void setObjToFollow(GameObject _objToFollow)
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (m_height <= 0)
            {
                return;
            }
            m_timeSinceStart += Time.deltaTime;
            transform.position = new Vector3( transform.position.x, m_height, transform.position.z );
        }

        void OnTriggerEnter( Collider other )
        {
            if( m_markedForDestroy )
            {
                return;
            }

            if (other.gameObject.CompareTag("Player"))
            {
                HealthComp hc = other.gameObject.GetComponent<HealthComp>();
                if( hc != null )
                {
                    // m_value is a fraction of full health, so 0.1 of 10 heals 1. The "Pickup"
                    // type makes AddDelta skip the wobble, and the positive delta applies even in
                    // god mode and is clamped at full.
                    hc.AddDelta( m_value * hc.FullHealth, transform.position, null, "Pickup" );
                    EchoServiceLocator.singleton.SoundManager.PlayClip( "Health Charge", 128, 0.5f, false, true, true, true );

                    if (m_pickupFx != null)
                    {
                        GameObject fxObject = Instantiate(m_pickupFx, hc.transform.position + m_pickupFx.transform.localPosition, hc.transform.rotation);

                        if (fxObject != null)
                        {
                            fxObject.transform.SetParent(hc.transform);
                            TALDEVANGameObject.Exterminate(fxObject, 2.0f);
                        }
                    }
                }
                
                // Sound, signal and removal happen for any Player-tagged collider, even one
                // without a HealthComp.
                if (!string.IsNullOrEmpty(m_collectClipName))
                {
                    EchoServiceLocator.singleton.SoundManager.PlayClip( m_collectClipName, 128, 1f, false, true, true, true );
                }

                // Let listeners know the pickup was collected
                EchoSignalManager.Instance.EmitSignal<HealthPickupComp>( "HealthPickupCollected", this );

                // Remove the pickup
                EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, 0.0f );
                // Set right after the extermination request, so triggers arriving before the
                // object goes away are ignored.
                m_markedForDestroy = true;
            }
        }
    }
}
