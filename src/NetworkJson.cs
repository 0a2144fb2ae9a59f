using System;

/*
 * Base class for all json sent to or recieved from server
 */
[Serializable]
public class NetworkJson 
{
    #region Other
    public string user_id;
    public bool ios;
    #endregion
}

[Serializable]
public abstract class NetworkJsonSecured : NetworkJson
{
    #region Other
    /// <summary>
    /// This is only the millisecond part (0 to 999) of the time the object was built. The hashes
    /// include it.
    /// </summary>
    public string date = DateTime.Now.Millisecond.ToString();
    public string s;
    #endregion

    #region Protected Methods
    public 	abstract void CreateSecureString();
    #endregion
}
