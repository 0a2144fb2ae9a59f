/*
 * Summary screen for hot seat games, where players take turns on shared hills. After a hill is
 * won, the proceed button either opens the general classification or ends the game. The
 * classification screen then offers the next hill or the main menu on the last map. Each hill's
 * first-place player is recorded through gameInfo.AddPlayerWinHill, and the classification ribbons
 * show those names. Every ribbon uses the first-place type and no head sprite is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SummaryScreenInGameControllerHotSeat : SummaryScreenInGameController
{

    protected override void SetButtonsActionsWinInSeries2()
    {
        SetTranslatedText(proceedButtonText, "NextButton");

        if (IsNextMapReady())
        {
            // Recorded before the classification is built, because GetRibbonText later reads a
            // winner per hill index.
            AddPlayerWinHill();

            // The global score is only calculated once the current map is the last one.
            if (gameInfo.getCurrentMap() == gameInfo.getMaxMaps())
            {
                gameInfo.calculateGlobalScore(true);
            }

            SetNewListenerForButton(proceedButton, OnClickButtonShowGlobalScore);
        }
        else
        {
            // Listeners are cleared first; ShowRateAppPanelAndAds is added after the global score
            // handler, so one click runs both in that order.
            proceedButton.onClick.RemoveAllListeners();
            if (gameInfo.getMaxMaps() == 1)
            {
                gameInfo.calculateGlobalScore(true);
                SetNewListenerForButton(proceedButton, OnClickButtonShowGlobalScore);
                proceedButton.onClick.AddListener(ShowRateAppPanelAndAds);
            }
            else
            {
                // A game with several maps whose next map is not ready ends here and goes to the
                // main menu.
                GoToMainMenu();
            }
        }
    }

    private void AddPlayerWinHill()
    {
        var data = gameInfo.getScore();
        // Takes the first score at position 1 only; if none has position 1, nothing is recorded
        // for this hill.
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].position == 1)
            {
                PlayerWinHill playerWinHill = new PlayerWinHill();
                playerWinHill.name = data[i].playerName;
                playerWinHill.place = data[i].position;
                gameInfo.AddPlayerWinHill(playerWinHill);
                break;
            }
        }
    }

    private void OnClickButtonShowGlobalScore()
    {
        SetTranslatedText(title, "GeneralClassification");
        SetTranslatedText(subTitle, "HotSeat");
        SetTranslatedText(proceedButtonText, "FbGame_PlayerTurn");

        summaryScreenInGameGUI.ClearAll();
        summaryScreenInGameGUI.AddBars(gameInfo.getGlobalData(), string.Empty, 999, RoundType.SHOW_GLOBAL_DATA, GameType.HOTSEAT, 0);

        // On the last map the rate and ads panel is shown and the button leads to the menu;
        // otherwise it starts the next hill.
        if (gameInfo.getCurrentMap() == gameInfo.getMaxMaps())
        {
            ShowRateAppPanelAndAds();
            SetNewListenerForButton(proceedButton, OnClickButtonMainMenu);
        }
        else
        {
            SetNewListenerForButton(proceedButton, OnClickNextHill);
        }

    }

    protected void OnClickNextHill()
    {
        ClearAllListenersFromAllButtons();
        gameInfo.nextMap();
        // The human player order is reshuffled before the scene reloads, so the next hill starts
        // with a new turn order.
        gameInfo.shuffleHumanPlayerOrder(true);
        ChangeSceneScript changeSceneScript = new ChangeSceneScript();
        changeSceneScript.Start();
        changeSceneScript.ChangeScene(SceneManager.GetActiveScene().name);
    }


    protected override void SetGameModeText()
    {
        gameModeText.text = lang.GetLocalizedStringWithNewLineCharacters("HotSeat");
    }

    protected override GeneralClassificationMinatureRibbon GetRibbonType(int indexHillIdInGameInfo)
    {
        // Every hill gets the first-place ribbon because only hill winners are recorded in this
        // mode.
        return GeneralClassificationMinatureRibbon.FIRST_PLACE;
    }

    protected override string GetRibbonText(int indexHillIdInGameInfo)
    {
        // Expects a recorded winner at this index for each hill shown in the classification.
        PlayerWinHill playerWinHill = gameInfo.playersWinHill[indexHillIdInGameInfo];
        return playerWinHill.name;
    }

    protected override Sprite GetSpriteHeadGeneralClassification(List<PlayerScore> playersList, string player)
    {
        return null;
    }
}
