namespace VelvaLia.Util.API
{
	/// <summary>
	/// The game's settings service. The locator declares it (EchoServiceLocator.SettingsManager)
	/// but nothing assigns or uses it, so it has no members.
	/// </summary>
	public interface ISettingsManager
	{
	}
}
