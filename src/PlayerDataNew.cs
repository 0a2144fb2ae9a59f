using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Current save format; new fields must have defaults because older saves lack them.
/// </summary>
[System.Serializable]
public class PlayerDataNew
{
    public int displayedInterstitialAdsNumber = 0; // Number of interstitial ads displyaed. Modulo division with config value is done for interstitial displaying.
    public int watchedV4VCAdsNumber = 0;
    public int completedGamesNumber = 0; // Number of completed games. Increased on exit to the menu. Modulo division with config value is done for interstitial displaying.
    public int jumpsCompleted = 0;
    public List<string> gamesAdsVisited = new List<string>();
    public int indexOfNextGameAd;

    public int gameRuns = 0;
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
    public UserItemsNew purchaseItemsData = new UserItemsNew();
    public bool animateNewLevelUnlock = true;
    public bool firstLevelShineAnimation = true;
    public bool isNewValidateMethodRequired = true; // Is set to true by default. Later set to false after the first succesful validation. Or not true if a new game is made.
    public int levelsUnlocked;
    public bool newWayOfComputingUnlockedRegions = false; // No longer used. Kept for savety reasons.
    public bool tutorialShown;
    public bool RODOAccepted;
    public string saveDate = string.Empty;

    /// <summary>
    /// Defaults to true so a fresh save shows no season info.
    /// </summary>
    public bool newSeasonInfoShown = true;

    public int rankedPoints;

    public int careerButtonNotifications;
    public int rivalryButtonNotifications;
    public int chestsButtonNotifications;

    // Number of cards.
    public int cardsFoot = 0;
    public int cardsTrail = 0;
    public int cardsTorso = 0;
    public int cardsHelmet = 0;
    public int cardsSet = 0;
    public int cardsGoldHill = 0;

    public UnlockedLevels unlockedLevels = new UnlockedLevels();

    // Lootboxes will be loaded during startup process 
    public LootBoxesInInventory lootBoxesInInventory = new LootBoxesInInventory();

    public HowManyTimesOpenedLootBoxTypes howManyTimesOpenedLootBoxTypes = new HowManyTimesOpenedLootBoxTypes();

    public float regionsScrollRectPosition;

    /// <summary>
    /// Starts empty; UIStoryModeRegionsController adds one slot per region.
    /// </summary>
    public List<float> countriesScrollRectPosition = new List<float>();

    public bool noFreeLootBoxMessageShown = false;

    /// <summary>
    /// Migrates an old save: fields with matching names copy through a JSON round trip, the rest
    /// are converted below.
    /// </summary>
    public static PlayerDataNew CreatePlayerDataNewFromPlayerData(PlayerData playerDataOld)
    {
        // Convert.
        string tempSerialized = JsonUtility.ToJson(playerDataOld);
        PlayerDataNew playerDataNew = JsonUtility.FromJson<PlayerDataNew>(tempSerialized);

        // Convert records manager list.
        for (int i = 0; i < playerDataOld.recordsManager.records.Count; i++)
        {
            Record oldRecord = playerDataOld.recordsManager.records[i];
            UnlockedLevels.Level newRecord = new UnlockedLevels.Level(oldRecord.hillId);
            newRecord.bestRankingPosition = oldRecord.bestRankingPosition;
            newRecord.unlockedNextLevel = oldRecord.unlockedNextLevel;
            playerDataNew.unlockedLevels.AddLevel(newRecord);
        }

        // From level 100 the experience is reset, as the level no longer rises.
        if (playerDataNew.jumperData.characterLevel >= 100)
        {
            playerDataNew.jumperData.currentExp = 0;
        }

        // Convert unlocked skins by purchase.
        List<SkinPurchaseData> purchasedSkins = playerDataOld.purchaseItemsData.getPurchaseSkinsData();
        for (int i = 0; i < purchasedSkins.Count; i++)
        {
            if (purchasedSkins[i].foot == true) playerDataNew.purchaseItemsData.BuyItem(purchasedSkins[i].skinId, SkinParts.FOOT);
            if (purchasedSkins[i].helmet == true) playerDataNew.purchaseItemsData.BuyItem(purchasedSkins[i].skinId, SkinParts.HELMET);
            if (purchasedSkins[i].torso == true) playerDataNew.purchaseItemsData.BuyItem(purchasedSkins[i].skinId, SkinParts.TORSO);
        }

        // Return value.
        return playerDataNew;
    }

    public PlayerDataNew()
    {

    }
}
