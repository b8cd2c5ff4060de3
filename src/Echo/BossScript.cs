/*
 * Makes this object the service locator's Target while it exists.
 */
using UnityEngine;

namespace Echo
{
public class BossScript : MonoBehaviour
{
    void Start () 
    {
        EchoServiceLocator.singleton.Target = this.gameObject;
    }

    void OnDestroy()
    {
        EchoServiceLocator.singleton.Target = null;
    }
}
}
