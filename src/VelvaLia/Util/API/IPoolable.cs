namespace VelvaLia.Util.API {
    //--------------------------------------
    // Poolable
    //
    // Life cycle of a pooled object, implemented by a component on the prefab's root.
    // TALDEVANPoolableManager calls OnPoolCreate when it makes a copy, OnPoolStart each time a copy
    // is handed out (before it is activated), OnPoolGet when a copy is handed out again (after it
    // is reactivated; its Start has run already) and OnRepool when a copy goes back to the pool.
    //--------------------------------------
    public interface IPoolable {
        int GetInitialPoolSize();
        PoolExpandType GetPoolExpandType();
        void OnPoolCreate();
        void OnPoolGet();
        void OnPoolStart();
        void OnRepool();
    }
}
