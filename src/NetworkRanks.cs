/*
 * Serializable ranking entry: player name, rank score, gender, facebook id, and a profile of head,
 * torso and foot numbers.
 */
using System;

[Serializable]
public class NetworkRanksRankingPlayer
{
    public string name;
    public NetworkRanksRankingPlayerProfile profile;
    public int rank_score;
    public int gender;
    public string facebook_id;
}

[Serializable]
public class NetworkRanksRankingPlayerProfile
{
    public int head;
    public int torso;
    public int foot;
}
