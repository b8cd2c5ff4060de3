using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The in-game HUD's input: registers itself as the service locator's InGameHud and shows its
	/// pause button except during the first-run tutorial (FTUEManager.CompleteGameFTUE turns it on).
	/// </summary>
	public class InGameHudInputHandler : MonoBehaviour, IHud
	{
		[SerializeField]
		private GameObject m_pauseButton;

		void Start()
		{
			EchoServiceLocator.singleton.InGameHud = this;
			EnablePauseButton(EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE);
		}

		void OnDestroy()
		{
			if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.InGameHud == (IHud)this)
			{
				EchoServiceLocator.singleton.InGameHud = null;
			}
		}

		public void EnablePauseButton(bool enable)
		{
			m_pauseButton.SetActive(enable);
		}
	}
}
