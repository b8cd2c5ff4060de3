// Stands in for UnityEngine.Debug of the Unity engine: logs to the console (and to
// Application.logMessageReceived); the debug drawing calls draw nothing. isDebugBuild is true.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity returns false in a player built without the development
		/// build option.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		public static void Assert(bool condition) { if(!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if(!condition) Write(LogType.Assert, message); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string stack = "";
			Exception e = message as Exception;
			if(e != null)
			{
				text = e.GetType().Name + ": " + e.Message;
				stack = e.StackTrace ?? "";
			}
			switch(type)
			{
				case LogType.Log: Console.WriteLine(text); break;
				case LogType.Warning: Console.WriteLine("Warning: " + text); break;
				default: Console.WriteLine(type + ": " + text + (stack.Length > 0 ? "\n" + stack : "")); break;
			}
			Application.RaiseLogMessage(text, stack, type);
		}
	}
}
