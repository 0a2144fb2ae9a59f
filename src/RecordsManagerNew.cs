/*
 * Singleton store of per-hill RecordNew entries, loaded on Awake from an encrypted file and
 * written back after changes. Saving turns the data into JSON, DES-encrypts it to Base64 with the
 * same key used for loading, and overwrites RecordsManager.dat in persistentDataPath. Loading
 * reverses these steps. Lookups create and save a blank record for any hill not yet stored, so
 * getters never return null.
 */
using System.Collections.Generic;
using UnityEngine;


public class RecordsManagerNew : Singleton<RecordsManagerNew> {
    const string DESKey = "KEY_HERE";
    private RecordsDataNew data = new RecordsDataNew();

    private void Awake() {
        LoadHDD();
    }

    public void SaveHDD() {
        var path = Application.persistentDataPath + "/RecordsManager.dat";
        var jsonstring = JsonUtility.ToJson(data);
        string enc = DES.EncryptToBase64(jsonstring, DESKey);
        System.IO.File.WriteAllText(path, enc);
    }

    void LoadHDD() {
        var path = Application.persistentDataPath + "/RecordsManager.dat";
        // With no file, the empty list from the field initializer stays in use.
        if (System.IO.File.Exists(path)) {
            var enc = System.IO.File.ReadAllText(path);
            string json = DES.DecryptFromBase64(enc, DESKey);
            RecordsDataNew loadData = JsonUtility.FromJson<RecordsDataNew>(json);
            data = loadData;
        }
    }

    public RecordNew getRecord(string hillId) {
        var record = findRecord(hillId);
        return record;
    }

    public List<RecordNew> GetRecordsList(){
        return data.records;
    }

    /// <summary>
    /// Linear search by exact hillId string. On a miss it appends a new record and saves at once.
    /// </summary>
    private RecordNew findRecord(string hillId) {
        RecordNew recordToUpdate = null;
        for (var i = 0; i < data.records.Count; i++) {
            if (data.records[i].hillId == hillId) {
                recordToUpdate = data.records[i];
                break;
            }
        }
        if (recordToUpdate == null) {
            recordToUpdate = new RecordNew(hillId);
            data.records.Add(recordToUpdate);
            SaveHDD();
        }
        return recordToUpdate;
    }

    /// <summary>
    /// Returns true only for a strict improvement. For example, stored 95.5 and new 96 updates and
    /// syncs, while 95.5 again returns false. hillId must parse as an int for the server call.
    /// </summary>
    public bool setNewLocalRecord(string hillId, float newValue) {
        var record = findRecord(hillId);
        if (newValue > record.localRecord) {
            record.localRecord = newValue;
            SaveRecordOnServer(int.Parse(hillId));
            SaveHDD();
            return true;
        }
        return false;
    }

    public void setNewWorldRecord(string hillId, string newName, float newValue, NetworkAvatar avatar, bool autoSave) {
        var record = findRecord(hillId);
        record.worldRecord = newValue;
        record.worldRecordName = newName;
        record.worldAvatar = avatar;
        if (autoSave) SaveHDD();
    }

    /// <summary>
    /// Returns the higher of own and world record, so a new hill gives 0.
    /// </summary>
    public float getBestScore(string hillId) {
        var record = getRecord(hillId);
        var values = new[]{ record.localRecord, record.worldRecord };
        var mMax = Mathf.Max(values);
        return mMax;
    }

    protected void SaveRecordOnServer(int hillId) {
        NetworkHillsRecordsController.instance.SaveRecordForHill(hillId);
    }
}
