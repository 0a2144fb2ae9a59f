/*
 * Shows one region's level map as an overlay. LoadRegionPrefab enables the canvas and instantiates
 * the region prefab under the scroll content. It fades the canvas group in with iTween, registers
 * with the back manager, sets each level button to unlocked, animating or locked from saved
 * progress, and restores the saved scroll position. FadeOut reverses the fade; when it completes,
 * the horizontal scroll position is saved for that region and the prefab is destroyed. Start must
 * have run first, because DefineConnections fills the references the load path uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMapController : MonoBehaviour, IBackAction 
{
    UserPreferences userPreferences;

    AudioSource[] allAudioSources;
    Transform regionSpawnPoint;
    GameObject regionSpawned;
    CanvasGroup canvasGroup;

    AudioController audioController;

    ScrollRect worldsScrollRect;


    int levelsPerRegion;


    /// <summary>
    /// Gold medals still needed for the next region. GetNumberOfUnlockedRegions sets it only when
    /// the rankings rule stops before the last region; otherwise it keeps its earlier value, which
    /// Start sets to 0.
    /// </summary>
    int missingGoldMedals;
    /// <summary>
    /// Region shown now, counted from 1; 0 means none, and SerializeCountryScrollRectPosition then
    /// skips saving.
    /// </summary>
    int regionId;

    UIStoryModeCountry clickedCountryObject;

    public UIStoryModeCountry ClickedCountryObject 
    {
        get { return clickedCountryObject; }
        set { clickedCountryObject = value; }
    }

    void Awake()
    {
    }

    void Start()
    {
        audioController = FindObjectOfType<AudioController>();
        if (audioController.GetBackground() != "background_music")
        {
            audioController.PlayBackground("background_music");
        }

        levelsPerRegion = Singleton<Globals>.instance.levelsPerRegion;
        missingGoldMedals = 0;
        DefineConnections();
        // The canvas group starts fully transparent and not interactable until a region is loaded.
        FadingTween(0);

        RODO.TryOpenRODOPanel();
    }

    void DefineConnections()
    {
        userPreferences = FindObjectOfType<UserPreferences>();

        regionSpawnPoint = transform.FindDeepChild("ScrollContent");
        canvasGroup = GetComponent<CanvasGroup>();
        worldsScrollRect = transform.FindDeepChild("Map").GetComponent<ScrollRect>();
    }

    public void LoadRegionPrefab(int regionId)
    {
        this.regionId = regionId;

        GetComponent<Canvas>().enabled = true;

        // The prefab path is "MapRegions/Region_" plus the id, for example Region_3 for region 3.
        regionSpawned = Instantiate(Resources.Load("MapRegions/Region_" + regionId), regionSpawnPoint) as GameObject;

        FadeIn();

        LoadMapProgress();

        SetWorldPosition();

        SetCountryScrollRectPosition();
    }

    protected void SetWorldPosition(){
        // Vector2.zero counts as "no stored position", so a stored transition of exactly (0, 0) is
        // never applied.
        if(Singleton<Globals>.instance.currentMapTransition != Vector2.zero && worldsScrollRect != null){
            worldsScrollRect.normalizedPosition = Singleton<Globals>.instance.currentMapTransition;
        }
    }

    public void FadeIn()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "FadingTween"));
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    public void FadeOut()
    {        
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.4f, "onupdate", "FadingTween", "oncomplete", "OnFadeOutCompleted"));
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    /// <summary>
    /// iTween calls this by name on each update; input works only while alpha is above 0.7, so
    /// buttons turn on late in a fade in and off early in a fade out.
    /// </summary>
    void FadingTween(float alpha)
    {   
        canvasGroup.alpha = alpha;
        canvasGroup.interactable = alpha > 0.7f;
    }

    /// <summary>
    /// Runs through iTween's oncomplete after FadeOut. The scroll position is saved before regionId
    /// is reset, because saving is skipped once it is 0.
    /// </summary>
    void OnFadeOutCompleted()
    {
        SerializeCountryScrollRectPosition();

        regionId = 0;

        GetComponent<Canvas>().enabled = false;
        Destroy(regionSpawned);
        regionSpawned = null;
    }

    public void ShowTopBar()
    {
        Animator animator = GameObject.Find("OptionsButton").GetComponent<Animator>();
        animator.SetTrigger("FadeIn");
    }

    public void HideTopBar()
    {
        Animator animator = GameObject.Find("OptionsButton").GetComponent<Animator>();
        animator.SetTrigger("FadeOut");
    }

    public void OnLevelButtonPressed()
    {
        if(worldsScrollRect != null)
        {
        }
    }

    /// <summary>
    /// Counts levels whose best ranking is first place as gold medals, then derives a region count
    /// by two rules. It returns the rankings-rule count once the player has switched to it, and
    /// otherwise the medal-rule count.
    /// </summary>
    private int GetNumberOfUnlockedRegions()
    {
        int numberOfGoldMedals = 0;

        List<UnlockedLevels.Level> unlockedLevelsList = userPreferences.playerData.unlockedLevels.GetLevelsList();

        for (int i = 0; i < unlockedLevelsList.Count; i++)
        {
            if (unlockedLevelsList[i].bestRankingPosition == 1)
            {
                numberOfGoldMedals++;
            }
        }


        int regionInAccordanceWithRankings = 0;
        int regionInAccordanceWithNumberOfMedals = 0;

        INIParser ini = new INIParser();
        TextAsset regionUnlockRulesData = Resources.Load("regionsUnlockRules") as TextAsset;

        ini.Open(regionUnlockRulesData);

        // Rankings rule: for regions 2 to regionsNumber it reads threshold "region_i" from section
        // General, defaulting to 0. The first threshold above the medal count gives i - 1. For
        // example, with 7 golds, region_2 = 5 and region_3 = 10, i = 3 stops with result 2 and 3
        // medals missing. If regionsNumber is below 2 the loop never runs and the result stays 0.
        for (int i = 2; i <= Singleton<Globals>.instance.regionsNumber; i++)
        {
            string key = "region_" + i;
            int value = ini.ReadValue("General", key, 0);

            if (numberOfGoldMedals < value)
            {
                regionInAccordanceWithRankings = i - 1;
                missingGoldMedals = value - numberOfGoldMedals;
                break;
            }
            else if (i == Singleton<Globals>.instance.regionsNumber && numberOfGoldMedals >= value)
            {
                regionInAccordanceWithRankings = Singleton<Globals>.instance.regionsNumber;
                break;
            }
            Debug.Log("missingGoldMedals: " + missingGoldMedals);
        }
        ini.Close();

        // Medal rule: integer division plus one, capped at regionsNumber. With 7 golds and 5 per
        // region this gives 7 / 5 + 1 = 2.
        regionInAccordanceWithNumberOfMedals = (numberOfGoldMedals / Singleton<Globals>.instance.numberOfGoldMedalsToUnlockNewRegion) + 1;
        regionInAccordanceWithNumberOfMedals = Mathf.Min(regionInAccordanceWithNumberOfMedals, Singleton<Globals>.instance.regionsNumber);

        // Once the rankings result reaches the medal result, the switch is saved in player data,
        // so the medal rule is not used again for this player.
        if (regionInAccordanceWithRankings >= regionInAccordanceWithNumberOfMedals)
        {
            userPreferences.playerData.newWayOfComputingUnlockedRegions = true;
            userPreferences.Save(false);
        }

        int regionIdToReturn = 0;

        if (userPreferences.playerData.newWayOfComputingUnlockedRegions)
        {
            regionIdToReturn = regionInAccordanceWithRankings;
        }
        else
        {
            regionIdToReturn = regionInAccordanceWithNumberOfMedals;
        }

        return regionIdToReturn;
    }

    //Uaktualnianie stanu wszystkich skoczni na mapie
    void LoadMapProgress()
    {
        HillsManager hillsManager = new HillsManager();

        hillsManager.CheckUnlockedLevels();

        RegionsManager regionsManager = new RegionsManager();

        // Counts unlocked hills in this region's world. The loop then uses up that count one
        // button at a time from the first child, so unlocked levels fill the lowest slots.
        List<Hill> hills = hillsManager.GetHills(regionsManager.GetRegion(regionId).worldName);
        int unlockedHillsNo = 0;

        foreach(var hill in hills)
        {
            if(!hill.isLocked)
                unlockedHillsNo++;
        }
        
        
        Transform levels = regionSpawned.transform.FindDeepChild("Levels");

        for (int i = 1; i <= levelsPerRegion; i++)
        {
            // While more than one unlocked hill remains, the button shows as unlocked with its
            // medal. The last unlocked one, or every remaining one when allLevelsUnlocked_IAP is
            // set, may play the unlock animation instead. That happens once, since the flag is
            // then cleared, and never on the region's final level. For example, with 3 of 5
            // unlocked and the flag set, buttons 1 and 2 are unlocked, 3 animates, and 4 and 5 are
            // locked.
            if (unlockedHillsNo > 1)
            {
               MapLevelButton mlb = levels.GetChild(i - 1).GetComponent<MapLevelButton>();
               int bestRankingPosition = userPreferences.playerData.unlockedLevels.GetBestRankingPosition(mlb.idSkoczni);
               mlb.SetLevelUnlocked(bestRankingPosition);

               unlockedHillsNo--;
            } else if(unlockedHillsNo == 1 || userPreferences.playerData.allLevelsUnlocked_IAP)
            {
                if (userPreferences.playerData.animateNewLevelUnlock && i != levelsPerRegion)
                {   
                    levels.GetChild(i - 1).GetComponent<MapLevelButton>().SetLevelUnlockingAnimation();
                    userPreferences.playerData.animateNewLevelUnlock = false;
                } else 
                {
                    MapLevelButton mlb = levels.GetChild(i - 1).GetComponent<MapLevelButton>();
                    int bestRankingPosition = userPreferences.playerData.unlockedLevels.GetBestRankingPosition(mlb.idSkoczni);
                    mlb.SetLevelUnlocked(bestRankingPosition);
                }
                
                unlockedHillsNo--;
            } else
            {
                
                MapLevelButton lockedMLB = levels.GetChild(i - 1).GetComponent<MapLevelButton>();
                lockedMLB.SetLevelLocked();
            }
        }

        // Saves the cleared animate flag, so a reload does not replay the animation.
        userPreferences.Save(false);
    }

    public void SerializeCountryScrollRectPosition()
    {
        if (regionId > 0)
        {
            // Only x is stored, at index regionId - 1, so region 1 uses slot 0.
            userPreferences.playerData.countriesScrollRectPosition[regionId - 1] = worldsScrollRect.normalizedPosition.x;
            userPreferences.Save(false);
        }
    }

    public void SetCountryScrollRectPosition()
    {
        // The layout is rebuilt first so that content size is current when normalizedPosition is
        // applied; y is always set to 0.
        LayoutRebuilder.ForceRebuildLayoutImmediate(worldsScrollRect.GetComponent<RectTransform>());
        float storedPosition = userPreferences.playerData.countriesScrollRectPosition[regionId - 1];
        worldsScrollRect.normalizedPosition = new Vector2(storedPosition, 0f);
    }

    #region interfaces implementations

    public void OnBackAction()
    {
        // The back manager can call this only between FadeIn and FadeOut, while the controller is
        // registered; it returns to the career panel.
        FindObjectOfType<MainMenuOverlayController>().OnCareerPanelClick();
    }

    #endregion
}
