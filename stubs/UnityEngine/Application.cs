// Stand-in for Unity's Application: scene loading through Engine's scene table, paths, platform, log event.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) => Queue(Engine.scenes.FindIndex(s => s.name == name), name, false);
		public static void LoadLevel(int index) => Queue(index, "#" + index, false);
		public static void LoadLevelAdditive(string name) => Queue(Engine.scenes.FindIndex(s => s.name == name), name, true);

		// Applied at the start of the next Engine.Step, i.e. at the end of this frame.
		static void Queue(int index, string name, bool additive)
		{
			if (index < 0 || index >= Engine.scenes.Count) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingLoad = (index, additive);
		}

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				// Unlike Unity, which derives this from the company and product names, this stub
				// reads an environment variable, else a fixed folder under the home directory.
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".muffinknight");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Both only print; Unity opens the URL and quits the player.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		public static void Quit() => Console.WriteLine("Application.Quit");
	}
}
