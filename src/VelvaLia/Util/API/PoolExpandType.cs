namespace VelvaLia.Util.API {
    //--------------------------------------
    // Pool Expand Type
    //
    // How a pool grows when it has no inactive copy left: INCREMENT adds one copy at a time.
    //--------------------------------------
    public enum PoolExpandType {
        INCREMENT
    }
}
