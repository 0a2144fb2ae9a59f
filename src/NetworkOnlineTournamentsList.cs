/*
 * Server list of tournaments, together with the user's tournament numbers and a list of tournament
 * scores.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkOnlineTournamentsList
{
    #region Public fields
    public List<NetworkOnlineTournament> tournaments;
    public List<int> user_tournaments;
    public List<int> tournament_scores;
    #endregion
}
