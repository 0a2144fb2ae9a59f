/*
 * JSON shape with records, a list of local records, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkLocalRecords
{
    public List<NetworkLocalRecord> records = new List<NetworkLocalRecord>();
}
