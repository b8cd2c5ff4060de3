// Stands in for UnityEngine.Application of the Unity engine: platform, data folders, product name,
// frame rate, the device language (English) and the log callback. The host sets the platform and the persistent data folder (EngineHost).
// Also UnityEngine.SystemInfo: the device's memory size in MB (set by the host, EngineHost.SystemMemorySize).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
		Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
		Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
		Unknown = 42, Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static RuntimePlatform s_platform = RuntimePlatform.LinuxPlayer;
		internal static string s_persistentDataPath;

		public static RuntimePlatform platform { get { return s_platform; } }
		public static string persistentDataPath
		{
			get
			{
				if(s_persistentDataPath == null)
				{
					// Unlike Unity, which gives a folder fixed by the platform, this stub uses a
					// folder under the system temp path, created on first read unless the host has
					// set one.
					s_persistentDataPath = Path.Combine(Path.GetTempPath(), "echo-persistent-data");
					Directory.CreateDirectory(s_persistentDataPath);
				}
				return s_persistentDataPath;
			}
		}
		public static string productName { get { return "Echo"; } }
		public static string bundleIdentifier { get { return "com.example.echo"; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always true in this stub; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static event LogCallback logMessageReceived;

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if(cb != null) cb(condition, stackTrace, type);
		}
	}

	public static class SystemInfo
	{
		internal static int s_systemMemorySize = 8192;

		public static int systemMemorySize { get { return s_systemMemorySize; } }
	}
}
