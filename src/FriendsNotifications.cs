/*
 * Rivalry notifier variant that sends only the Facebook room count, without the online tournament
 * notifications the base class adds.
 */
using UnityEngine;

public class FriendsNotifications : MainMenuRivalryNotifications
{
	public override void InitializeNotifications(IMainMenuNotificator notificator)
	{
		DefineConnections(notificator);
		InitializeFacebookNotifications();
	}

	protected override void SendNotification()
	{
		notificator.SetNotifications(facebookNotifications);
	}
}
