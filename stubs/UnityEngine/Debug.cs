// Stand-in for Unity's Debug (not the real engine): writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// False as in a release build; tests may set it.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(LogType type, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log) Console.WriteLine(text);
			else Console.Error.WriteLine("Error: " + text);
			Application.RaiseLog(text, type == LogType.Log ? "" : Environment.StackTrace, type);
		}
	}
}
