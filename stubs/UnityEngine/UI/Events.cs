// Stand-in for Unity's UnityEngine.Events (UnityAction delegates, UnityEvent: keeps runtime listeners, Invoke calls them in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.RemoveAll(c => c == call);
		public void RemoveAllListeners() => calls.Clear();

		public void Invoke()
		{
			foreach (var call in calls.ToArray())
				call();
		}
	}
}
