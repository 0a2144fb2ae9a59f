/*
 * Keeps a static registry of global events with one observer per ActionType, created on the first
 * subscription. Subscribers are added to or removed from that observer's multicast delegate. Rise
 * invokes every handler of a type and logs an error instead of propagating any exception thrown by
 * a handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalActionsObserver {

	public enum ActionType
	{
		OnServerLogin
	}

	/// <summary>
	/// Wraps one multicast delegate for a single event type.
	/// </summary>
	public class ActionObserver
	{
		private System.Action action;
		private ActionType type;

		public ActionObserver(ActionType type)
		{
			Type = type;
		}

		public ActionType Type
		{
			get { return type; }
			protected set { type = value; }
		}

		public void Add(System.Action action)
		{
			// Adding the same delegate twice makes it run twice on Rise, and one Remove takes away
			// one copy.
			this.action += action;
		}

		public void Remove(System.Action action)
		{
			this.action -= action;
		}

		public void Rise()
		{
			// No subscribers leaves the delegate null, so Rise does nothing.
			if (action != null)
				action();
		}
	}

	/// <summary>
	/// Static, so subscriptions outlive scenes until they are removed.
	/// </summary>
	private static List<ActionObserver> observers = new List<ActionObserver>();

	public static void AddSubject(ActionType type, System.Action action)
	{
		ActionObserver observer = observers.Find(x => x.Type == type);

		if (observer == null)
		{
			observer = new ActionObserver(type);
			observers.Add(observer);
		}

		observer.Add(action);
	}

	/// <summary>
	/// Removing from a type nobody ever subscribed to is ignored.
	/// </summary>
	public static void RemoveSubject(ActionType type, System.Action action)
	{
		ActionObserver observer = observers.Find(x => x.Type == type);

		if (observer != null)
		{
			observer.Remove(action);
		}
	}

	public static void Rise(ActionType type)
	{
		ActionObserver observer = observers.Find(x => x.Type == type);

		if (observer != null){
            // A handler that throws stops the remaining handlers in the delegate chain; the
            // exception is caught here and logged with the event type.
            try
            {
                observer.Rise(); 
            }
            catch
            {
                Debug.LogError("Observer could not perform action: " + 
                               type.ToString() + 
                               " Destroyed subjects not cleared correctly" );
            }
		}
	}
}
