namespace VelvaLia.Util.API {
    //--------------------------------------
    // Settings Manager
    //
    // The game's settings service. The locator declares it (EchoServiceLocator.SettingsManager)
    // but nothing assigns or uses it, so it has no members.
    //--------------------------------------
    public interface ISettingsManager {
    }
}
