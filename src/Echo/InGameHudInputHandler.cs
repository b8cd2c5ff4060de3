using System;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The in-game HUD's input: registers itself as the service locator's InGameHud and shows its
	/// pause button except during the first-run tutorial (FTUEManager.CompleteGameFTUE turns it on).
	/// The pause button pauses the run under "PauseDialog", whose resume button counts down back
	/// into it. Each kill flies up its score, which the score label adds when the fly-up is done.
	/// </summary>
	public class InGameHudInputHandler : MonoBehaviour, IHud
	{
		[SerializeField]
		private GameObject m_pauseButton;
		[SerializeField]
		private HudFlyUpText m_flyUpTextPrefab;
		[SerializeField]
		private Text m_scoreLabel;

		private int m_score;

		void Start()
		{
			EchoServiceLocator.singleton.InGameHud = this;
			EnablePauseButton(EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE);
			EchoSignalManager.Instance.SubscribeToSignal("StartGame", OnStartGame);
			EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj);
			EchoSignalManager.Instance.SubscribeToSignal<int>("kUpdateScoreNow", OnUpdateScoreNow);
		}

		void OnDestroy()
		{
			if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.InGameHud == (IHud)this)
			{
				EchoServiceLocator.singleton.InGameHud = null;
			}
			EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", OnStartGame);
			EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj);
			EchoSignalManager.Instance.UnsubscribeToSignal<int>("kUpdateScoreNow", OnUpdateScoreNow);
		}

		public void EnablePauseButton(bool enable)
		{
			m_pauseButton.SetActive(enable);
		}

		public void PauseButtonPressed()
		{
			SetPaused(true);
			UIManager.singleton.SwapDialogs("PauseDialog", "GameHud");
		}

		public void PauseResumeButtonPressed()
		{
			UIManager.singleton.SwapDialogs("ResumeCountdownDialog", "PauseDialog", (Action)(() => SetPaused(false)));
		}

		// Before the pause dialog's QuitButtonPressed ends the run.
		public void PauseQuitButtonPressed()
		{
			UIManager.singleton.CloseDialog("PauseDialog");
			SetPaused(false);
		}

		private void SetPaused(bool paused)
		{
			Time.timeScale = paused ? 0f : 1f;
			Propulsion.PropulsionPaused = paused;
			FindObjectOfType<BenderRTController>().Pause = paused;
		}

		private void OnStartGame()
		{
			m_score = 0;
			m_scoreLabel.text = m_score.ToString();
		}

		// The kill's score as StatsManager counts it.
		private void OnPlayerDestroyedObj(GameObject victim, int coins, bool unused, string hitByType)
		{
			ScoreData scoreData = victim.GetComponent<ScoreData>();
			if (scoreData != null)
			{
				Instantiate(m_flyUpTextPrefab, transform).FlyUpText(scoreData.OnDestroyPoints);
			}
		}

		private void OnUpdateScoreNow(int deltaScore)
		{
			m_score += deltaScore;
			m_scoreLabel.text = m_score.ToString();
		}
	}
}
