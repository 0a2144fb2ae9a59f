/*
 * Tournament variant of the in-game summary controller: it rewires the proceed and back buttons
 * for wins and losses. Proceed first shows the general classification. From there it either
 * advances to the next hill or, on the last map, opens the prize scene. Progress lives in the
 * Tournaments object found in Awake and is saved after each change: the hill index and a copy of
 * the standings on leaving, and timesWon plus a reset when the tournament ends. On the final map
 * the back button is disabled, so the tournament has to be finished through proceed.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Events;

public class SummaryScreenInGameControllerTournament : SummaryScreenInGameController
{
    protected Tournaments tour;

    protected override void Awake()
    {
        base.Awake();

        tour = FindObjectOfType<Tournaments>();
    }

    /// <summary>
    /// Saves before moving on: it increments currentHill and replaces the stored classification
    /// with a new list holding the current global scores. It then advances gameInfo's map and
    /// reloads the active scene to play the next hill.
    /// </summary>
    protected void OnClickNextHill()
    {
        ClearAllListenersFromAllButtons();

        tour.tournamentsData.tournaments[gameInfo.tourID].currentHill++;
        List<PlayerScore> playerScores = gameInfo.getGlobalData();

        tour.tournamentsData.tournaments[gameInfo.tourID].classification = new List<PlayerScore>();

        for (int n = 0; n < playerScores.Count; n++)
        {
            tour.tournamentsData.tournaments[gameInfo.tourID].classification.Add(playerScores[n]);
        }
        tour.Save();

        gameInfo.nextMap();

        ChangeSceneScript script = new ChangeSceneScript();
        script.Start();
        script.ChangeScene(SceneManager.GetActiveScene().name);
    }

    protected override void SetButtonsActionsLose()
    {
        SetTranslatedText(proceedButtonText, "NextButton");
        // Called with false here and with true in the win path.
        gameInfo.calculateGlobalScore(false);

        SetNewListenerForButton(proceedButton, OnClickButtonShowGlobalScore);

        if (gameInfo.getCurrentMap() == gameInfo.getMaxMaps())
        {
            DisableBackButton();
        }
        else
        {
            SetNewListenerForButton(backToMenuButton, OnClickMainMenuTournament);
        }
    }

    protected void DisableBackButton()
    {
        // Removes the listeners, then disables the Button component, its text and every child
        // Image. The GameObject stays active but can't be seen or clicked.
        backToMenuButton.onClick.RemoveAllListeners();

        backToMenuButton.enabled = false;
        Text childText = backToMenuButton.GetComponentInChildren<Text>();
        childText.enabled = false;

        var images = backToMenuButton.GetComponentsInChildren<Image>();
        foreach (var image in images)
        {
            image.enabled = false;
        }

    }

    protected override void SetButtonsActionsWinInSeries2()
    {
        SetTranslatedText(proceedButtonText, "NextButton");

        // When IsNextMapReady is false, proceed skips the classification view and goes straight to
        // the prizes.
        if (IsNextMapReady())            
        {
            gameInfo.calculateGlobalScore(true);
            if (gameInfo.getCurrentMap() == gameInfo.getMaxMaps())
            {
                DisableBackButton();
            }
            else
            {
                SetNewListenerForButton(backToMenuButton, OnClickMainMenuTournament);
            }

            SetNewListenerForButton(proceedButton, OnClickButtonShowGlobalScore);
        }
        else
        {
            SetNewListenerForButton(proceedButton, CreatePrizesMenuTournament);
        }
    }

    protected override void SetCurrentMapValue()
    {

        base.SetCurrentMapValue();

        GameObject prefabHillName = GameObject.Find("HillName (1)");
        if (prefabHillName != null)
        {
            INIParser parserIni = new INIParser();
            var ini = Resources.Load("Tournaments/tournaments") as TextAsset;
            parserIni.Open(ini);


            // Shows a 1-based "current / total" count. For example, currentHill 2 with
            // numberOfHills 5 in section "turniej_<tourID>" shows "3 / 5". A missing key reads as
            // 0.
            prefabHillName.GetComponentInChildren<Text>().text = (tour.tournamentsData.tournaments[gameInfo.tourID].currentHill + 1).ToString() + " / " +
                parserIni.ReadValue("turniej_" + gameInfo.tourID, "numberOfHills", 0);
            parserIni.Close();
        }

    }

    protected void OnClickButtonShowGlobalScore()
    {
        SetTranslatedText(title, "GeneralClassification");
        SetTranslatedText(subTitle, "Tournament_" + gameInfo.tourID);

        SetTranslatedText(proceedButtonText, "NextButton");

        summaryScreenInGameGUI.ClearAll();
        summaryScreenInGameGUI.AddBars(gameInfo.getGlobalData(), gameInfo.getHumanData().playerName, 999, RoundType.SHOW_GLOBAL_DATA, GameType.TOURNAMENT, gameInfo.getHumanData().position);

        // On the last map proceed opens the prizes. Otherwise it saves progress and loads the next
        // hill.
        if (gameInfo.getCurrentMap() == gameInfo.getMaxMaps())
        {
            SetNewListenerForButton(proceedButton, CreatePrizesMenuTournament);                    

        }
        else
        {
            SetNewListenerForButton(proceedButton, OnClickNextHill);
            
        }


    }

    /// <summary>
    /// Saves the same progress as OnClickNextHill before leaving. The stored hill index and
    /// standings therefore already include the finished hill.
    /// </summary>
    protected void OnClickMainMenuTournament()
    {
        ClearAllListenersFromAllButtons();

        tour.tournamentsData.tournaments[gameInfo.tourID].currentHill++;
        List<PlayerScore> playerScores = gameInfo.getGlobalData();

        tour.tournamentsData.tournaments[gameInfo.tourID].classification = new List<PlayerScore>();

        for (int n = 0; n < playerScores.Count; n++)
        {
            tour.tournamentsData.tournaments[gameInfo.tourID].classification.Add(playerScores[n]);
        }
        tour.Save();

        OnClickButtonMainMenu();
    }

    protected void CreatePrizesMenuTournament()
    {
        ClearAllListenersFromAllButtons();

        ShowRateAppPanelAndAds();

        // Runs before CreatePrizeDataDTO, which reads globals.playerExpInfo.
        gameInfo.addExpAndMoney();

        List<PlayerScore> players = FindObjectOfType<SummaryScreenInGameGUI>().GetAllPlayerScore();
        PlayerScore human = null;

        // The human is taken to be the first score with a non-negative unique_id.
        for(int i=0; i < players.Count; i++)
        {            
            if(players[i].unique_id >= 0)
            {
                human = players[i];
                break;
            }
        }
        if (human.position == 1)
        {
            tour.tournamentsData.tournaments[gameInfo.tourID].timesWon++;

        }

        // Resets the tournament to its first hill and empties the standings after counting a
        // possible win.
        tour.tournamentsData.tournaments[gameInfo.tourID].currentHill = 0;
        tour.tournamentsData.tournaments[gameInfo.tourID].classification.Clear();
        tour.Save();
        
        // The prize data is handed over through globals before the PrizeScene load starts.
        globals.prizeDataDTO = CreatePrizeDataDTO(players, human);

        LoadingCanvasController lcc = FindObjectOfType<LoadingCanvasController>();
        lcc.StartLoadingCanvasAnimation("PrizeScene");
    }

    protected PrizeDataDTO CreatePrizeDataDTO(List<PlayerScore> players, PlayerScore human)
    {
        List<PlayerScore> podiumPlayers = FindPodiumPlayers(players, human);   

        List<PrizeTypeItem> prizeItems = new List<PrizeTypeItem>();
        prizeItems.Add(new PrizeTypeItem(ItemType.MONEY, globals.playerExpInfo.moneyGainedFromPosition, true, 0));
        prizeItems.Add(new PrizeTypeItem(ItemType.XP, globals.playerExpInfo.expGained, true, 0));

        // lootboxes:
        List<PrizeTypeLootBox> lootboxes = new List<PrizeTypeLootBox>();
        // Only a tournament winner gets a lootbox. The result of AddLootBoxToInventory is passed
        // on as its collect flag.
        if (human.position == 1) // win tournament = epic lootbox
        {
            LootBoxType lootBoxType = LootBoxType.EPIC;

            bool collect;

            collect = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(lootBoxType);
            lootboxes.Add(new PrizeTypeLootBox(lootBoxType, collect));
        }        

        HillsManager hillsManager = new HillsManager();
        // The prize background comes from the last hill id in gameInfo.hillsId.
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.hillsId.Count - 1]));

        return new PrizeDataDTO(podiumPlayers, gameInfo.getHumanData().playerName,
            hill.backgroundSprite, 
            prizeItems, lootboxes);
    }

    private List<PlayerScore> FindPodiumPlayers(List<PlayerScore> playersList, PlayerScore human)
    {
        List<PlayerScore> result = new List<PlayerScore>();

        for (int i = 0; i < playersList.Count; i++)
        {
            // Takes every player with position 3 or less, so tied positions can give more than
            // three entries.
            if (playersList[i].position <= 3)
            {
                result.Add(playersList[i]);
            }
        }

        // A human outside the top three is appended. For example, a human in 6th place gives the
        // podium three plus the human, four entries in all.
        if (human.position > 3)
        {
            result.Add(human);
        }

        return result;

    }
    
    protected override void SetGameModeText()
    {
        SetTranslatedText(gameModeText, "Tournament_" + gameInfo.tourID);
    }

    protected override bool EnableGeneralClassification()
    {
        return false;
    }
}
