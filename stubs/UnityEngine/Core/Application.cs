// Stand-in for Unity's Application. Settings for the host and tests: isEditor, platform, systemLanguage, version
// (settable; defaults from GAME_EDITOR, GAME_PLATFORM, GAME_LANGUAGE, GAME_VERSION) and persistentDataPath
// (GAME_DATA_PATH, else a fresh temp folder). OpenURL and Quit are recorded; Quit sends OnApplicationQuit.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath;

		public static bool isEditor { get; set; }
		public static RuntimePlatform platform { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static string version { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string identifier => "com.example.game";
		public static string persistentDataPath => dataPath;

		/// <summary>Stand-in only: what OpenURL was given and whether Quit was called.</summary>
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested { get; private set; }

		static Application() => Reset(null);

		internal static void Reset(string persistentDataPath)
		{
			isEditor = Environment.GetEnvironmentVariable("GAME_EDITOR") == "1";
			platform = Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
			systemLanguage = Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
			version = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0.0";
			dataPath = persistentDataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
				?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			openedUrls.Clear();
			quitRequested = false;
		}

		public static void OpenURL(string url) => openedUrls.Add(url);
		/// <summary>Records the request and sends OnApplicationQuit to every active script.</summary>
		public static void Quit()
		{
			quitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
		}
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
