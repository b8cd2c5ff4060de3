// The start: boots the game headless and plays for the given seconds of game time, as a player
// would: the first-run tutorial is left by the HUD's quit button after a few seconds, and each
// results screen is left by its play button once it shows it.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Echo.Start
{
	public static class Program
	{
		const float kTutorialSeconds = 10f;

		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
			Game.Boot(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".echo"));
			Narrator.Attach();
			const float dt = 1f / 60f;
			for (float played = 0f; played < seconds; played += dt)
			{
				EngineHost.Step(dt);
				EchoServiceLocator esl = EchoServiceLocator.singleton;
				if (played > kTutorialSeconds && esl.PlayerCar != null && esl.FTUEManager.ShouldShowGameFTUE())
					Press<QuitButtonPressed>(null);
				Press<ResultsDialog2Controller>("PlayButton");
				if (Time.frameCount % 300 == 0)
					Narrator.Status();
			}
			Debug.Log("Start: played " + seconds + " s of game time");
			Progress.EndSession();
			return 0;
		}

		// Taps the named button of the shown dialog of type T (its own button when no name is given).
		static void Press<T>(string button) where T : Component
		{
			T shown = UnityEngine.Object.FindObjectOfType<T>();
			if (shown == null)
				return;
			Transform t = button == null ? shown.transform : shown.transform.Find("OKButtons/" + button);
			if (t != null && t.gameObject.activeInHierarchy)
				t.GetComponent<Button>().onClick.Invoke();
		}
	}
}
