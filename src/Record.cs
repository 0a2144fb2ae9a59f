/*
 * Serializable per-hill scores (own, world and friends) with their holders' names, and a list
 * wrapper for Unity serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class Record {
    public string hillId;
    public float localRecord; // own record
    public float worldRecord;
    public float friendsRecord;
    public string worldRecordName = string.Empty;
    public string friendsRecordName = string.Empty;
    /// <summary>
    /// int.MaxValue stands for no ranking yet, so any real position is lower.
    /// </summary>
    public int bestRankingPosition = int.MaxValue;
    public bool unlockedNextLevel;

    public Record(string hillId){
        this.hillId = hillId;
    }
}

[Serializable]
public class RecordsManager {
    [SerializeField]
    public List<Record> records = new List<Record>();
}
