using UnityEngine;
using VelvaLia.Util.API;

namespace VelvaLia.Util.Impl {
    //--------------------------------------
    // TALDEVAN Poolable (generic)
    //
    // Base component for pooled objects: an IPoolable whose life-cycle calls do nothing until a
    // subclass overrides them.
    //--------------------------------------
    public class TALDEVANPoolable_Generic : MonoBehaviour, IPoolable {
        [SerializeField] int m_initialPoolSize = 1;

        public virtual int GetInitialPoolSize() { return m_initialPoolSize; }
        public virtual PoolExpandType GetPoolExpandType() { return PoolExpandType.INCREMENT; }
        public virtual void OnPoolCreate() {}
        public virtual void OnPoolGet() {}
        public virtual void OnPoolStart() {}
        public virtual void OnRepool() {}
    }
}
