using System;

namespace Notifications
{
    /// <summary>
    /// A notification that fires the given number of seconds after it is created.
    /// </summary>
    public class DelayedNotification : INotificationData
    {
        private string _title;
        private string _message;
        private DateTime _fireDate;

        public DelayedNotification(string title, string message, int delaySeconds)
        {
            _title = title;
            _message = message;
            _fireDate = DateTime.Now.AddSeconds(delaySeconds);
        }

        public string Title
        {
            get { return _title; }
        }

        public string Message
        {
            get { return _message; }
        }

        public DateTime FireDate
        {
            get { return _fireDate; }
        }
    }
}
