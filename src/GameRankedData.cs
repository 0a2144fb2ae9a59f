/*
 * Serializable list of the rank point thresholds that the server sends back.
 */
using System.Collections.Generic;

[System.Serializable]
public class GameRankedData
{
    public List<int> ranksRange;
}
