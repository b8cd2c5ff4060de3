namespace VelvaLia.Util {
    //--------------------------------------
    // VelvaLia Util
    //
    // Only makes the namespace VelvaLia.Util exist: files import it but use nothing from it.
    //--------------------------------------
    internal static class UtilNamespace {
    }
}
