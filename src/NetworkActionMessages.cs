using System;
using System.Collections.Generic;

/// <summary>
/// Reply to GetActionMessages: {"messages":[{"id":1,"type":"FriendBeatRecord","facebook_id":"...","hill_id":3}]}.
/// </summary>
[Serializable]
public class NetworkActionMessages
{
    public List<NetworkActionMessage> messages = new List<NetworkActionMessage>();
}
