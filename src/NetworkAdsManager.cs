/*
 * Asks the ad server for a start-of-game ad once at startup and, if the reply parses into an ad
 * that has not been watched, hands it to AdsCreator. The request URL carries the ad type, the
 * application id, the player's game-run count and a platform id. The reply comes back through
 * OnMessageReceived from the shared requester. The component also attaches the
 * WatchedAdsSerializer that the full-screen ad later uses to record clicks, and it survives scene
 * loads.
 */
using UnityEngine;
using LittleRequester;

public class NetworkAdsManager : MonoBehaviour, ILittleReceiver
{
    private Globals globals;
    private UserPreferences userPreferences;
    private WatchedAdsSerializer watchedAdsSerializer;

    private string adsServerAddress = "http://ws.ads-server.example/AdsData/GetAdData.php";
    /// <summary>
    /// Stays -1 until SetPlatformId runs in Awake.
    /// </summary>
    private int platformId = -1;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        
        // Dependencies are looked up in Awake so Start can use them; the Globals and
        // UserPreferences objects must already exist by then.
        CreateDependecies();
        SetPlatformId();
    }

    private void Start()
    {
        // An application id of -1 skips the ad request entirely.
        if (Singleton<Globals>.instance.applicationId != -1)
        {
            Debug.Log("Downloading Ads For Application ID: " + Singleton<Globals>.instance.applicationId);

            DownloadOnStartGameAd();
        }
    }

    private void CreateDependecies()
    {
        globals = FindObjectOfType<Globals>();
        userPreferences = FindObjectOfType<UserPreferences>();
        watchedAdsSerializer = gameObject.AddComponent<WatchedAdsSerializer>();
    }

    private void SetPlatformId()
    {
        // Only iPhone players get 2; every other platform, including the editor, gets 1.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                platformId = 2;
                break;
            default:
                platformId = 1;
                break;
        }
    }

    private void DownloadOnStartGameAd()
    {

        var request = new LittleRequest();

        request.address = CreateDownloadAdURL(AdType.OnGameStart, userPreferences.playerData.gameRuns);
        request.sender = this;
        LittleHttpNetworkRequester.instance.SendRequest(request);
    }

    private string CreateDownloadAdURL(AdType adType, int value)
    {
        // Query values are appended unescaped. For example, application id 7, 12 game runs and
        // platform 1 give ?AdTypeRequest=<type
        // value>&ApplicationID=7&ValueOfRequest=12&PlatfromID=1.
        string address = adsServerAddress;

        address += "?AdTypeRequest=" + ((int)adType).ToString();
        address += "&ApplicationID=" + globals.applicationId.ToString();
        address += "&ValueOfRequest=" + value.ToString();
        address += "&PlatfromID=" + platformId.ToString();

        return address;
    }

    #region AdReceiving
    public void OnMessageReceived(LittleResponse response)
    {
        // Failed or empty replies are ignored, with no retry.
        if (response.result && response.data != null && response.data != string.Empty)
        {
            ParseReceivedResponse(response);
        }
    }

    protected void ParseReceivedResponse(LittleResponse response)
    {
        if (response.data != string.Empty || response.data != string.Empty)
        {
            var jsonAd = ParseAdJson(response.data);

            // Ads the player already clicked through are not created again.
            if (jsonAd != null && !watchedAdsSerializer.WasAdVisited(jsonAd.AdName))
            {
                AdsCreator.CreateAdFromJson(jsonAd);
            }
        }
    }

    protected AdJson ParseAdJson(string data)
    {
        try
        {
            // Malformed JSON makes FromJson throw; that becomes null, and no ad is created.
            return JsonUtility.FromJson<AdJson>(data);
        }
        catch
        {
            return null;
        }
    }


    #endregion
}
