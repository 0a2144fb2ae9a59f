/*
 * Registering returns an id that RemoveNotification takes; topics group notifications for checks
 * and bulk removal.
 */
namespace Notifications
{
    public interface INotificationsManager
    {
        string RegisterNotification(INotificationData notificationData);
        void RemoveNotification(string notificationId);
        void RemoveTopicNotifications(string topic);
        bool IsTopicActive(string topic);
    }
}
