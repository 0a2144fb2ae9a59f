/*
 * Sends login, registration, push-device and nickname requests to the server through
 * HttpNetworkManager and turns the replies into callbacks on serverResponse. Each builder fills a
 * network object from Globals and UserPreferences, serializes it with JsonUtility and sets this
 * component as sender. Replies come back through OnMessageReceived, which stores the response in
 * shared fields and dispatches by request type. A successful login decrypts the server's
 * preferences and records and keeps whichever player data is further along or newer. It then
 * merges records by keeping the larger distance, migrates legacy data and may trigger a season
 * wipe.
 */
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Handles communication with server 
 */
public class ServerCommunication : MonoBehaviour, INetworkReciver
{
    /// <summary>
    /// Looked up in Start. The login and push builders look them up again when still null, so a
    /// request built before Start has run still works.
    /// </summary>
    private UserPreferences userPreferences;
    private Globals globals;

    /// <summary>
    /// Set by OnMessageReceived. The login handlers read it instead of taking a parameter, so they
    /// only make sense during that dispatch.
    /// </summary>
    private HttpResponse httpResponse;
    
    /// <summary>
    /// Server copy of the player's data from the latest login. OnLoginDataReceived fills it step by
    /// step, and the Validate methods compare it against the local copy.
    /// </summary>
    private NetworkUserPreferences receivedUserPreferences;

    /// <summary>
    /// Receives login, register and username outcomes. Every callback is null-checked, so leaving
    /// this unset silently discards results.
    /// </summary>
    public IServerResponse serverResponse;

    /// <summary>
    /// Value of the result field in a login error body meaning the server has no account for this
    /// user_id.
    /// </summary>
    protected const int LOGIN_USER_NOT_EXISTS = -2;
    /// <summary>
    /// Result value meaning accepted. The register reply uses the same value through
    /// REGISTER_REQUEST_ACCEPTED.
    /// </summary>
    protected const int USER_NAME_ACCEPTED = 1;
    protected const int REGISTER_REQUEST_ACCEPTED = 1;

    /// <summary>
    /// Holds the same response as httpResponse. The nickname handler reads this field instead.
    /// </summary>
    private HttpResponse responseRecived;

    private void Start()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        globals = FindObjectOfType<Globals>();
    }

    /// <summary>
    /// Fire-and-forget. The outcome arrives later through OnMessageReceived with request type
    /// Login.
    /// </summary>
    public void LoginUser()
    {
        NetworkLogin loginData = CreateNetworkLoginData();

        HttpRequest httpRequest = CreateLoginHttpRequest(loginData);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    protected HttpRequest CreateLoginHttpRequest(NetworkLogin loginData)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.sender = this;
        httpRequest.requestType = HttpRequestType.Login;
        httpRequest.data = JsonUtility.ToJson(loginData);

        return httpRequest;
    }

    protected NetworkLogin CreateNetworkLoginData()
    {
        NetworkLogin loginData = new NetworkLogin();

        if (globals == null)
        {
            globals = FindObjectOfType<Globals>();
        }
        loginData.ios = globals.ios;

        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }
        loginData.user_id = userPreferences.playerData.userId;

        return loginData;
    }

    protected void OnUserLogin()
    {
        // Error replies go to OnLoginError. Any exception while parsing or applying a successful
        // body is caught and reported as HTTP_ERROR. Steps already applied before the exception,
        // such as saved preferences, stay in place.
        if (httpResponse.IsError())
        {
            OnLoginError();
        }
        else
        {
            try
            {
                OnLoginDataReceived();
            } 
            catch
            {
                Debug.Log("Error: Error occured while parsing logind data response, Contact us with log and your user name. Thanks");
                if (serverResponse != null)
                {
                    serverResponse.OnLoginResponse(LOGIN_RESPONSE.HTTP_ERROR);
                }
            }
        }
    }

    protected void OnLoginError()
    {
        // A result of -2 in the error body is checked before the transport error type and reported
        // as USER_NOT_EXISTS.
        if (httpResponse.GetDataError().result == LOGIN_USER_NOT_EXISTS)
        {
            if (serverResponse != null) 
            {
                serverResponse.OnLoginResponse(LOGIN_RESPONSE.USER_NOT_EXISTS);
            }
        }
        else
        {
            // Only HttpError and NetworkError are mapped to a callback. Any other error type
            // reports nothing.
            HttpResponseResult type = httpResponse.GetErrorType();
            if (serverResponse != null)
            {
                if (type == HttpResponseResult.HttpError)
                {
                    serverResponse.OnLoginResponse(LOGIN_RESPONSE.HTTP_ERROR);
                }
                else if (type == HttpResponseResult.NetworkError)
                {
                    serverResponse.OnLoginResponse(LOGIN_RESPONSE.NETWORK_ERROR);
                }
            }
        }
        
    }

    protected void OnLoginDataReceived()
    {
        string key = "DES_KEY_";
        // The preferences and records fields of the reply are Base64 DES ciphertexts. Both are
        // decrypted with this same key and parsed into the new-format classes.
        receivedUserPreferences = JsonDecoder.FromJson<NetworkUserPreferences>(httpResponse.data);
        string decryptedPreferences = DES.DecryptFromBase64(receivedUserPreferences.preferences, key);
        receivedUserPreferences.playerData = JsonUtility.FromJson<PlayerDataNew>(decryptedPreferences);

        RecordsManagerNew recordsManagerNew = RecordsManagerNew.instance;
        // The local data is replaced only when the server copy wins. This must run before the
        // migration below, which writes into userPreferences.playerData and so applies to
        // whichever copy was kept.
        if (ValidateReceivedUserPreferences())
        {
            OverrideAndSaveLocalPlayerData();
        }
        //Check if preferences data had old records manager
        if (CheckIfIsOldManagerAndParse(decryptedPreferences) == false)
        {
            //Correct for new record manager
            string decryptedRecords = DES.DecryptFromBase64(receivedUserPreferences.records, key);
            // The separate records payload is decoded only for new-format data. Legacy data
            // carries its progress inside the preferences and was migrated instead.
            receivedUserPreferences.recordsData = JsonUtility.FromJson<NetworkLocalRecords>(decryptedRecords);
            for (int i = 0; i < receivedUserPreferences.recordsData.records.Count; i++)
            {
                NetworkLocalRecord networkLocalRecord = receivedUserPreferences.recordsData.records[i];
                RecordNew record = recordsManagerNew.getRecord(networkLocalRecord.hill_id);
                // Per hill, the larger distance wins. A local 120.5 against a server 131.0 becomes
                // 131.0, while a local 140 against 131 stays 140.
                if (record.localRecord < networkLocalRecord.distance)
                {
                    record.localRecord = networkLocalRecord.distance;
                }
            }
        }

        for (int i = 0; i < receivedUserPreferences.world_records.Count; i++)
        {
            NetworkWordRecord wr = receivedUserPreferences.world_records[i];
            // Every world record in the reply is written, and the single SaveHDD after the loop
            // persists both the merged local records and these.
            recordsManagerNew.setNewWorldRecord(wr.hill_id, wr.name, wr.distance, wr.profile, false);
        }
        recordsManagerNew.SaveHDD();

        // Runs after the records are saved, so a new-season flag zeroes the just-merged local
        // bests again.
        NewSeasonWipeOutData(receivedUserPreferences.new_season);

        if (serverResponse != null)
        {
            // SUCCESS is reported only after every step above completed without throwing.
            serverResponse.OnLoginResponse(LOGIN_RESPONSE.SUCCESS);
        }
    }

    private void NewSeasonWipeOutData(bool newSeason)
    {
        if (newSeason == false)
            return;

        // Reset records
        userPreferences.playerData.newSeasonInfoShown = false;
        // Clears the cached hill records and zeroes local bests, then saves the preferences with
        // the info-shown flag reset so the season notice appears again.
        NewSeasonResetLocalRecords();
        userPreferences.Save(true);

        // Send to Server
        HttpRequest httpRequest = new HttpRequest();
        // No sender is attached, and OnMessageReceived has no case for this request type, so this
        // class does not handle the server's reply.
        httpRequest.sender = null;
        httpRequest.requestType = HttpRequestType.WipeoutDataForNewSeasonSucess;
        NetworkJson wipeoutData = new NetworkJson();
        wipeoutData.ios = globals.ios;
        wipeoutData.user_id = userPreferences.playerData.userId;
        httpRequest.data = JsonUtility.ToJson(wipeoutData);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    private void NewSeasonResetLocalRecords()
    {
        //Records
        NetworkHillsRecordsController.instance.DeleteFileAndClearCache();
        
        RecordsManagerNew recordsManager = RecordsManagerNew.instance;
        List<RecordNew> localRecords = recordsManager.GetRecordsList();
        for (int i = 0; i < localRecords.Count; i++)
        {
            // Each entry is zeroed rather than removed, so the record list keeps its hills.
            localRecords[i].localRecord = 0.0f;
        }
        recordsManager.SaveHDD();
    }

    private bool CheckIfIsOldManagerAndParse(string decryptedPreferences)
    {
        // The same decrypted text is parsed a second time as the legacy PlayerData layout. A
        // non-empty legacy records list is what marks the data as old-format.
        PlayerData playerData = JsonUtility.FromJson<PlayerData>(decryptedPreferences);
    
        //If it is definitivelly a new player data, return.
        if (playerData.recordsManager.records.Count == 0)
        {
            // With an empty legacy list the data counts as new-format, and the caller then decodes
            // the separate records payload.
            return false;
        }

        //Parse records 
        for (int i = 0; i < playerData.recordsManager.records.Count; i++)
        {
            //Get old record (out of date)
            Record record = playerData.recordsManager.records[i];
           
            //Create new lvl data
            UnlockedLevels.Level lvl = new UnlockedLevels.Level(record.hillId);
            // Ranking and unlock state from each legacy record move into UnlockedLevels, keyed by
            // hill id.
            lvl.bestRankingPosition = record.bestRankingPosition;
            lvl.unlockedNextLevel = record.unlockedNextLevel;
            
            //Set new lvl data on player
            userPreferences.playerData.unlockedLevels.AddLevel(lvl);
        }

        //get rid of  level >= 100 exp issues
        if (userPreferences.playerData.jumperData.characterLevel >= 100)
        {
            // Migration also zeroes experience for characters at level 100 or above.
            userPreferences.playerData.jumperData.currentExp = 0;
        }

        //Buy skins using new way
        List<SkinPurchaseData> skins = playerData.purchaseItemsData.getPurchaseSkinsData();
        for (int i = 0; i < skins.Count; i++)
        {
            if (skins[i].foot)
            {
                // One legacy entry can flag several parts of the same skin id, and each flagged
                // part is bought separately. An entry with skinId 7, foot and helmet buys FOOT 7
                // and HELMET 7.
                userPreferences.playerData.purchaseItemsData.BuyItem(skins[i].skinId, SkinParts.FOOT);
            }
            if (skins[i].helmet)
            {
                userPreferences.playerData.purchaseItemsData.BuyItem(skins[i].skinId, SkinParts.HELMET);
            }
            if (skins[i].torso)
            {
                userPreferences.playerData.purchaseItemsData.BuyItem(skins[i].skinId, SkinParts.TORSO);
            }
        }

        // Persists the migrated data. Returning true tells the caller to skip the separate records
        // payload.
        userPreferences.Save(false);

        return true;
    }

    public void RegisterPushNotification()
    {
        NetworkPushRegisterDevice pushRegisterData = CreatePushNotificationRegisterDeviceData();
        // Without a push token nothing is sent, so this must be called again once a token exists.
        if (pushRegisterData == null)
        {
            return;
        }
        HttpRequest httpRequest = CreatePushNotificationRegisterDeviceHttpRequest(pushRegisterData);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    protected NetworkPushRegisterDevice CreatePushNotificationRegisterDeviceData()
    {
        NetworkPushRegisterDevice pushRegisterData = new NetworkPushRegisterDevice();

        PushNotifications pushNotifications = FindObjectOfType<PushNotifications>();
        // A null token means none has been received yet, and the builder returns null.
        TokenReceivedEventArgs tokenReceivedEventArgs = pushNotifications.token;
        
        if (tokenReceivedEventArgs == null)
        {
            return null;
        }
        
        pushRegisterData.device_id = tokenReceivedEventArgs.Token;
        // The language is sent as an integer code.
        pushRegisterData.language = GameLanguage.GetSystemLanguageIntValueForDevice();

        if (globals == null)
        {
            globals = FindObjectOfType<Globals>();
        }
        pushRegisterData.ios = globals.ios;

        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }
        pushRegisterData.user_id = userPreferences.playerData.userId;

        return pushRegisterData;
    }

    protected HttpRequest CreatePushNotificationRegisterDeviceHttpRequest(NetworkPushRegisterDevice pushNotificationRegisterDeviceData)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.sender = this;
        httpRequest.requestType = HttpRequestType.PushNotificationRegisterDevice;
        httpRequest.data = JsonUtility.ToJson(pushNotificationRegisterDeviceData);

        return httpRequest;
    }


    protected bool ValidateReceivedUserPreferences()
    {
        // Both checks are computed, but progress is consulted first.
        bool isReceivedPreferencesMoreRecent = ValidateReceivedPreferencesSaveDate();
        bool isReceivedPreferencesProgressMoreRecent = ValidateRecivedProgressLevelAndExperience();
       
        //If progress recived is greater then we need ot override, no matters what.
        if (isReceivedPreferencesProgressMoreRecent)
        {
            // Higher progress forces the server copy even when its save date is older; otherwise
            // the later save date decides. For example, local level 5 with 300 exp against server
            // level 5 with 250 exp saved later keeps the server copy by date. A server at level 6
            // saved earlier is also kept, by progress.
            return true;
        }

        return isReceivedPreferencesMoreRecent;
    }

    protected bool ValidateReceivedPreferencesSaveDate()
    {
        DateTime receivedPreferencesDate = CreateDateTimeFromString(receivedUserPreferences.playerData.saveDate);
        DateTime currentUserPreferencesDate = CreateDateTimeFromString(userPreferences.playerData.saveDate);
        // Only a strictly later date wins. Equal dates, including two unparseable ones that both
        // fall back to 1900-01-01, keep the local copy.
        int compareResult = DateTime.Compare(receivedPreferencesDate, currentUserPreferencesDate);
        if (compareResult > 0)
        {
            return true;
        }
        return false;
    }

    protected bool ValidateRecivedProgressLevelAndExperience()
    {
        // Server level 7 against local 6 gives true. Both at level 6 with 400 against 350 exp
        // gives true. Both at 6 with equal exp gives false.
        return IsReceivedPreferencesLevelHigher() || IsReceivedPreferencesLevelEqualExperienceHigher();
    }

    protected bool IsReceivedPreferencesLevelHigher()
    {
        return receivedUserPreferences.playerData.jumperData.characterLevel > userPreferences.playerData.jumperData.characterLevel;
    }

    protected bool IsReceivedPreferencesLevelEqualExperienceHigher()
    {
        return IsReceivedPreferencesLevelEqual() && IsReceivedPreferencesExperienceHigher();
    }
    protected bool IsReceivedPreferencesLevelEqual()
    {
        return receivedUserPreferences.playerData.jumperData.characterLevel == userPreferences.playerData.jumperData.characterLevel;
    }
    protected bool IsReceivedPreferencesExperienceHigher()
    {
        return receivedUserPreferences.playerData.jumperData.currentExp > userPreferences.playerData.jumperData.currentExp;
    }

    protected DateTime CreateDateTimeFromString(string input)
    {
        // Fallback for null or unparseable input, older than any real save date, so such a copy
        // never wins on date alone. DateTime.Parse uses the current culture.
        DateTime dateTimeToMinValue = new DateTime(1900, 1, 1);
        try
        {
            return DateTime.Parse(input);
        }
        catch
        {
            return dateTimeToMinValue;
        }
    }

    protected void OverrideAndSaveLocalPlayerData()
    {
        // Paid flags are OR-ed into the incoming copy, so a purchase recorded only on this device
        // survives the overwrite.
        if (userPreferences.playerData.adsDisabled_IAP)
        {
            receivedUserPreferences.playerData.adsDisabled_IAP = true;
        }

        if (userPreferences.playerData.allLevelsUnlocked_IAP)
        {
            receivedUserPreferences.playerData.allLevelsUnlocked_IAP = true;
        }

        if (userPreferences.playerData.lord)
        {
            receivedUserPreferences.playerData.lord = true;
            // Lord status also grants the lord set in the incoming purchase data, provided
            // SkinsManager returns one.
            SetSkin lordSet = SkinsManager.instance.GetLordSet();
            if (lordSet != null)
            {
                receivedUserPreferences.playerData.purchaseItemsData.BuySet(lordSet.id);
            }
        }

        // The whole local data object is replaced by the server one after the merges above, then
        // saved.
        userPreferences.playerData = receivedUserPreferences.playerData;
        userPreferences.Save(true);
    }

    //REGISTER

    public void RegisterUser(string nickname)
    {
        // The outcome arrives later through OnMessageReceived with request type Register.
        NetworkRegister registerData = CreateNetworkRegisterData(nickname);

        HttpRequest httpRequest = CreateRegisterHttpRequest(registerData);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    protected HttpRequest CreateRegisterHttpRequest(NetworkRegister registerData)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.Register;
        httpRequest.sender = this;
        httpRequest.data = JsonUtility.ToJson(registerData);

        return httpRequest;
    }

    protected NetworkRegister CreateNetworkRegisterData(string nickname)
    {
        NetworkRegister registerData = new NetworkRegister();
        registerData.ios = globals.ios;
        registerData.name = nickname;
        // The gender enum is sent as its integer value.
        registerData.gender = (int)userPreferences.playerData.playerGender;
        registerData.user_id = userPreferences.playerData.userId;

        return registerData;
    }

    public void OnMessageReceived(HttpResponse response)
    {
        // Both fields hold the same response. The login handlers read httpResponse, the nickname
        // handler reads responseRecived, and register receives it as an argument. Other request
        // types, including push registration, are stored but not dispatched.
        responseRecived = response;
        httpResponse = response;

        switch (response.requestType)
        {
            case HttpRequestType.Register:
                OnUserRegister(response);
                break;
            case HttpRequestType.SetNewUserName:
                OnSetNewUserNameResponseRecived();
                break;
            case HttpRequestType.Login:
                OnUserLogin();
                break;
            default:
                break;
        }
    }

    protected void OnUserRegister(HttpResponse response)
    {
        if (response.IsError())
        {
            OnRegisterError(response);
        }
        else
        {
            OnRegisterDataReceived(response);
        }
    }

    protected void OnRegisterDataReceived(HttpResponse response)
    {
        // A successful register body is first checked for a nickname rejection, which is reported
        // through OnUsernameChangeResponse rather than OnRegisterResponse. Otherwise the result
        // must equal 1.
        NetworkNicknameError nicknameError = JsonUtility.FromJson<NetworkNicknameError>(response.data);
        if (nicknameError.IsNicknameError())
        {
            OnNicknameError(nicknameError);
        }
        else
        {
            VerifyRegisterData(response);
        }
    }

    protected void VerifyRegisterData(HttpResponse response)
    {
        NetworkError networkError = response.GetDataError();

        // Any result other than 1 goes to the error path, which maps only by transport error type.
        if (networkError.result == REGISTER_REQUEST_ACCEPTED)
        {
            OnRegisterCompleted();
        }
        else 
        {
            OnRegisterError(response);
        }
    }

    protected void OnRegisterError(HttpResponse response)
    {
        HttpResponseResult type = response.GetErrorType();
        if (serverResponse != null)
        {
            if (type == HttpResponseResult.HttpError) 
            {
                serverResponse.OnRegisterResponse(REGISTER_RESPONSE.HTTP_ERROR);
            } 
            else if (type == HttpResponseResult.NetworkError) 
            {
                serverResponse.OnRegisterResponse(REGISTER_RESPONSE.NETWORK_ERROR);
            }
        }
    }

    protected void OnRegisterCompleted()
    {
        if (serverResponse != null)
        {
            serverResponse.OnRegisterResponse(REGISTER_RESPONSE.SUCCESS);
        }
    }


    //SetNewUserName
    protected void OnNicknameError(NetworkNicknameError nicknameError)
    {
        // When is_bad is true the reply is BAD_WORDS; any other nickname error becomes
        // NICKNAME_TAKEN.
        if (nicknameError.is_bad)
        {
            if (serverResponse != null)
            {
                serverResponse.OnUsernameChangeResponse(NEW_USERNAME_RESPONSE.BAD_WORDS);
            }
        }
        else
        {
            if (serverResponse != null)
            {
                serverResponse.OnUsernameChangeResponse(NEW_USERNAME_RESPONSE.NICKNAME_TAKEN);
            }
        }
    }

    protected void OnSetNewUserNameResponseRecived()
    {
        // Checks run in order: nickname rejection, then transport error, then result 1 for
        // success. Parsed with JsonDecoder, unlike register's JsonUtility.
        NetworkNicknameError nicknameError = JsonDecoder.FromJson<NetworkNicknameError>(responseRecived.data);

        if (nicknameError.IsNicknameError())
        {
            OnNicknameError(nicknameError);
        }
        else if (responseRecived.IsError())
        {
           if (serverResponse != null)
            {
                if (responseRecived.GetErrorType() == HttpResponseResult.HttpError)
                {
                    serverResponse.OnUsernameChangeResponse(NEW_USERNAME_RESPONSE.HTTP_ERROR);
                }
                else if (responseRecived.GetErrorType() == HttpResponseResult.NetworkError)
                {
                    serverResponse.OnUsernameChangeResponse(NEW_USERNAME_RESPONSE.NETWORK_ERROR);
                }
            }
        }
        else if (responseRecived.GetDataError().result == USER_NAME_ACCEPTED)
        {
            if (serverResponse != null)
            {
                serverResponse.OnUsernameChangeResponse(NEW_USERNAME_RESPONSE.SUCCESS);
            }
        }
       
    }

    public void SetNewUserName(string nickname)
    {
        // The outcome arrives later through OnMessageReceived with request type SetNewUserName.
        NetworkSaveUserName setNickname = CreateNetworkSaveUserNameData(nickname);

        HttpRequest httpRequest = CreateNewUserNameHttpRequest(setNickname);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    protected NetworkSaveUserName CreateNetworkSaveUserNameData(string nickname)
    {
        NetworkSaveUserName networkUserNameNickname = new NetworkSaveUserName();
        networkUserNameNickname.name = nickname;
        networkUserNameNickname.ios = globals.ios;
        networkUserNameNickname.user_id = userPreferences.playerData.userId;

        HttpRequest httpRequest = CreateNewUserNameHttpRequest(networkUserNameNickname);

        return networkUserNameNickname;
    }

    protected HttpRequest CreateNewUserNameHttpRequest(NetworkSaveUserName userNameData)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.SetNewUserName;
        httpRequest.sender = this;
        httpRequest.data = JsonUtility.ToJson(userNameData);

        return httpRequest;
    }
}
