// Boots the game through the start's own scene builders, as a fresh program would, in a save
// folder of the test's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Echo.Start;
using UnityEngine;
using VelvaLia;

namespace Echo.Tests
{
	public static class Harness
	{
		public static string NewSaveFolder()
		{
			return Path.Combine(Path.GetTempPath(), "echo-tests", Guid.NewGuid().ToString("N"));
		}

		// Boots into a running level. Each call is a new program: the signal hubs, the store connection
		// and Play Games start empty.
		public static bool Shown(string dialog)
		{
			return VelvaLia.UIManager.singleton.GetChildDialog(dialog, false).gameObject.activeSelf;
		}

		// The exceptions and errors logged from now on.
		public static List<string> Errors()
		{
			List<string> errors = new List<string>();
			Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
			return errors;
		}

		// The sound manager's source playing the named clip, or null.
		public static AudioSource Playing(EchoServiceLocator esl, string clip)
		{
			return System.Linq.Enumerable.FirstOrDefault(esl.SoundManager.GetComponents<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == clip);
		}

		// Boots and completes the first-run tutorial, as the player finishing it would: traffic, waves
		// and stats are on.
		public static EchoServiceLocator BootPastTutorial()
		{
			EchoServiceLocator esl = Boot();
			esl.FTUEManager.CompleteGameFTUE();
			return esl;
		}

		public static EchoServiceLocator Boot(string saveFolder = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
		{
			typeof(TaldevanSignalManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(SplineKitPro.SKSplineSignalManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(TaldevanEconomyManager).GetField("s_storeController", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(TaldevanEconomyManager).GetField("s_storeExtensions", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			GooglePlayGames.PlayGamesPlatform.Reset();
			UnityEngine.Random.InitState(1);
			Game.Boot(saveFolder ?? NewSaveFolder());
			EngineHost.Platform = platform;
			for (int i = 0; i < 600 && (EchoServiceLocator.singleton == null || EchoServiceLocator.singleton.PlayerCar == null); i++)
				EngineHost.Step();
			EngineHost.Step();
			return EchoServiceLocator.singleton;
		}
	}
}
