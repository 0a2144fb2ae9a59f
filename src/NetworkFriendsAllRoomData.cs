/*
 * JSON shape with user_games, a list of game rooms, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkFriendsAllRoomData
{
    public List<NetworkGameRoomData> user_games = new List<NetworkGameRoomData>();
}
