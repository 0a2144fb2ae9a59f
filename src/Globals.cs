/*
 * Holds app-wide settings and shared services as a singleton component. On Awake it fixes the
 * frame rate and sleep settings, seeds Unity's random generator, derives the application id from
 * the device language, creates the notification, messaging and ranking helpers, and sets
 * platform-specific rate link and purchase flags. Other code reads these fields through
 * Singleton<Globals>.instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Notifications;

public class Globals : Singleton<Globals> 
{
    public GameInfo gameInfo;

    [SerializeField]
    private bool serverLoggedIn;
 
    public bool debugRun;
	public int applicationId = -1;
    public bool contestEnabled = false;
	public int startMoney = 100;
	public PrizeDataDTO prizeDataDTO;
    public bool backToOptions;
    public bool gamesAdAlreadyShown;
    public bool ios = false;
	public bool showRateAppPanel;
	public bool showBuyNoAdsPanel;
    public bool googlePlayLoggedIn;
    public bool returnedFromChangeNameScene;
	public bool returnedFromOpeningChest;
    public bool RankUp = false;
    public bool RankDown = false;

    public enum GENDER
    {
        MALE, FEMALE
    }
    /// <summary>
    /// OnServerLogin is raised only on a change from false to true, so repeated true assignments
    /// don't notify subscribers again.
    /// </summary>
    public bool ServerLoggedIn
    {
        get { return serverLoggedIn; }
        set { 
            bool oldValue = serverLoggedIn;
            serverLoggedIn = value;
            if (oldValue == false && serverLoggedIn == true)
            {
                GlobalActionsObserver.Rise(GlobalActionsObserver.ActionType.OnServerLogin);
            }
        }
    }

	public BackManager backManager;
    [HideInInspector]
	public PlayerExp playerExpInfo;

    #region links
	public string privacyPolicyLink = "http://studio.example/PrivacyPolicy/policy.html";
	public string ourGamesLink = "https://play.google.com/store/apps/developer?id=Example+Studio";
	public string fbFanpageLink = "https://www.facebook.com/YOUR_FANPAGE?fref=ts";
	public string fbFanpageApplication = "fb://page/YOUR_PAGE_ID";
    public string rateAppLink_iOS = string.Empty;
    public string rateAppLink_Android = ("https://play.google.com/store/apps/details?id=com.examplestudio.ski_jump_challenge");
    public List<string> otherGames_Android = new List<string>();
    
    public string[] otherGames_iOS = new string[0];
    #endregion links

    #region ContestToDate
    [Header("End Of Game Analytics")]
    public int lastPlayedHillBestRankingPosition = 0;
    public DateTime contestToDate = new DateTime(2018, 4, 15);

    #endregion ContestToDate

    #region Ad-Variables
    
    //Game Window End Ad
    public int gamesAdfrequency = 3;
    //Rate App Panel
    public bool rateAppPanelEnabled = true;
    public uint rateAppPanelFirstAppearAfterLevel = 2;
    public uint rateAppPanelShowFrequency = 2;
    //Ads
    public int showAdsFrequency = 1;
    public int showAdsFirstAppearAfterLevel = 1;
    //BuyNoAds Panel
    public int buyNoAdsPanelFrequency = 10;
    public int butNoAdsPanelFirstApearAfterLevel = 7;
    #endregion

    #region NewSeasonPrizes
    [Header("New Season Prizes")]
	public int newSeasonsCoinsValue;
	public int newSeasonsGemsValue;
	public int newSeasonsCardSetValue;
	#endregion NewSeasonPrizes


	[HideInInspector]
	public bool iapEnabled;

	private void Awake()
	{
		Init();
	}

    private void Init()
    {

    	// vSync is turned off so that the targetFrameRate of 60 on the next line takes effect.
    	QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Seeding from the tick count gives a different random sequence on each launch.
        UnityEngine.Random.InitState(System.Environment.TickCount);

        // Runs before anything else reads applicationId and relies on GameLanguage's narrowing to
        // supported languages.
        SetApplicationID();

        playerExpInfo = new PlayerExp();
        CheckIfContestEnabled();

        backManager = GetComponent<BackManager>();
        rankedDataController = gameObject.GetOrAddComponent<RankedDataController>();
		notificationsManager = new NotificationsManager();
		localPushNotificationsController = gameObject.GetOrAddComponent<LocalPushNotificationsController>();
		additionalPrizesInOnlineTournaments = new AdditionalPrizesOnlineTournament();
		newItemTagManager = gameObject.GetOrAddComponent<NewItemTagManager>();
		actionMessaging = new ActionMessagingManager();
		friendsMessaging = new FriendsActionsMessages();
        friendsRecordsController = new FriendsRecordsController();

		onlineTournamentActiveNotifications = new OnlineTournamentActiveNotifications();

        // Android and iPhone get their store rate link and in-app purchases, and iPhone also sets
        // the ios flag used in network requests. Any other platform gets an empty link and no
        // purchases.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                rateAppLink = rateAppLink_Android;
                iapEnabled = true;
                break;
            case RuntimePlatform.IPhonePlayer:
				rateAppLink = rateAppLink_iOS;
				iapEnabled = true;
                ios = true;
				break;
            default:
                rateAppLink = string.Empty;
				iapEnabled = false;
                // On other platforms a fixed user id is written into the scene's UserPreferences.
                var userPref = GameObject.FindObjectOfType<UserPreferences>();

                userPref.playerData.userId = "8347847";
                break;
        }
    }

	//Wpisać Application ID pobrane z backendu
	private void SetApplicationID()
	{

		// The id depends on the language returned by GameLanguage, so each supported language
		// selects its own backend application.
		switch (GameLanguage.GetSystemLanguageForDevice())
		{
			case SystemLanguage.Norwegian:
				applicationId = 58;
				break;
			case SystemLanguage.Polish:
				applicationId = 19;
				break;
			case SystemLanguage.Russian:
				applicationId = 59;
				break;
			case SystemLanguage.Slovenian:
				applicationId = 60;
				break;
			case SystemLanguage.Czech:
				applicationId = 53;
				break;
			case SystemLanguage.English:
				applicationId = 54;
				break;
			case SystemLanguage.Finnish:
				applicationId = 55;
				break;
			case SystemLanguage.German:
				applicationId = 56;
				break;
			case SystemLanguage.Japanese:
				applicationId = 57;
				break;
			default:
				applicationId = -1;
				break;
		}
	}

    /// <summary>
    /// Compares only the UTC calendar date, so the contest stays enabled through the whole of
    /// contestToDate.
    /// </summary>
    private void CheckIfContestEnabled()
    {
        var dateNow = DateTime.UtcNow.Date;
        if (dateNow <= contestToDate)
        {
            contestEnabled = true;
        }
        else
        {
            contestEnabled = false;
        }
    }

    /// <summary>
    /// Runs the manager initialization first and then initializes ads on the AdsController attached
    /// to this object.
    /// </summary>
    public void OnRodoAccepted()
    {
        CluifyManager.InitializeCluify();
		GetComponent<AdsController>().InitializeAds();
    }

    public void OnRodoConsentWithhold()
    {
        // With consent withheld, ads are reconfigured with false instead of initialized.
        GetComponent<AdsController>().Reconfigure(false);
    }

	public RankedDataController rankedDataController;
	public Notifications.INotificationsManager notificationsManager;
	public Notifications.LocalPushNotificationsController localPushNotificationsController;
	public AdditionalPrizesOnlineTournament additionalPrizesInOnlineTournaments;
	public NewItemTagManager newItemTagManager;
	public ActionMessagingManager actionMessaging;
    public FriendsActionsMessages friendsMessaging;
    public FriendsRecordsController friendsRecordsController;

	public OnlineTournamentActiveNotifications onlineTournamentActiveNotifications;

	public int minLevelToUnlockRankedGames = 102;

	public int regionsNumber = 7;
    public int levelsPerRegion = 9;
    public int numberOfGoldMedalsToUnlockNewRegion = 4;
	[HideInInspector]
	public string rateAppLink = string.Empty;

	public int maxNumberOfGamesWithFriends = 10;
	public int lastActiveMapRegion = 1;
	public Vector2 currentMapTransition = Vector2.zero;
}
