/*
 * Summary screen for fast games. CreatePrizesMenu fills the shared globals.prizeDataDTO, which the
 * PrizeScene uses, and then loads that scene through the loading canvas. The money and XP come
 * from globals.playerExpInfo. A winner gets an EPIC loot box, and places 4 and below may get a
 * COMMON box at random. The player's gained ranking points are also added. OnClickNextHill moves
 * gameInfo to the next map and reloads the current scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SummaryScreenInGameControllerFastGame : SummaryScreenInGameController
{

    /// <summary>
    /// Public and not filled in this class; it is passed unchanged into the prize data as the
    /// podium.
    /// </summary>
    public List<PlayerScore> podium = new List<PlayerScore>();

    // Ponizej podajemu procentowa szanse na wyswietlenie pojedynczej skrzynki
    private float procentChanceToGetLootBox = 6;


    public void OnClickNextHill()
    {
                       
        // The map is advanced before the reload, so the reloaded scene starts on the next hill.
        gameInfo.nextMap();
        ChangeSceneScript changeSceneScript = new ChangeSceneScript();
        changeSceneScript.Start();
        changeSceneScript.ChangeScene(SceneManager.GetActiveScene().name);
    }

    public virtual void CreatePrizesMenu()
    {


        List<PlayerScore> list = gameInfo.getGlobalData();
        FadeOut();

        List<PrizeTypeItem> prizesToScene = new List<PrizeTypeItem>();
        prizesToScene.Add(new PrizeTypeItem(ItemType.MONEY, globals.playerExpInfo.moneyGainedFromPosition, true));
        prizesToScene.Add(new PrizeTypeItem(ItemType.XP, globals.playerExpInfo.expGained, true));

        HillsManager hillsManager = new HillsManager();
        // The hill shown is the last entry of hillsId, parsed as an int; a non-numeric id throws
        // FormatException.
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.hillsId.Count - 1]));

        List<PrizeTypeLootBox> prizeTypeLootBoxes = new List<PrizeTypeLootBox>();

        if(gameInfo.getHumanData().position == 1)
        {
            LootBoxType lootBoxType = LootBoxType.EPIC;
            // The result of adding to the inventory is kept with the box entry, so the prize scene
            // receives both.
            bool wasBoxAdded = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(lootBoxType);
            prizeTypeLootBoxes.Add(new PrizeTypeLootBox(lootBoxType, wasBoxAdded));
        }
        else
        {
            // Szansa na uzyskanie skrzyni za proces miejsc
            float rand = UnityEngine.Random.Range(0f, 100f);

            // A number is drawn for every non-winner, but only places 4 and below can use it: 5th
            // place with 4.2 gets a COMMON box, and 6.0 still qualifies because of <=. Places 2
            // and 3 never get a box.
            if(gameInfo.getHumanData().position >= 4 && rand <= procentChanceToGetLootBox)
            {
                // Generowanie skrzyni
                LootBoxType lootBoxType = LootBoxType.COMMON;
                bool wasBoxAdded = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(lootBoxType);
                prizeTypeLootBoxes.Add(new PrizeTypeLootBox(lootBoxType, wasBoxAdded));
            }

        }
        
        globals.prizeDataDTO = new PrizeDataDTO(podium, gameInfo.getHumanData().playerName, hill.backgroundSprite, prizesToScene, prizeTypeLootBoxes);
        // Requires gameInfo to be a GameInfoMultiplayer; the cast throws otherwise.
        globals.prizeDataDTO.gainedRankingPoints = ((GameInfoMultiplayer)gameInfo).GetUserGainedRanking();

        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("PrizeScene");
    }

    /// <summary>
    /// Left empty, so no buttons are wired for a loss in this mode.
    /// </summary>
    protected override void SetButtonsActionsLose()
    {

    }

    protected override void SetButtonsActionsWinInSeries2()
    {

    }


    protected override void SetGameModeText()
    {
        gameModeText.text = lang.GetLocalizedStringWithNewLineCharacters("FastGame");
    }

}
