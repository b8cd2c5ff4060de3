using UnityEngine;
using VelvaLia.Util.Impl;

namespace VelvaLia.Extentions {
    //--------------------------------------
    // GameObject Extentions
    //
    // GameObject helpers: Exterminate (repool or destroy, see TALDEVANGameObject) and the aim point
    // of an object.
    //--------------------------------------
    public static class GameObjectExtentions {
        public static void Exterminate(this GameObject obj)
        {
            TALDEVANGameObject.Exterminate(obj, 0f);
        }

        public static void Exterminate(this GameObject obj, float delay)
        {
            TALDEVANGameObject.Exterminate(obj, delay);
        }

        /// <summary>
        /// World centre of the object's collider bounds, or its position when it has no collider.
        /// </summary>
        public static Vector3 GetColliderPosition(this GameObject obj)
        {
            Collider collider = obj.GetComponent<Collider>();
            return collider != null ? collider.bounds.center : obj.transform.position;
        }
    }
}
