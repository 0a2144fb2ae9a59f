/*
 * JSON shape with best_players, a list of ranking players, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkBestPlayersList
{
    public List<NetworkRanksRankingPlayer> best_players = new List<NetworkRanksRankingPlayer>();
}
