/*
 * Display data for a tournament: a prefab name, names per language and prizes by place.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkOnlineTournamentClientData
{
    public string tournament_prefab;
    public List<NetworkOnlineTournamentName> tournament_names;
    public List<NetworkOnlineTournamentPrize> tournament_prizes;
}
