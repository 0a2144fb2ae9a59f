using System;

namespace Notifications
{
    /// <summary>
    /// A scheduled notification as saved between runs: its device id, topic and fire date.
    /// </summary>
    [Serializable]
    public class ActiveNotification
    {
        private string _notificationId;
        private string _topic;
        private DateTime _fireDate;

        public ActiveNotification(INotificationData notificationData, string notificationId)
        {
            _notificationId = notificationId;
            _fireDate = notificationData.FireDate;

            var topicNotification = notificationData as ITopicNotification;
            if (topicNotification != null)
                _topic = topicNotification.Topic;
        }

        public string NotificationId
        {
            get { return _notificationId; }
        }

        public string Topic
        {
            get { return _topic; }
        }

        /// <summary>
        /// Active until it has fired.
        /// </summary>
        public bool IsActive(DateTime now)
        {
            return _fireDate > now;
        }
    }
}
