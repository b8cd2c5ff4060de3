namespace VelvaLia.IO {
    //--------------------------------------
    // VelvaLia IO
    //
    // Only makes the namespace VelvaLia.IO exist: Projectile.cs imports it but uses nothing from it.
    //--------------------------------------
    internal static class IONamespace {
    }
}
