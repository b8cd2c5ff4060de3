namespace Echo
{
	/// <summary>
	/// The in-game HUD, which registers itself as EchoServiceLocator.InGameHud.
	/// </summary>
	public interface IHud
	{
		void EnablePauseButton(bool enable);
	}
}
