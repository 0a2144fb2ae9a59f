/// <summary>
/// JSON payload for the rank points request and its reply, holding the player's point total.
/// </summary>
[System.Serializable]
public class PlayerRankedData : NetworkJson
{
    public int playerRankPoints;
}
