// Stand-in for Unity's Debug: messages kept in Debug.logs; echoed to the console when Debug.echo is set (the host does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> logs = new List<string>();
		public static bool echo = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
		/// <summary>
		/// Always true here. Unity gives true only in the Editor and development builds.
		/// </summary>
		public static bool isDebugBuild => true;

		static void Write(string level, object message)
		{
			var line = level + (message ?? "Null");
			lock (logs) logs.Add(line);
			if (echo) Console.WriteLine(line);
		}

		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception: ", exception);
		public static void Assert(bool condition) { if (!condition) Write("Assert: ", "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assert: ", message); }
		/// <summary>
		/// The Draw methods do nothing here. Unity draws these lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
