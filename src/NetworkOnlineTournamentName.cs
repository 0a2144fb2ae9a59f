/*
 * A tournament name paired with its Lang string.
 */
using System;

[Serializable]
public class NetworkOnlineTournamentName
{
    #region Public fields
    public string Lang;
    public string Name;
    #endregion
}
