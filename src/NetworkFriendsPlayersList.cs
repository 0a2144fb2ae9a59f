/*
 * JSON shape with friends_ranking, a list of ranking players, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkFriendsPlayersList
{
    public List<NetworkRanksRankingPlayer> friends_ranking = new List<NetworkRanksRankingPlayer>();
}
