/*
 * Serializable player save data: ad and game counters, purchase flags, sound and music settings,
 * language, name, money, gender, ids, and unlock and tutorial progress, plus nested jumper, item
 * and record data. The nested objects and the ads list are created at declaration, so a new
 * instance has them non-null. A new instance also starts with sound, music, both animation flags
 * and isNewValidateMethodRequired turned on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NetworkPlayerDataNoLord
{
    public int displayedInterstitialAdsNumber;
    public int watchedV4VCAdsNumber;
    public int completedGamesNumber;
    public List<string> gamesAdsVisited = new List<string>();
    public int gameRuns;
    public int indexOfNextGameAd;

    public bool gameRated;
    public bool adsDisabled_IAP;
    public bool allLevelsUnlocked_IAP;
    public bool sound = true;
    public bool music = true;

    public SystemLanguage language;
    public string playerName = string.Empty;
    public int money;
    public Globals.GENDER playerGender;

    public string userId = string.Empty;
    public string facebookId = string.Empty;

    public bool animateNewLevelUnlock = true;
    public int levelsUnlocked;
    public bool newWayOfComputingUnlockedRegions;
    public bool firstLevelShineAnimation = true;
    public bool tutorialShown;
    public bool isNewValidateMethodRequired = true;
    public JumperData jumperData = new JumperData();

    public UserItems purchaseItemsData = new UserItems();
    public RecordsManagerNew recordsManager = new RecordsManagerNew();

    public string saveDate = string.Empty;
}
