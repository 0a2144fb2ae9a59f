using System;

/// <summary>
/// One action message; facebook_id and hill_id are the friend and hill of a "FriendBeatRecord" message.
/// </summary>
[Serializable]
public class NetworkActionMessage
{
    public int id;
    public string type;
    public string facebook_id;
    public int hill_id;
}
