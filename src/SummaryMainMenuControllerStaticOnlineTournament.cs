/*
 * Tournament summary for tournaments whose hills start at scheduled times. Before scoring or
 * building game info, it checks whether the room's current hill has started by the server
 * schedule, and if not, steps the room's hill index back by one. When that happens, a right-hand
 * button leading to the general classification is generated after the summary is shown or the
 * score updates, until the player clicks it. The click hides the button, updates the series
 * general classification from the room, and turns refreshing off.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class SummaryMainMenuControllerStaticOnlineTournament : 
    SummaryMainMenuControllerOnJumpOnlineTournament
{
    private bool modifiedCurrentHill;
    private bool clickedButtonGeneralClassification;
    protected override bool CanGenerateRightButton()
    {
        return false;
    }

    private RoundType GetCurrentRoundType(int currentRound)
    {
        // Even rounds map to the first series and odd rounds to the second, e.g. round 0 gives
        // SERIES1 and round 3 gives SERIES2.
        if (currentRound % 2 == 0)
            return RoundType.SERIES1;
        else
            return RoundType.SERIES2;
    }

    protected bool IsCurrentHillBegin(NetworkGameRoomData room)
    {
        // Each hill has two entries in series_times, so hill i starts at entry 2·i. The index is
        // clamped to the last hill, so with 3 hills and index 5 the start time of entry 4 is used.
        int index = Mathf.Min(room.current_hill_index, room.hills.Count - 1);
        // Server time is converted to local time before it is compared with the local clock.
        DateTime startDateTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[index * 2].startTime);
        if (DateTime.Now < startDateTime)
        {
            return false;
        }
        return true;
    }

    protected bool ModifyGameRoomIfIsNotCurrentHillBegin(NetworkGameRoomData room)
    {
        if (!IsCurrentHillBegin(room))
        {
            // The index is kept at zero or above, so a room at hill 0 still returns true and stays
            // at 0.
            room.current_hill_index = Mathf.Max(0, room.current_hill_index - 1);
            return true;
        }
        return false;
    }

    public override void UpdateScore(NetworkGameRoomData room)
    {
        // The room is adjusted before the base update reads it, and the flag decides whether the
        // classification button is generated afterwards.
        modifiedCurrentHill = ModifyGameRoomIfIsNotCurrentHillBegin(room);
        base.UpdateScore(room);
        GenerateGoToGeneralClassificationAfterModifiedCurrentHill();
    }

    protected override void CreateGameInfoDataDTO(List<string> hills, List<string> localUsers)
    {
        modifiedCurrentHill = ModifyGameRoomIfIsNotCurrentHillBegin(room);
        base.CreateGameInfoDataDTO(hills, localUsers);
    }

    protected override IEnumerator ShowSummaryCoroutine()
    {
        // Waits for the base summary coroutine to finish, so the button is added after the base
        // panel content.
        yield return StartCoroutine(base.ShowSummaryCoroutine());
        GenerateGoToGeneralClassificationAfterModifiedCurrentHill();
    }

    protected void GenerateGoToGeneralClassificationAfterModifiedCurrentHill()
    {
        // Once the button has been clicked, later updates stop generating it.
        if (modifiedCurrentHill && 
            !clickedButtonGeneralClassification)
        {
            Button rightButton = generateRightButton(seriesSummaryPanel, "FBSummaryNext");
            rightButton.onClick.AddListener(delegate { 
                // The listener passes the panel and room fields as they are when the click
                // happens.
                OnClickGenerateGoToGeneralClassificationAfterModifiedCurrentHill(seriesSummaryPanel, room); 
            });
        }
    }

    protected void OnClickGenerateGoToGeneralClassificationAfterModifiedCurrentHill(GameObject seriesSummaryPanel, NetworkGameRoomData room)
    {
        clickedButtonGeneralClassification = true;
        HideRightButton();
        ((GameInfoMultiplayer)globals.gameInfo).UpdateSeriesSummaryGeneralClassification(room);
        canRefresh = false;
    }
}
