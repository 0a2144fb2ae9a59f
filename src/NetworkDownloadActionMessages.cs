/*
 * Payload that carries only the inherited user_id and ios fields, and the constructor sets both.
 */
using System;

[Serializable]
public class NetworkDownloadActionMessages : NetworkJson
{
    #region Constructors
    public NetworkDownloadActionMessages(string userId, bool ios)
    {
        this.ios    = ios;
        user_id     = userId;
    }
    #endregion
}
