using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the pop-ups owed after returning to this scene and shows them one after another. Start
/// checks the shared Globals flags in a fixed order: rate app, new rank, new level and then ranked
/// unlocked. It subscribes to the end of the loading animation only when something was queued. Each
/// shown pop-up calls OpenPopUp again when its panel is destroyed, so the queue drains one panel at
/// a time.
/// </summary>
public class PlayerProgressPopUpsController : MonoBehaviour
{
    public List<System.Action> popUpsInitialization = new List<System.Action>();

    void Start()
    {
        CheckForRateAppPanel();
        CheckRankChange();
        CheckLevelUp();
        RegisterToLoadingCanvas();
    }

    private void RegisterToLoadingCanvas()
    {
        // With nothing queued the event is never subscribed, so no callback fires.
        if (popUpsInitialization.Count > 0)
        {
            LoadingCanvasController.OnLoadingAnimationEnd += OpenPopUp;
        }
    }

    private void OpenPopUp()
    {
        if (popUpsInitialization.Count > 0)
        {
            // The initializer only instantiates a panel and hooks its destroy event, so the entry
            // is removed before the next OpenPopUp can run.
            popUpsInitialization[0]?.Invoke();
            popUpsInitialization.RemoveAt(0);
        }
    }

    private void CheckForRateAppPanel()
    {
        if (Singleton<Globals>.instance.showRateAppPanel)
        {
            // The flag is cleared as soon as it is queued, so the pop-up is not queued again on a
            // later Start.
            Singleton<Globals>.instance.showRateAppPanel = false;
            popUpsInitialization.Add(InitializeRateAppPopUp);
        }
    }

    private void CheckRankChange()
    {
        if (Singleton<Globals>.instance.RankUp)
        {
            Singleton<Globals>.instance.RankUp = false;
            popUpsInitialization.Add(InitializeNewRankPopUp);
        }
    }

    private void CheckLevelUp()
    {
        // Unlike the other flags, levelGained is not reset here; it holds whatever the last
        // experience award computed.
        if (Singleton<Globals>.instance.playerExpInfo.levelGained > 0)
        {
            popUpsInitialization.Add(InitializeNewLevelPopUp);
            CheckIfRankedUnlocked();
        }
    }

    private void CheckIfRankedUnlocked()
    {
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();

        // Queued only when levels were gained and the current level is exactly 6.
        if (userPreferences.playerData.jumperData.characterLevel == 6)
        {
            popUpsInitialization.Add(InitializeRankedUnlockedPopUp);
        }
    }

    private void InitializeNewRankPopUp()
    {
        GameObject newRankPopUpObject = Instantiate(Resources.Load("UI/NewRankPopUp")) as GameObject;
        NewRankPopUp newRankPopUp = newRankPopUpObject.GetComponent<NewRankPopUp>();
        newRankPopUp.OnPanelDestroy += OpenPopUp;
    }

    private void InitializeNewLevelPopUp()
    {
        GameObject newLvlPopUpObject = Instantiate(Resources.Load("UI/UI_PrizesLevelPanel")) as GameObject;
        NewLevelPopUp newLvlPopUp = newLvlPopUpObject.GetComponent<NewLevelPopUp>();
        newLvlPopUp.OnPanelDestroy += OpenPopUp;
    }

    private void InitializeRateAppPopUp()
    {
        GameObject rateAppPopUpObject = Instantiate(Resources.Load("UI/UI_RateApp")) as GameObject;
        RateAppController rateAppController = rateAppPopUpObject.GetComponent<RateAppController>();
        rateAppController.OnPanelDestroy += OpenPopUp;
    }

    private void InitializeRankedUnlockedPopUp()
    {
        GameObject rankedUnlockedObject = Instantiate(Resources.Load("UI/RankedUnlockedCanvas")) as GameObject;
        RankedUnlockedPopUpController rankedUnlockedPopUpController = rankedUnlockedObject.GetComponent<RankedUnlockedPopUpController>();
        rankedUnlockedPopUpController.OnPanelDestroy += OpenPopUp;
    }
}
