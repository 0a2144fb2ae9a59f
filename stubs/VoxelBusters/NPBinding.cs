// Stand-in for VoxelBusters.NativePlugins' NPBinding, NPSettings and notification types (plain: scheduled notifications are kept in NotificationService.Scheduled by id).
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public static class NPBinding
	{
		public static NotificationService NotificationService { get; } = new NotificationService();
		public static Utility Utility { get; } = new Utility();
	}

	public static class NPSettings
	{
		public static UtilitySettings Utility { get; } = new UtilitySettings();
	}

	public class NotificationService
	{
		public static readonly Dictionary<string, CrossPlatformNotification> Scheduled = new Dictionary<string, CrossPlatformNotification>();

		public void RegisterNotificationTypes(NotificationType notificationTypes) { }

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			string id = Guid.NewGuid().ToString("N");
			Scheduled[id] = notification;
			return id;
		}

		public void CancelLocalNotification(string notificationID)
		{
			Scheduled.Remove(notificationID);
		}
	}

	[Flags]
	public enum NotificationType { Badge = 1, Alert = 2 }

	public enum eNotificationRepeatInterval { NONE }

	public class CrossPlatformNotification
	{
		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public IDictionary<string, string> UserInfo { get; set; }
		public string SoundName { get; set; }
		public iOSSpecificProperties iOSProperties { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		public class iOSSpecificProperties
		{
			public bool HasAction { get; set; }
			public string AlertAction { get; set; }
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string TickerText { get; set; }
			public string LargeIcon { get; set; }
		}
	}

	public interface IRateMyAppDelegate
	{
		bool CanShowRateMyAppDialog();
		void OnBeforeShowingRateMyAppDialog();
	}

	public class Utility
	{
		public RateMyApp RateMyApp { get; } = new RateMyApp();
	}

	public class RateMyApp
	{
		public IRateMyAppDelegate Delegate { get; set; }
	}

	public class UtilitySettings
	{
		public RateMyAppSettings RateMyApp { get; } = new RateMyAppSettings();
	}

	public class RateMyAppSettings
	{
		public string Message { get; set; }
	}
}
