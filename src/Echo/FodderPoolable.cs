using UnityEngine;

namespace Echo
{
    internal class FodderPoolable : VelvaLia.Util.Impl.TALDEVANPoolable_Generic
    {
        public FodderPoolable()
        {

        }

        public override void OnPoolGet()
        {
            // SendMessage reaches every component on this object with an InitializeForActivate
            // method, so each resets itself when taken from the pool.
            gameObject.SendMessage("InitializeForActivate");
        }
    }
}
