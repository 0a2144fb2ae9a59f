/*
 * Request payload for creating a game with a name, gender, avatar and level; the constructor
 * leaves avatar null and level at 0.
 */
using System;

[Serializable]
public class NetworkCreateGame : NetworkJson
{
    public string name;
    public int gender;
    public NetworkAvatar avatar;
    public int level;

    public NetworkCreateGame()
    {
        name    = string.Empty;
        gender  = 0;
        avatar  = null;
    }
}
