using System;
using System.Collections.Generic;

/// <summary>
/// Friend-beat-record messages received from the server, kept until the player opens their hill.
/// </summary>
public class FriendsActionsMessages
{
    public static event Action<FriendBeatRecordMessage> OnFriendBeatRecordAction;

    private List<FriendBeatRecordMessage> messages = new List<FriendBeatRecordMessage>();

    /// <summary>
    /// A message already kept (same ID) is neither added nor raised again.
    /// </summary>
    public void AddMessage(FriendBeatRecordMessage message)
    {
        if (messages.Exists(x => x.ID == message.ID))
        {
            return;
        }

        messages.Add(message);

        if (OnFriendBeatRecordAction != null)
        {
            OnFriendBeatRecordAction(message);
        }
    }

    public int MessagesCount()
    {
        return messages.Count;
    }

    public int MessagesForHillsCount(List<int> hillsIds)
    {
        return messages.FindAll(x => hillsIds.Contains(x.HillID)).Count;
    }

    /// <summary>
    /// Null when no message is kept for the hill.
    /// </summary>
    public FriendBeatRecordMessage GetMessageForHill(int hillId)
    {
        return messages.Find(x => x.HillID == hillId);
    }

    /// <summary>
    /// Drops every message for the hill and asks the server to remove them too.
    /// </summary>
    public void RemoveMessageForHill(int hillId)
    {
        foreach (FriendBeatRecordMessage message in messages.FindAll(x => x.HillID == hillId))
        {
            messages.Remove(message);
            Globals.instance.actionMessaging.RemoveMessage(message.ID);
        }
    }
}
