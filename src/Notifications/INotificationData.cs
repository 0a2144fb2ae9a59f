/*
 * The title, message and fire time needed to schedule a local notification.
 */
using System;

namespace Notifications
{
    public interface INotificationData
    {
        string Title { get; }
        string Message { get; }
        DateTime FireDate { get; }
    }
}
