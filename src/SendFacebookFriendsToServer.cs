/*
 * Collects the ids of the friends held by the scene's FacebookController and posts them to the
 * server as a SetFacebookFriends request, along with the ios flag from Globals and the player's
 * user id.
 */
using System.Collections.Generic;
using UnityEngine;

public class SendFacebookFriendsToServer : INetworkReciver
{
    public void SendFriendsToServer()
    {
        List<string> friendsIds = GetFacebookFriendsIds();

        // An empty friends list sends no request.
        if (friendsIds.Count > 0)
        {
            HttpRequest request = new HttpRequest();
            request.requestType = HttpRequestType.SetFacebookFriends;
            request.sender = this;
            var message = new NetworkSetFacebookFriends();
            message.ios = Singleton<Globals>.instance.ios;
            message.user_id = Object.FindObjectOfType<UserPreferences>().playerData.userId;
            message.friends = friendsIds;
            // The message is serialized with JsonUtility, and the request names this object as the
            // sender that receives the response.
            request.data = JsonUtility.ToJson(message);
            HttpNetworkManager.instance.HttpRequest(request);
        }
    }

    /// <summary>
    /// Responses arrive here and are not acted on.
    /// </summary>
    public void OnMessageReceived(HttpResponse response)
    {
    }

    private List<string> GetFacebookFriendsIds()
    {
        FacebookController facebookController = Object.FindObjectOfType<FacebookController>();
        List<FacebookUser> facebookFriendsList = facebookController.GetFriendsList();
        List<string> facebookFriendsIds = new List<string>();

        foreach (FacebookUser facebookUser in facebookFriendsList)
        {
            facebookFriendsIds.Add(facebookUser.userId);
        }

        return facebookFriendsIds;
    }
}
