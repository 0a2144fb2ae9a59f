/*
 * Payload that removes one action message; the constructor fills user_id, ios and the message
 * number from notificationId.
 */
using System;

[Serializable]
public class NetworkRemoveActionMessage : NetworkJson
{
    public int message;

    #region Constructors
    public NetworkRemoveActionMessage(string userId, bool ios, int notificationId)
    {
        user_id         = userId;
        this.ios        = ios;
        message         = notificationId;
    }
    #endregion
}
