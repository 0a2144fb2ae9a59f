// Stand-in for Unity's UnityEngine.Analytics.Analytics (plain: custom events are kept in SentEvents).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> SentEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			SentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
		}
	}
}
