/*
 * Tints the player's bullets with the player's bullet colour. On Start, it follows this
 * projectile's launcher up to its CarScript. When that car is the service locator's player car, it
 * sets _Color on every listed object that has a Renderer to PlayerDyn.BulletTint. Bullets from
 * other cars keep their own colours.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo {
public class BulletColor : MonoBehaviour
{
    public List<GameObject> m_colorize  = new List<GameObject>();

    public void Start()
    {
        Projectile p = GetComponent<Projectile>();
        if (p != null) {
            var launcher = p.Launcher;
            CarScript carScript = launcher.GetComponentInParent<CarScript>();
            if (carScript != null) {
                if (carScript == EchoServiceLocator.singleton.PlayerCar) {
                    PlayerDyn playerDyn = carScript.gameObject.GetComponent<PlayerDyn>();

                    for (int i = 0; i < m_colorize.Count; ++i) {
                        Renderer renderer   = m_colorize[i].GetComponent<Renderer>();
                        if (renderer != null) {
                            // Renderer.material gives this renderer its own material instance, so
                            // the tint does not change other objects that share the material.
                            renderer.material.SetColor("_Color", playerDyn.BulletTint);
                        }
                    }
                }
            }
        }
    }
}
}
