/*
 * One hill's friend records: its hill id and a records list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkFriendsHillRecord
{
    public int hill_id;
    public List<NetworkFriendsHillRecordData> records = new List<NetworkFriendsHillRecordData>();
}
