/*
 * Fetches action messages from the game server each time a server login is announced and passes
 * the friend-beat-record ones to Globals' friendsMessaging store. Both requests send the user id
 * from the scene's UserPreferences and Globals' ios flag. Replies come back through
 * OnMessageReceived, because DownloadMessages names this object as the request's sender.
 */
using UnityEngine;

/// <summary>
/// Downloads the server's action messages after each server login, passes friend-beat-record ones to
/// Globals' FriendsActionsMessages and tells the server when one is removed.
/// </summary>
public class ActionMessagingManager : INetworkReciver
{
    public ActionMessagingManager()
    {
        // The subscription is made in the constructor, so every instance downloads again on each
        // server login.
        GlobalActionsObserver.AddSubject(GlobalActionsObserver.ActionType.OnServerLogin, DownloadMessages);
    }

    public void DownloadMessages()
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.GetActionMessages;
        httpRequest.sender = this;
        httpRequest.data = JsonUtility.ToJson(new NetworkDownloadActionMessages(GetUserId(), Globals.instance.ios));

        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    public void RemoveMessage(int messageId)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.RemoveActionMessage;
        // With no sender, HttpNetworkManager hands the removal reply to nobody.
        httpRequest.sender = null;
        httpRequest.data = JsonUtility.ToJson(new NetworkRemoveActionMessage(GetUserId(), Globals.instance.ios, messageId));

        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    public void OnMessageReceived(HttpResponse response)
    {
        // Other reply types and failed or negative-result replies are dropped without a retry.
        if (response.requestType != HttpRequestType.GetActionMessages || response.IsError())
        {
            return;
        }

        NetworkActionMessages received = JsonDecoder.FromJson<NetworkActionMessages>(response.data);

        foreach (NetworkActionMessage message in received.messages)
        {
            // Other message types are skipped, and AddMessage ignores IDs it already keeps, so a
            // repeated download adds no duplicates.
            if (message.type == FriendBeatRecordMessage.MessageType)
            {
                Globals.instance.friendsMessaging.AddMessage(new FriendBeatRecordMessage(message.id, message.facebook_id, message.hill_id));
            }
        }
    }

    private string GetUserId()
    {
        return Object.FindObjectOfType<UserPreferences>().playerData.userId;
    }
}
