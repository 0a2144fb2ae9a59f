/*
 * Implemented by notifications with a topic; ActiveNotification saves the topic when it is
 * present.
 */
namespace Notifications
{
    public interface ITopicNotification
    {
        string Topic { get; }
    }
}
