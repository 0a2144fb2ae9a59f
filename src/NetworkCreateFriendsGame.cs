/*
 * Request payload for creating a friends game. It adds a name, gender, avatar, the invited_friends
 * list and hill numbers to the inherited user_id and ios. The constructor leaves both lists null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkCreateFriendsGame : NetworkJson
{
    public string name;
    public int gender;
    public NetworkAvatar avatar;
    public List<string> invited_friends;
    public List<int> hills;

    public NetworkCreateFriendsGame()
    {
        name    = string.Empty;
        gender  = 0;
        avatar  = null;
    }
}
