/*
 * JSON shape with hills_records, a list of hill records, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkFriendsHillsRecords
{
    public List<NetworkFriendsHillRecord> hills_records = new List<NetworkFriendsHillRecord>();
}
