/*
 * The rewards granted for one finishing place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NetworkOnlineTournamentPrize
{
    #region Public fields

    public int Place;
    public List<NetworkOnlineTournamentReward> Rewards;
    #endregion
}
