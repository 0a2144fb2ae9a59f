/*
 * Holds the player's data in a singleton that persists across scenes, and stores it in two places:
 * a local file of JSON encrypted with DES and Base64, and a throttled request to the server. On
 * Start it fills in defaults; Load then replaces them with the saved file or, if that file is
 * absent, migrates the older BinaryFormatter file. Save stamps the date, writes locally, then
 * tries the remote save.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class UserPreferences : MonoBehaviour
{
    public static UserPreferences userPreferences;
    public PlayerDataNew playerData = new PlayerDataNew();
    private Globals globals;

    private const string DESKey = "CHANGEME";
    private float remotePreferencesSaveDelay = 30f;
    /// <summary>
    /// Starts far in the past, so the first remote save after login is not throttled.
    /// </summary>
    private float nextRemoteSaveTime = -2147483648f;

    private void Awake()
    {
        // The first instance survives scene loads and becomes userPreferences; any later copy
        // destroys its own GameObject.
        if (userPreferences == null)
        {
            DontDestroyOnLoad(gameObject);
            userPreferences = this;
            playerData.language = GameLanguage.GetSystemLanguageForDevice();
                
        }
        else if (userPreferences != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Defaults are set before Load so they remain when no saved data exists; the language is
        // then reset from the device, overriding any saved value.
        SetDefaultPlayerData();
        Load();
        playerData.language = GameLanguage.GetSystemLanguageForDevice();
    }

    protected void SetDefaultPlayerData()
    {
        // Globals is fetched only here, so remote saving and CreateUserPreferencesJson need Start
        // to have run first.
        globals = GetComponent<Globals>();
        playerData.money = globals.startMoney;
        playerData.jumperData.head = 1;
        playerData.jumperData.torso = 1;
        playerData.jumperData.foot = 1;
        // The starting parts with id 1 are equipped above and recorded as owned here.
        playerData.purchaseItemsData.BuyItem(1, SkinParts.HELMET);
        playerData.purchaseItemsData.BuyItem(1, SkinParts.TORSO);
        playerData.purchaseItemsData.BuyItem(1, SkinParts.FOOT);

        playerData.levelsUnlocked = 1;
        playerData.animateNewLevelUnlock = true;
        playerData.isNewValidateMethodRequired = true;
        playerData.language = GameLanguage.GetSystemLanguageForDevice();
    }

    public void Save(bool forceRemoteSave = false)
    {
        ActualizeDateOfPlayerDataSave();
        SaveLocal();
        SaveRemote(forceRemoteSave);
    }
    
    protected void SaveLocal()
    {
        string jsonString = JsonUtility.ToJson(playerData);
        // Load must use the same key; a file written with another key fails to decrypt, and
        // DecryptFromBase64 then returns an empty string.
        string encrypted = DES.EncryptToBase64(jsonString, DESKey);
        string path = Application.persistentDataPath + "/userPreferencesNew.dat";
        File.WriteAllText(path, encrypted);
    }

    protected void ActualizeDateOfPlayerDataSave()
    {
        playerData.saveDate = DateTime.Now.ToString();
    }

    public void Load()
    {
        string path = Application.persistentDataPath + "/userPreferencesNew.dat";
        if (File.Exists(path))
        {
            string text = File.ReadAllText(path);
            string decrypted = DES.DecryptFromBase64(text, DESKey);
            PlayerDataNew loadedPlayerData = JsonUtility.FromJson<PlayerDataNew>(decrypted);
            this.playerData = loadedPlayerData;
        }
        else
        {
            MigrateFromOldPlayerData();
        }
    }

    private void MigrateFromOldPlayerData()
    {
        string oldPath = Application.persistentDataPath + "/userPreferences.dat";
        if (File.Exists(oldPath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The old file is read with BinaryFormatter as PlayerData, converted, saved in the new
            // format and then deleted, so migration runs once.
            FileStream file = File.Open(oldPath, FileMode.Open);
            PlayerData oldPlayerData = (PlayerData)bf.Deserialize(file);
            file.Close();
            PlayerDataNew newPlayerData = PlayerDataNew.CreatePlayerDataNewFromPlayerData(oldPlayerData);
            playerData = newPlayerData;
            Save();
            File.Delete(oldPath);
        }
        // Runs whenever the new file is missing, even when there is no old file to migrate.
        NetworkHillsRecordsController.instance.DeleteFileAndClearCache();
    }

    public void SaveRemote(bool forceRemoteSave = false)
    {
        // forceRemoteSave bypasses both the login check and the 30-second throttle.
        if (RemoteSaveAllowed() || forceRemoteSave)
        {
            HttpRequest saveRequest = new HttpRequest();
            saveRequest.sender = null;
            saveRequest.requestType = HttpRequestType.SaveUserPreferences;
            saveRequest.data = CreateUserPreferencesJson();
            HttpNetworkManager.instance.HttpRequest(saveRequest);
            // After a send, unforced remote saves wait 30 seconds: a save at time 100 blocks
            // others until after 130.
            UpdateRemoveSaveTime();
        }
    }

    private void UpdateRemoveSaveTime()
    {
        nextRemoteSaveTime = Time.time + remotePreferencesSaveDelay;
    }

    private bool RemoteSaveAllowed()
    {
        return (globals.ServerLoggedIn && Time.time > nextRemoteSaveTime);
    }

    protected string CreateUserPreferencesJson()
    {
        NetworkSaveUserPreferences userPreferencesObject = new NetworkSaveUserPreferences();
        userPreferencesObject.user_id = UserPreferences.userPreferences.playerData.userId;
        userPreferencesObject.ios = globals.ios;
        // playerData is embedded as a JSON string inside the outer JSON, so it is encoded twice.
        userPreferencesObject.preferences = JsonUtility.ToJson(playerData);
        userPreferencesObject.CreateSecureString();
        return JsonUtility.ToJson(userPreferencesObject);
    }

    public string GetStringOfPlayerSkinsAndSkills()
    {
        // Values are joined in a fixed order that readers of this string must match.
        return playerData.jumperData.head + "," +
            playerData.jumperData.torso + "," +
            playerData.jumperData.foot + "," +
            playerData.jumperData.trail + "," +
            playerData.jumperData.skiesLevel + "," +
            playerData.jumperData.goggleLevel + "," +
            playerData.jumperData.helmetLevel + "," +
            playerData.jumperData.glovesLevel + "," +
            playerData.jumperData.skiSuitLevel + "," +
            playerData.jumperData.bootsLevel + "," +
            playerData.jumperData.jumpLevel + "," +
            playerData.jumperData.flightLevel + "," +
            playerData.jumperData.landingLevel + "," +
            playerData.jumperData.styleLevel + "," +
            playerData.jumperData.styleLevel + "," +
            playerData.jumperData.luckyWindLevel + "," +
            playerData.jumperData.negotiationsLevel;
    }
}
