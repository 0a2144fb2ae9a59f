/*
 * Server description of one online tournament: id, active flag, registration and start dates, and
 * time settings kept as unparsed strings. It also holds the allowed rank range, price, jumps per
 * day, its hills, per-series start and end times, and display data for the client.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkOnlineTournament
{
    #region Public fields
    public int id;
    public string registration_end;
    public string begin_date;
    public bool is_active;

    public int minimal_rank;
    public int maximal_rank;

    public int price;
    public string series_begin_hour;
    public string on_jump_time;
    public int jumps_per_day;

    public List<int> hills;
    public List<NetworkOnlineTournamentsSeriesTimes> series_times;

    public NetworkOnlineTournamentClientData client_data;
    #endregion
}
