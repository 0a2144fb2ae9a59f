/*
 * Serializable record of one jump move with round, hill, distance and score. The score is kept as
 * text in the private serialized field, so the JSON carries it as a string with one decimal.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class NetworkMove
{
    #region Public fields
    public int roundId;
    public int hillId;
    public float distance;

    [SerializeField]
    private string score = "0";
    #endregion

    #region Constructors
    public NetworkMove()
    {
        // -1 marks round and hill as unset; setting Score to 0 stores "0.0".
        roundId  = -1;
        hillId   = -1;
        distance = 0.0f;
        Score    = 0.0f;
    }
    #endregion

    #region Propeties
    /// <summary>
    /// The setter rounds to one decimal in invariant culture, so 12.34 becomes "12.3". The getter
    /// parses with the same culture, so a system locale using a comma decimal separator reads the
    /// same value back.
    /// </summary>
    public float Score
    {
        get
        {
            return float.Parse(score, CultureInfo.InvariantCulture);
        }
        set
        {
            score = value.ToString("F1", CultureInfo.InvariantCulture);
        }
    }
    #endregion

    public override string ToString()
    {
        return string.Format("[NetworkMove: roundId={0}, hillId={1}, distance={2}, score={3}]", roundId, hillId, distance, Score);
    }
}
