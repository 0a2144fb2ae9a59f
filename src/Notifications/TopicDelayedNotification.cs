namespace Notifications
{
    /// <summary>
    /// Extended delayed notification containing topic information. Notifications with same topic can be cancelled at same time.
    /// </summary>
    public class TopicDelayedNotification : DelayedNotification, ITopicNotification
    {

        #region PRIVATEVARIABLES

        private string _topic;

        #endregion

        #region CONSTRUCTOR

        public TopicDelayedNotification(string title, string message, int delay, string topic) : base(title, message, delay)
        {
            _topic = topic;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The topic is fixed at construction, and all notifications sharing it can be cancelled
        /// together.
        /// </summary>
        public string Topic
        {
            get { return _topic; }
        }

        #endregion

    }
}
