/*
 * Schedules local device notifications through the NPBinding notification service and keeps a
 * persisted list of the ones it scheduled, so they can be cancelled later by id or by topic. The
 * constructor registers badge and alert types, loads the list from "nots.dat" through
 * ActiveNotificationsLoader, and then drops entries that are no longer active.
 * RegisterNotification schedules first and records the returned id second. Removal cancels with
 * the service and removes the matching record. RemoveNotification changes only the in-memory list,
 * while the other paths that change the list also rewrite the file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Notifications
{
    /// <summary>
    /// Manager for the notifications. It is responsible for displaying new notifications and removing obsolete or changed ones.
    /// </summary>
    public class NotificationsManager : INotificationsManager
    {
        /// <summary>
        /// File name handed to the loader for both load and save.
        /// </summary>
        private const string notificationsFile = "nots.dat";

        private ActiveNotificationsLoader notificationsLoader;
        /// <summary>
        /// Starts empty, so the list stays non-null when the loader returns null.
        /// </summary>
        private List<ActiveNotification> activeNotifications = new List<ActiveNotification>();

        public NotificationsManager()
        {
            NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Alert);
            notificationsLoader = new ActiveNotificationsLoader();

            // Loading must come before pruning so that pruning sees the saved entries; pruning
            // happens only here, at construction.
            LoadActiveNotifications();
            RemoveOldNotifications();
        }

        private void LoadActiveNotifications()
        {
            if (notificationsLoader == null)
                return;

            var loadedNotifications = notificationsLoader.LoadNotifications(notificationsFile);
            if (loadedNotifications != null)
                activeNotifications = loadedNotifications;
        }

        private void SaveActiveNotifications()
        {
            if (notificationsLoader == null)
                return;

            notificationsLoader.SaveNotifications(notificationsFile, activeNotifications);
        }

        private void RemoveOldNotifications()
        {
            var now = DateTime.Now;
            // IsActive is evaluated against local time; the file is rewritten only when at least
            // one entry was dropped.
            var countRemoved = activeNotifications.RemoveAll(x => x.IsActive(now) == false);
            if (countRemoved > 0) // some notifications were removed -> save changes
                SaveActiveNotifications();
        }

        public void RemoveNotification(string notificationId)
        {
            // The cancel is sent even when no record with this id exists; in that case the list is
            // left unchanged.
            CancelNotification(notificationId);
            RemoveActiveNotification(notificationId);
        }

        private void RemoveActiveNotification(string notificationId)
        {
            var notification = activeNotifications.Find(x => x.NotificationId == notificationId);
            if (notification != null)
                activeNotifications.Remove(notification);
        }

        private static void CancelNotification(string notificationId)
        {
            NPBinding.NotificationService.CancelLocalNotification(notificationId);
        }

        public string RegisterNotification(INotificationData notificationData)
        {
            // The id returned by the service becomes the key that RemoveNotification later uses to
            // cancel.
            string notificationId = ScheduleNotification(notificationData);
            AddNotification(notificationData, notificationId);
            return notificationId;
        }

        private string ScheduleNotification(INotificationData notificationData)
        {
            // On iOS the alert action text is the message itself.
            var iOSSettings = new CrossPlatformNotification.iOSSpecificProperties() { HasAction = true, AlertAction = notificationData.Message };
            var androidSettings = new CrossPlatformNotification.AndroidSpecificProperties()
            {
                ContentTitle = notificationData.Title,
                TickerText = notificationData.Message,
                LargeIcon = "reward_push_icon.png"
            };

            // RepeatInterval NONE makes each notification fire once at FireDate; UserInfo is sent
            // empty.
            var notification = new CrossPlatformNotification()
            {
                AlertBody = notificationData.Message,
                FireDate = notificationData.FireDate,
                RepeatInterval = eNotificationRepeatInterval.NONE,
                UserInfo = new Dictionary<string, string>(),
                SoundName = "Notification.mp3",
                iOSProperties = iOSSettings,
                AndroidProperties = androidSettings
            };
            return NPBinding.NotificationService.ScheduleLocalNotification(notification);
        }

        private void AddNotification(INotificationData notificationData, string notificationId)
        {
            activeNotifications.Add(new ActiveNotification(notificationData, notificationId));
            SaveActiveNotifications();
        }

        public void RemoveTopicNotifications(string topic)
        {
            // FindAll returns a separate list, so removing entries from activeNotifications inside
            // the loop does not disturb the enumeration.
            var notifications = activeNotifications.FindAll(x => x.Topic == topic);
            foreach (var notification in notifications)
            {
                RemoveNotification(notification.NotificationId);
                activeNotifications.Remove(notification);
            }

            // Saves even when no entry matched the topic.
            SaveActiveNotifications();
        }

        public bool IsTopicActive(string topic)
        {
            // True if any stored entry has this topic, including entries whose time has passed
            // since construction, because pruning ran only then.
            return activeNotifications.Find(x => x.Topic == topic) != null;
        }
    }
}
