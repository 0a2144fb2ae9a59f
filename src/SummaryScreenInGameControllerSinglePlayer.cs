/*
 * Summary screen for single player games. When the series is won, prizes are granted at once: exp
 * and money, a COMMON loot box for a win, and a possible analytics event. The podium list, money,
 * XP and box go into a private PrizeDataDTO. The proceed button then calls CreatePrizesMenu, which
 * copies that data to globals.prizeDataDTO and loads the PrizeScene. The mode text is blank and
 * the general classification is turned off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class SummaryScreenInGameControllerSinglePlayer : SummaryScreenInGameController
{
    //Dane ktore przechowujemy i przechodza do nastepnej sceny - prizeScene
    PrizeDataDTO prizeDataDTO; // nagrody za wyscig

    protected override void SetButtonsActionsWinInSeries2()
    {
        SetTranslatedText(proceedButtonText, "NextButton");

        // Prizes are granted here when the buttons are set up, not when the player presses
        // proceed.
        prizeDataDTO = CreatePrizeDataDTO();

        SetNewListenerForButton(proceedButton, CreatePrizesMenu);
        ShowRateAppPanelAndAds();
    }


    //Tworzy liste graczy podium w formie objektu PlayerScore
    //lista -> podium potrzebne do PrizeSceneController
    private List<PlayerScore> FindPodiumPlayers(List<PlayerScore> playersList)
    {
        List<PlayerScore> podiumPlayers = new List<PlayerScore>();

        //Wyszukiwanie graczy ktorzy wypadli na podium
        for (int i = 0; i < playersList.Count; i++)
        {
            // Keeps places 1 to 3; a human in 2nd is already in this list and is not appended
            // again below.
            if (playersList[i].position <= 3)
            {
                podiumPlayers.Add(playersList[i]);
            }
        }

        // if human player not on podium
        if (jumpSummary.GetPlayerScore().position > 3)
        {
            podiumPlayers.Add(jumpSummary.GetPlayerScore());
        }

        return podiumPlayers;
    }

    //Tworzy prizeScene
    protected void CreatePrizesMenu()
    {
        ClearAllListenersFromAllButtons();

        //Ukrycie statystyk
        FadeOut();
        // Hands the prepared data to the shared globals field that the PrizeScene reads.
        globals.prizeDataDTO = prizeDataDTO;

        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("PrizeScene");
    }


    private PrizeDataDTO CreatePrizeDataDTO()
    {
        // Runs before playerExpInfo is read for the money and XP items below.
        gameInfo.addExpAndMoney();

        List<PlayerScore> list = gameInfo.getScore();

        List<PlayerScore> playersThatTookPodiumPlaces = FindPodiumPlayers(list);

        List<PrizeTypeItem> prizesToScene = new List<PrizeTypeItem>();

        prizesToScene.Add(new PrizeTypeItem(ItemType.MONEY, globals.playerExpInfo.moneyGainedFromPosition, true));
        prizesToScene.Add(new PrizeTypeItem(ItemType.XP, globals.playerExpInfo.expGained, true));

        List<PrizeTypeLootBox> prizeTypeLootBoxes = new List<PrizeTypeLootBox>();

        if (gameInfo.getHumanData().position == 1)
        {
            LootBoxType lootBoxType = LootBoxType.COMMON;
            bool wasBoxAdded = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(lootBoxType);
            prizeTypeLootBoxes.Add(new PrizeTypeLootBox(lootBoxType, wasBoxAdded));
        }

        CheckConditionsToSendEndGameAnalyticsEvent();

        HillsManager hillsManager = new HillsManager();
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.hillsId.Count - 1]));

        return new PrizeDataDTO(playersThatTookPodiumPlaces, gameInfo.getHumanData().playerName, hill.backgroundSprite, prizesToScene, prizeTypeLootBoxes);
    }

    private void CheckConditionsToSendEndGameAnalyticsEvent()
    {
        // Sent only when the human finishes in the top 3 and the previous best ranking on this
        // hill was 4th or worse: previous best 5, now 2, sends it; previous best 3 does not.
        if (gameInfo.getHumanData().position <= 3 && globals.lastPlayedHillBestRankingPosition >= 4)
        {
            NearEndOfGameAnalytics nearEndOfGameAnalytics = new NearEndOfGameAnalytics();
            nearEndOfGameAnalytics.OnLevelFinished(int.Parse(gameInfo.hillId));
        }
    }

    protected override void SetGameModeText() { }

	/// <summary>
	/// Single player games show no general classification.
	/// </summary>
	protected override bool EnableGeneralClassification()
	{
		return false;
	}
}
