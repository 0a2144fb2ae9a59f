using System.Collections.Generic;

namespace Notifications
{
    /// <summary>
    /// Reads and writes the active notifications list as a binary file in the persistent data folder.
    /// </summary>
    public class ActiveNotificationsLoader
    {
        /// <summary>
        /// Null when the file does not exist yet.
        /// </summary>
        public List<ActiveNotification> LoadNotifications(string fileName)
        {
            return BinnaryFile.Load<List<ActiveNotification>>("/" + fileName);
        }

        public void SaveNotifications(string fileName, List<ActiveNotification> notifications)
        {
            BinnaryFile.Save("/" + fileName, notifications);
        }
    }
}
