/*
 * Turns a trigger pickup into an ammo change for the player. On first contact with a collider
 * tagged "Player", it emits a weapon-ammo signal carrying its category, projectile type and
 * amount. It also emits a collected signal with itself, spawns optional effects parented to the
 * player, plays an optional sound, and destroys its own GameObject.
 */
using UnityEngine;

namespace Echo
{
public class AmmoPickupComp : MonoBehaviour
{
    [UnityEngine.SerializeField]
    private string      m_category;

    [UnityEngine.SerializeField]
    private string      m_projectileType;

    [UnityEngine.SerializeField]
    private int         m_value = 10;

    [UnityEngine.SerializeField]
    private GameObject  m_pickupFx;

    [UnityEngine.SerializeField]
    private string      m_collectClipName;

    /// <summary>
    /// Unity runs Destroy only after the current frame's callbacks. This flag therefore stops a
    /// second trigger contact in the same frame from granting the ammo twice.
    /// </summary>
    private bool        m_markedForDestroy;

    public string Category
    {
        get
        {
            return m_category; 
        }
    }

    private void Start()
    {
        m_markedForDestroy = false;
    }

    private void OnTriggerEnter( Collider other )
    {
        if ( m_markedForDestroy )
            return;

        if( other.gameObject.CompareTag("Player") )
        {
            // Listeners receive category, projectile type and amount, in that order. A second
            // signal passes this component so they can read Category.
            EchoSignalManager.Instance.EmitSignal<string, string, int>( "kChangeWeapAmmoType", m_category, m_projectileType, m_value );
            EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>( "AmmoPickupCollected", this );
            if (m_pickupFx != null) {
                // The effect is placed at the player's position plus the prefab's own local
                // offset, and is then parented to the player so it moves with the car.
                GameObject newfx = Instantiate(m_pickupFx,other.transform.position + m_pickupFx.transform.localPosition, other.transform.rotation);
                if (newfx != null) {
                    newfx.transform.SetParent(other.transform);
                    VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(newfx, 2.0f);
                }
            }

            if (!string.IsNullOrEmpty(m_collectClipName)) {
                // The sound plays only when a clip name is configured; an empty or null name skips
                // it.
                EchoServiceLocator.singleton.SoundManager.PlayClip(m_collectClipName, 128, 1f, false, true, true, true);
            }
            
            Destroy (this.gameObject);
            m_markedForDestroy = true;
        }
    }
}
}
