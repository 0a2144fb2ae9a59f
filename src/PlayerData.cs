using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Old save format, kept only so it can be read and converted to PlayerDataNew.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public int displayedInterstitialAdsNumber = 0; // Number of interstitial ads displyaed. Modulo division with config value is done for interstitial displaying.
    public int watchedV4VCAdsNumber = 0;
    public int completedGamesNumber = 0; // Number of completed games. Increased on exit to the menu. Modulo division with config value is done for interstitial displaying.

    /// <summary>
    /// Holds identifiers of ads the player clicked; it has no field in the new format and is
    /// dropped when migrating.
    /// </summary>
    public List<string> gamesAdsVisited = new List<string>(); // Ads that player was registered to after clicking on them.

    public int gameRuns = 0;
    public int indexOfNextGameAd = 0;
    public bool gameRated = false;
    public bool sound = true;
    public bool music = true;
    public bool adsDisabled_IAP = false;
    public bool lord = false;
    public bool allLevelsUnlocked_IAP = false;
    public SystemLanguage language;
    public string playerName = string.Empty;
    public int money;
    public Globals.GENDER playerGender;
    public string userId = string.Empty;
    public string facebookId = string.Empty;
    public JumperData jumperData = new JumperData();
    public UserItems purchaseItemsData = new UserItems();
    /// <summary>
    /// Old per-hill records; migration copies them into UnlockedLevels.
    /// </summary>
    public RecordsManager recordsManager = new RecordsManager();
    public bool animateNewLevelUnlock = true;
    public bool firstLevelShineAnimation = true;
    /// <summary>
    /// Starts true; a new game can set it false.
    /// </summary>
    public bool isNewValidateMethodRequired = true; // Is set to true by default. Later set to false after the first succesful validation. Or not true if a new game is made.
    public int levelsUnlocked;
    public bool newWayOfComputingUnlockedRegions = false;
    public bool tutorialShown;
    public bool RODOAccepted;
    /// <summary>
    /// Stored as text; this class does not parse it.
    /// </summary>
    public string saveDate = string.Empty;

    public PlayerData()
    {
    }
}
