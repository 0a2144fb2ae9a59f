/*
 * Payload holding a private list of hill record payloads.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NetworkSaveHillsRecords : NetworkJson
{
    #region Private fields
    private List<NetworkSaveHillRecord> records;
    #endregion
}
