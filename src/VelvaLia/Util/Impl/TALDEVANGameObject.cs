using UnityEngine;

namespace VelvaLia.Util.Impl {
    //--------------------------------------
    // TALDEVAN Game Object
    //
    // Removes a game object after a delay: a copy handed out by the TALDEVANPoolableManager goes
    // back to its pool, anything else is destroyed.
    //--------------------------------------
    public static class TALDEVANGameObject {
        public static void Exterminate(GameObject obj, float delay = 0f)
        {
            if(obj == null)
            {
                return;
            }
            TALDEVANPoolableManager pools = TALDEVANPoolableManager.s_instance;
            if(pools != null && pools.IsPooledCopy(obj))
            {
                pools.Repool(obj, delay);
            }
            else
            {
                Object.Destroy(obj, delay);
            }
        }
    }
}
