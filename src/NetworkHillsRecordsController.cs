/*
 * Uploads the player's local hill records to the server one hill at a time, and keeps a JSON file
 * under Application.persistentDataPath listing the hills it has queued. On initialization the
 * singleton loads that file and sets lastSavedHillId to the highest stored hill_id. Each
 * OnUserRecordsUpdate tick needs the player to be logged in and no more than two requests
 * outstanding in either the network manager or this controller. It then takes the next position in
 * RecordsManagerNew's record list, adds it to userRecordsData and sends a signed SaveHillRecord
 * request. Each SaveHillRecord reply reaches OnMessageReceived, lowers the pending count and
 * rewrites the file from userRecordsData. DeleteFileAndClearCache resets the list, the position
 * and the file, so uploading starts again from the first record.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One queued hill entry in the save file; the parameterless constructor leaves hill_id at -1.
/// </summary>
[Serializable]
public class UserRecordsSaveData
{
    #region Variables
    public int hill_id = -1;
    #endregion

    #region Contructors
    public UserRecordsSaveData()
    {

    }

    public UserRecordsSaveData(int hillId)
    {
        hill_id = hillId;
    }
    #endregion
}

/// <summary>
/// Hill id, distance and name of one world record.
/// </summary>
[Serializable]
public class WorldRecordsSaveData
{
    #region Other
    public int hill_id;
    public float distance;
    public string name;
    #endregion
}

/// <summary>
/// Top-level object written to the save file, because JsonUtility serializes objects rather than a
/// bare list.
/// </summary>
[Serializable]
public class RecordsSaveData
{
    public List<UserRecordsSaveData> userRecordsData;
}

public class NetworkHillsRecordsController : MonoBehaviour, INetworkReciver
{
    #region Private fields
    /// <summary>
    /// Seconds that SaveUserRecords waits between OnUserRecordsUpdate calls.
    /// </summary>
    private float userRecordsUpdateRatio = 2.0f;

    private Globals globals;
    private UserPreferences userPreferences;
    /// <summary>
    /// Hills already queued for upload. It is filled from the file on load, appended to before each
    /// request and written back whole on every save reply.
    /// </summary>
    protected List<UserRecordsSaveData> userRecordsData;
    protected List<WorldRecordsSaveData> worldRecordsData;

    /// <summary>
    /// Appended directly to Application.persistentDataPath, so it carries its own leading slash.
    /// </summary>
    private string fileName = "/RecordsData.dat";
    /// <summary>
    /// Set from the highest saved hill_id on load, then used as a position in RecordsManagerNew's
    /// record list; the next tick takes this value plus one, and -1 means start at position 0.
    /// </summary>
    private int lastSavedHillId = -1;

    private RecordsManagerNew recordsManager;
    /// <summary>
    /// Set once InitializeRecordsController has run, so Start skips a second initialization of an
    /// instance created by CreateNewNetworkHillsRecordsController.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Count of SaveHillRecord requests sent and not yet answered; SaveRecordForHill raises it and
    /// OnSaveHillResponse lowers it.
    /// </summary>
    private float userRequests = 0;
    private List<Record> userRecords;
    private static NetworkHillsRecordsController _instance;
    #endregion

    #region Simleton
    /// <summary>
    /// Returns an instance of a singleton. If this instance is null, then this static property
    /// attempts to find the instance via FindObjectOfType(typeOf(T)). If it cannot be found a new singleton
    /// GameObject will be created.
    /// </summary>
    public static NetworkHillsRecordsController instance
    {
        get
        {
            if (_instance == null)
            {
                FindOrCreateNewInstance();
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Uses an instance found in the scene or creates a new one.
    /// </summary>
    private static void FindOrCreateNewInstance()
    {
        // A controller already in the scene is adopted as it is; it initializes itself in its own
        // Start.
        NetworkHillsRecordsController NetworkHillsRecordsController = FindObjectOfType<NetworkHillsRecordsController>();
        if (NetworkHillsRecordsController != null)
        {
            instance = NetworkHillsRecordsController;
        }
        else
        {
            CreateNewNetworkHillsRecordsController();
        }
    }

    /// <summary>
    /// This creates a new GameObject and attaches this Componet as a singmleton.
    /// </summary>
    private static void CreateNewNetworkHillsRecordsController()
    {
        GameObject networkHillsRecordsController = new GameObject("NetworkHillsRecordsController");
        NetworkHillsRecordsController component  = networkHillsRecordsController.AddComponent<NetworkHillsRecordsController>();
        instance = component;
        DontDestroyOnLoad(networkHillsRecordsController);
        // The created object survives scene loads and is initialized at once, because whoever read
        // instance may use it before Start runs.
        instance.InitializeRecordsController();
    }
    #endregion

    #region Mono Methods
    void Start()
    {
        if (!initialized)
        {
            InitializeRecordsController();
        }
    }
    #endregion

    #region Records Controller methods
    /// <summary>
    /// Empty lists are created first so that LoadRecordsData can replace userRecordsData and
    /// InitializeUserSaveRecordsData can read it. Loading must come before lastSavedHillId is
    /// computed, since that value is derived from the loaded entries.
    /// </summary>
    protected void InitializeRecordsController()
    {
        userRecordsData = new List<UserRecordsSaveData>();
        worldRecordsData = new List<WorldRecordsSaveData>();
        globals = FindObjectOfType<Globals>();
        userPreferences = FindObjectOfType<UserPreferences>();
        recordsManager = Singleton<RecordsManagerNew>.instance;
        LoadRecordsData();
        InitializeUserSaveRecordsData();
        initialized = true;
    }

    /// <summary>
    /// Resumes after the highest stored hill_id: saved ids 0, 1 and 2 give lastSavedHillId 2, so
    /// the next tick takes list position 3; an empty list gives -1 and a start at position 0.
    /// </summary>
    protected void InitializeUserSaveRecordsData()
    {
        if(userRecordsData.Count == 0)
        {
            lastSavedHillId = -1;
        }
        else
        {
            lastSavedHillId = userRecordsData.Max(x => x.hill_id);
        }
    }

    /// <summary>
    /// Leaves userRecordsData as the empty list when there is no file or the file has no
    /// userRecordsData array.
    /// </summary>
    protected void LoadRecordsData()
    {

        if (File.Exists(Application.persistentDataPath + fileName))
        {
            string json = File.ReadAllText(Application.persistentDataPath + fileName);
            RecordsSaveData loadedData = JsonUtility.FromJson<RecordsSaveData>(json);
            if (loadedData.userRecordsData != null)
                userRecordsData = loadedData.userRecordsData;

        }
    }

    /// <summary>
    /// Overwrites the whole file with the current list, including entries whose requests are still
    /// awaiting a reply.
    /// </summary>
    protected void SaveRecordsData()
    {
        RecordsSaveData dataSave = new RecordsSaveData();
        dataSave.userRecordsData = userRecordsData;
        string json = JsonUtility.ToJson(dataSave);
        File.WriteAllText(Application.persistentDataPath + fileName, json);
    }

    /// <summary>
    /// Sends one hill's localRecord from RecordsManagerNew with this controller as the request's
    /// sender; it does nothing unless globals.ServerLoggedIn is true.
    /// </summary>
    public void SaveRecordForHill(int hillId)
    {
        if (!globals.ServerLoggedIn)
        {
            return;
        }
        RecordNew record = recordsManager.getRecord(hillId.ToString());
        HttpRequest request = new HttpRequest();
        request.sender = this;
        request.requestType = HttpRequestType.SaveHillRecord;
        NetworkSaveHillRecord json = new NetworkSaveHillRecord();
        json.user_id = (userPreferences.playerData.userId);
        json.distance = (record.localRecord);
        json.ios = (globals.ios);
        json.hill_id = (hillId);
        json.version = Application.version;
        // Signs the payload only after every hashed field (user_id, hill_id, distance, date) is
        // set; a field filled afterwards would not be covered by s.
        json.CreateSecureString();
        request.data = JsonUtility.ToJson(json);
        // Counted before the request goes out; OnSaveHillResponse lowers it again.
        userRequests++;
        HttpNetworkManager.instance.HttpRequest(request);
    }

    /// <summary>
    /// Calls OnUserRecordsUpdate every userRecordsUpdateRatio seconds, so at most one hill is
    /// queued per interval.
    /// </summary>
    IEnumerator SaveUserRecords()
    {
        while (true)
        {
            yield return new WaitForSeconds(userRecordsUpdateRatio);
            OnUserRecordsUpdate();
        }
    }

    protected void OnUserRecordsUpdate()
    {
        if (!globals.ServerLoggedIn)
        {
            return;
        }

        // Throttle: with three unanswered uploads from this controller, userRequests is 3 and
        // queuing pauses until a reply lowers it.
        if (HttpNetworkManager.instance.GetRequestsNumber() > 2 || userRequests > 2)
            return;

        // Steps through the record list by position, one position per tick.
        int hillId = lastSavedHillId + 1;
        List<RecordNew> allUserRecords = Singleton<RecordsManagerNew>.instance.GetRecordsList();

        // Once the position passes the last record, nothing more is queued.
        if (hillId >= allUserRecords.Count)
        {
            StopCoroutine(SaveUserRecords());
            return;
        }

        RecordNew record = allUserRecords[hillId];
        // The position and the list entry are recorded before the request is sent, so a tick that
        // comes before the reply moves on to the next hill.
        lastSavedHillId = hillId;
        // The stored and sent id is the record's own hillId converted with Convert.ToInt32, not
        // the list position.
        userRecordsData.Add(new UserRecordsSaveData(Convert.ToInt32(record.hillId)));
        SaveRecordForHill(Convert.ToInt32(record.hillId));
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Handles only SaveHillRecord replies; other request types are ignored.
    /// </summary>
    public void OnMessageReceived(HttpResponse response)
    {
        switch (response.requestType)
        {
            case HttpRequestType.SaveHillRecord:
                OnSaveHillResponse(response);
                return;
        }
    }

    /// <summary>
    /// Lowers the outstanding count and saves the list on every reply, without reading the response
    /// contents.
    /// </summary>
    protected void OnSaveHillResponse(HttpResponse response)
    {
        userRequests--;
        SaveRecordsData();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Resets the list and the position so the next tick restarts at position 0, then removes the
    /// save file if it exists.
    /// </summary>
    public void DeleteFileAndClearCache()
    {
        userRecordsData = new List<UserRecordsSaveData>();
        lastSavedHillId = -1;
        string filePath = Application.persistentDataPath + fileName;
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }
    #endregion
}
