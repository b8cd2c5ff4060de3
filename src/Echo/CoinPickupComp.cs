/*
 * Turns the object into a one-time coin pickup. When a collider tagged "Player" enters its
 * trigger, it emits "kPlayerCollectedCoin" with a count of 1, spawns the optional effect on the
 * player, plays the "Coin" sound and destroys itself.
 */
using UnityEngine;

namespace Echo
{
    public class CoinPickupComp : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_pickupFx;

        /// <summary>
        /// Destroy takes effect only at the end of the frame, so this flag stops a second trigger
        /// in the same frame from collecting the coin twice.
        /// </summary>
        private bool m_markedForDestroy;

        private void Start()
        {
            m_markedForDestroy = false;
        }
        // Update is called once per frame
        private void Update()
        {

        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_markedForDestroy)
            {
                return;
            }

            if (other.gameObject.CompareTag("Player"))
            {
                EchoSignalManager.Instance.EmitSignal<int>("kPlayerCollectedCoin", 1);
                // spawn pickup effect and sound
                if (m_pickupFx != null)
                {
                    GameObject fx = Instantiate(m_pickupFx, other.transform.position, other.transform.rotation);
                    if (fx != null)
                    {
                        // Parenting keeps the effect moving with the player rather than staying
                        // where the coin was.
                        fx.transform.SetParent(other.transform);
                        VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(fx, 2);
                    }
                }

                EchoServiceLocator.singleton.SoundManager.PlayClip("Coin", 128, 1.0f, false, true, true, true);
                Destroy(gameObject);
                m_markedForDestroy = true;
            }
        }


    }
}
