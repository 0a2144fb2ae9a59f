/*
 * One reward with a type string, an amount and an alternative price.
 */
using System;

[Serializable]
public class NetworkOnlineTournamentReward
{
    public string Type;
    public int Value;
    public int AlternativePrice;
}
