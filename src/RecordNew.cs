/*
 * Serializable per-hill record pairing the player's own best with the world best, its holder's
 * name and avatar, plus a list wrapper for JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RecordNew {
    public string hillId;
    public float localRecord; // own record
    public float worldRecord;
    public string worldRecordName = string.Empty;
    public NetworkAvatar worldAvatar;

    public RecordNew(string hillId) {
        this.hillId = hillId;
        // A default avatar lets ToString and skin setup work before any world record is stored.
        worldAvatar = new NetworkAvatar(1, 1, 1);
    }

    public override string ToString() {
        return string.Format(
            "Hill: {0}, Local: {1}, World: {2} WorldName {3} Avatar: {4}", 
            hillId, localRecord, worldRecord, worldRecordName, worldAvatar);
    }
}

[Serializable]
public class RecordsDataNew {
    [SerializeField]
    public List<RecordNew> records = new List<RecordNew>();    
}
