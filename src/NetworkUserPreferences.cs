/*
 * Serializable shapes for user preferences from the server. NetworkUserPreferences carries player
 * data, local records, a new-season flag, two string fields marked obsolete and a world records
 * list. NetworkUserPreferencesNoLord pairs NetworkPlayerDataNoLord with the base class's profile,
 * and NetworkWordRecord is one world record entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NetworkUserPreferences
{
    //preferences
    public PlayerDataNew playerData;

    //records
    public NetworkLocalRecords recordsData;
    public bool new_season;

    //obsolete
    public string preferences = string.Empty;
    public string records     = string.Empty;

    //local world records
    public List<NetworkWordRecord> world_records = new List<NetworkWordRecord>();
}

[Serializable]
public class NetworkUserPreferencesNoLord : NetworkBaseUserPreferences
{
    public NetworkPlayerDataNoLord preferences;

    /// <summary>
    /// Creates the profile as NetworkAvatar(1,1,1) and a fresh NetworkPlayerDataNoLord, so neither
    /// is null after construction.
    /// </summary>
    public NetworkUserPreferencesNoLord()
    {
        profile     = new NetworkAvatar(1,1,1);
        preferences = new NetworkPlayerDataNoLord();
    }
}

/// <summary>
/// One world record: hill id held as a string, distance, name and avatar profile.
/// </summary>
[Serializable]
public class NetworkWordRecord
{
    public string hill_id;
    public float distance;
    public string name;
    public NetworkAvatar profile;
}
