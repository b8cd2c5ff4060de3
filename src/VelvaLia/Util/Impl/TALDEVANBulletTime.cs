using System;

namespace VelvaLia.Util.Impl {
    //--------------------------------------
    // TALDEVAN Bullet Time
    //
    // Slow motion blends Time.timeScale and calls back when a blend in or out completes.
    // Nothing in the game starts a blend, so there is nothing to tick or call back.
    //--------------------------------------
    public static class TALDEVANBulletTime {

        public static void SetBlendCompleteCallbacks(Action blendInComplete, Action blendOutComplete)
        {
        }

        public static void Update()
        {
        }
    }
}
