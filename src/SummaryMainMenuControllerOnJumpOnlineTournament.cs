/*
 * Online-tournament variant of the main-menu summary controller. It fixes the game type, carries
 * tournament data set from outside, and builds tournament game info with the local player's name
 * as the only user. goToGameRoom rebuilds globals.gameInfo from the room's hills, keeps any
 * earlier hill-winner list, and starts the loading animation for the tournament room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SummaryMainMenuControllerOnJumpOnlineTournament : SummaryMainMenuController
{
    protected NetworkOnlineTournament tournamentData;
    protected override void SetGameType()
    {
        gameType = GameType.ONLINE_TOURNAMENT;
    }

    /// <summary>
    /// Must be called before any game info is built, since both places that create tournament game
    /// info read this field.
    /// </summary>
    public void SetTournamentData(NetworkOnlineTournament tournamentData)
    {
        this.tournamentData = tournamentData;
    }

    protected override void CreateGameInfoDataDTO(List<string> hills, List<string> localUsers)
    {
        globals.gameInfo = new GameInfoMultiplayerOnlineTournament(gameType, hills, localUsers, room, tournamentData);
    }

    protected override List<string> CreateGameInfoDataUsers()
    {
        List<string> localUsers = new List<string>();
        localUsers.Add(GetLocalUserName());
        return localUsers;
    }

    /// <summary>
    /// Hill numbers become strings, e.g. [3, 7] becomes "3" and "7". Any earlier winner list is
    /// reused, so it carries over when the game info is replaced.
    /// </summary>
    protected override void goToGameRoom(NetworkGameRoomData room)
    {
        List<string> localUsers = new List<string>();
        string currentPlayerName = FindObjectOfType<UserPreferences>().playerData.playerName;
        localUsers.Add(currentPlayerName);

        List<string> hills = new List<string>();
        for (int i = 0; i < room.hills.Count; i++)
        {
            hills.Add(room.hills[i].ToString());
        }

        List<PlayerWinHill> playersWinHill = new List<PlayerWinHill>();
        if (globals.gameInfo != null && globals.gameInfo.playersWinHill != null)
        {
            playersWinHill = globals.gameInfo.playersWinHill;
        }
        globals.gameInfo = new GameInfoMultiplayerOnlineTournament(gameType, hills, localUsers, room, tournamentData);
        globals.gameInfo.playersWinHill = playersWinHill;

        // The loading canvas is looked up in the scene at call time and not cached.
        FindObjectOfType<LoadingCanvasController>().StartLoadingCanvasAnimation("NetworkGameRoomOnlineTournaments");
    }

    protected override SummaryScreenInGameController CreateSummaryScreenMainMneu()
    {
        // The summary controller is added to the series panel at runtime, and the new component is
        // returned.
        SummaryScreenInGameController scris = seriesSummaryPanel.AddComponent<SummaryScreenInGameControllerOnlineTournamentMainMenu>();
        return scris;
    }

    protected override string GetLocalUserName()
    {
        return FindObjectOfType<UserPreferences>().playerData.playerName;
    }

    protected override void CreatePrizeDataDTO(List<PlayerScore> podiumPlayers)
    {
        seriesSummaryPanel.GetComponent<SummaryScreenInGameControllerFriendsGame>().CreatePrizeDataDTO(podiumPlayers);
    }
}
