using System.Collections;
using UnityEngine;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The game flow, driven by "SetStateTrigger". After boot it loads the level scene and starts
	/// the first run (each run that starts spends a life); the player's death (or the quit button)
	/// ends the run with the results dialog over the stopped game; the results dialog restarts a
	/// run itself (it emits "PrepForGameRestart" and "StartGame"), or leads back to the title screen.
	/// Created by EchoServiceLocator at boot, on its object, so it lives through scene loads.
	/// </summary>
	public class EchoStateMachine : MonoBehaviour
	{
		[SerializeField] string m_levelSceneName = "Level";
		// Time between the death ("kPlayerDeathStart": camera shake, pickups off) and the results.
		[SerializeField] float m_deathToResultsDelay = 2f;

		string m_currentState = "Boot";

		public string CurrentState { get { return m_currentState; } }

		void Awake()
		{
			EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnSetStateTrigger);
		}

		void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnSetStateTrigger);
		}

		void OnSetStateTrigger(string trigger)
		{
			switch(trigger)
			{
				case "Initialization Complete":
					SetState("LoadingLevel", trigger);
					StartCoroutine(LoadLevelAndStartRun());
					break;

				case "Player Dieing":
					if(m_currentState == "Running")
					{
						SetState("PlayerDying", trigger);
						EchoSignalManager.Instance.EmitSignal("kPlayerDeathStart");
						StartCoroutine(EndRunAfterDelay());
					}
					break;

				case "End Game":
					EndRun(trigger);
					break;

				case "Player Restart":
					// The results dialog emits "PrepForGameRestart" and "StartGame" right after this.
					SetState("Running", trigger);
					EchoServiceLocator.singleton.GameInfo.DecrementLives();
					UIManager.singleton.ShowDialog("GameHud");
					break;

				case "End Game Complete":
				case "Exit Garage":
				case "Exit Coin Store":
					SetState("Title", trigger);
					UIManager.singleton.ShowDialog("TitleUI");
					break;

				case "Coin Store":
					// The caller has opened the coin store already.
					SetState("CoinStore", trigger);
					break;

				default:
					Debug.LogWarning("EchoStateMachine: unknown trigger " + trigger);
					break;
			}
		}

		IEnumerator LoadLevelAndStartRun()
		{
			// A frame first, so the locator finishes its Start (its restart subscriptions) before
			// the level loads.
			yield return null;
			EchoSignalManager.Instance.EmitSignal<string>("LoadLevel", m_levelSceneName);
			// The level is set up once its LevelSpecificPrefabMapRegistrar has created the player
			// car and started the services (its Start).
			while(EchoServiceLocator.singleton.PlayerCar == null)
			{
				yield return null;
			}
			SetState("Running", "level loaded");
			EchoServiceLocator.singleton.GameInfo.DecrementLives();
			EchoSignalManager.Instance.EmitSignal("StartGame");
			UIManager.singleton.ShowDialog("GameHud");
		}

		IEnumerator EndRunAfterDelay()
		{
			yield return new WaitForSeconds(m_deathToResultsDelay);
			EndRun("death delay over");
		}

		/// <summary>
		/// Stops the run ("StopGame": the spawners stop and the locator rebuilds its level services
		/// for the next run) and shows the results in place of the HUD.
		/// </summary>
		void EndRun(string trigger)
		{
			if(m_currentState != "Running" && m_currentState != "PlayerDying")
			{
				return;
			}
			StopAllCoroutines();
			SetState("Results", trigger);
			EchoSignalManager.Instance.EmitSignal("StopGame");
			UIManager.singleton.SwapDialogs("ResultsDialog2", "GameHud");
		}

		void SetState(string state, string trigger)
		{
			if(Debug.isDebugBuild) Debug.Log("EchoStateMachine: " + m_currentState + " -> " + state + " (" + trigger + ")");
			m_currentState = state;
		}
	}
}
