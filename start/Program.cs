// The start: boots the game headless and plays a run for the given seconds of game time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Echo.Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
			Game.Boot(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".echo"));
			EngineHost.Run(seconds);
			Debug.Log("Start: played " + seconds + " s of game time");
			Progress.EndSession();
			return 0;
		}
	}
}
