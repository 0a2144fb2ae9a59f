/*
 * Summary screen for friends games, which reuses the fast game flow with a different mode label.
 * CreatePrizesMenu builds the prize data from the inherited podium and then loads the PrizeScene.
 * CreatePrizeDataDTO grants the money and XP items and a COMMON loot box for first place. It has
 * no random box and sets no ranking points. It is virtual so that the tournament summary can
 * replace how prizes are found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class SummaryScreenInGameControllerFriendsGame : SummaryScreenInGameControllerFastGame
{
    protected override void SetGameModeText()
    {
        gameModeText.text = lang.GetLocalizedStringWithNewLineCharacters("RivalryFbGame");
    }

    public override void CreatePrizesMenu()
    {
        List<PlayerScore> list = gameInfo.getGlobalData();
        FadeOut();

        // Passes the inherited public podium list, which is not filled in this class.
        CreatePrizeDataDTO(podium);

        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("PrizeScene");
    }

    /// <summary>
    /// Tworzy prizeDataDTO zawierajace informacje o tym, jakie nagrody zdobyl gracz oraz czy wpadly mu skrzynki
    /// </summary>
    public virtual void CreatePrizeDataDTO(List<PlayerScore> podiumPlayers)
    {
        List<PrizeTypeItem> prizesToScene = new List<PrizeTypeItem>();
        prizesToScene.Add(new PrizeTypeItem(ItemType.MONEY, globals.playerExpInfo.moneyGainedFromPosition, true));
        prizesToScene.Add(new PrizeTypeItem(ItemType.XP, globals.playerExpInfo.expGained, true));

        List<PrizeTypeLootBox> prizeTypeLootBoxes = new List<PrizeTypeLootBox>();

        // Only the winner gets a box here; no random chance for lower places as in the fast game.
        if (gameInfo.getHumanData().position == 1)
        {
            LootBoxType lootBoxType = LootBoxType.COMMON;
            bool wasBoxAdded = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(lootBoxType);
            prizeTypeLootBoxes.Add(new PrizeTypeLootBox(lootBoxType, wasBoxAdded));
        }

        HillsManager hillsManager = new HillsManager();
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.hillsId.Count - 1]));
        // Writes to the shared globals field that the PrizeScene reads after the load above.
        globals.prizeDataDTO = new PrizeDataDTO(podiumPlayers, gameInfo.getHumanData().playerName, hill.backgroundSprite, prizesToScene, prizeTypeLootBoxes);
    }
}
