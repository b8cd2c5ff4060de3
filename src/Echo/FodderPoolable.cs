using UnityEngine;

namespace Echo
{
    public class FodderPoolable : VelvaLia.Util.Impl.TALDEVANPoolable_Generic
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

        // Back in the pool, whether destroyed or passed by the rear cleanup trigger: the spawner
        // forgets it.
        public override void OnRepool()
        {
            base.OnRepool();
            EchoServiceLocator.singleton.FodderSpawner.FodderDied(gameObject);
            EchoServiceLocator.singleton.FodderSpawner.StaticHazardDied(gameObject);
        }
    }
}
