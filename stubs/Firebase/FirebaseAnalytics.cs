// Stand-in for Firebase.Analytics.FirebaseAnalytics (plain: logged event names are kept in LoggedEvents).
using System.Collections.Generic;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public const string EventAppOpen = "app_open";

		public static readonly List<string> LoggedEvents = new List<string>();

		public static void LogEvent(string name)
		{
			LoggedEvents.Add(name);
		}
	}
}
