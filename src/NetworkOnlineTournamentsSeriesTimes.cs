/*
 * Start and end time strings for one numbered series.
 */
using System;

[Serializable]
public class NetworkOnlineTournamentsSeriesTimes
{
    public int seriesId;
    public string startTime;
    public string endTime;
}
