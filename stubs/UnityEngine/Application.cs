// Stand-in for Unity's Application (not the real engine). Platform, persistentDataPath and reachability can be set by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer, tvOS }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform { get; set; } =
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
			RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static string version { get { return "1.0"; } }
		// As a standalone player's "<program>_Data" folder, next to the program.
		public static string dataPath { get; } = AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Program_Data";
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool genuineCheckAvailable { get { return false; } }
		public static bool genuine { get { return false; } }

		static string s_PersistentDataPath;
		// Set by tests, else $PROGRAM_DATA_PATH, else <LocalApplicationData>/Program; created when read.
		public static string persistentDataPath
		{
			get
			{
				var p = s_PersistentDataPath ?? Environment.GetEnvironmentVariable("PROGRAM_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
				Directory.CreateDirectory(p);
				return p;
			}
			set { s_PersistentDataPath = value; }
		}

		// Every URL the game opened, in order (stand-in).
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Console.WriteLine("[Application] OpenURL " + url);
		}

		// Runs PlayerLoop.Quit: at the end of the frame when called during one.
		public static void Quit()
		{
			if (PlayerLoop.s_InFrame) PlayerLoop.s_QuitRequested = true;
			else PlayerLoop.Quit();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
	}
}
