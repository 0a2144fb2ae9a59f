/*
 * Holds the latest tournament list and per-tournament room data and shows them in two summary
 * controllers, one opened from the jump button and one static ranking view. Awake finds or adds
 * both controllers on this object. TournamentsDataUpdate and TournamentRoomDataUpdate store
 * incoming data; OnJumpButton and OnRankingButton open a summary only when both the tournament and
 * its room data exist, remembering that id as current. Later room updates for the current id
 * refresh scores in both views.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineTournamentRanking : MonoBehaviour
{
    private SummaryMainMenuControllerOnJumpOnlineTournament summaryOnJump;
    private SummaryMainMenuControllerStaticOnlineTournament summaryStatic;
    private NetworkOnlineTournamentsList tournamentsData;
    /// <summary>
    /// Stays 0 until a button opens a summary; updates compare against it to decide whether to
    /// refresh.
    /// </summary>
    private int currentTournamentId;
    /// <summary>
    /// Room data keyed by tournament id; each new update replaces the earlier entry.
    /// </summary>
    private Dictionary<int, NetworkGameRoomData> tournamentsRoomData = new Dictionary<int, NetworkGameRoomData>();

    private void Awake()
    {
        // W Awake zamiast w Start - bo definiowane są referencje do elementów sceny i muszą to robić przed innymi skryptami, które używają tych połączeń
        summaryOnJump = transform.GetComponent<SummaryMainMenuControllerOnJumpOnlineTournament>();
        // Reuses a component already on this object, otherwise adds one, so both references are
        // set before other scripts need them.
        if (summaryOnJump == null)
        {
            summaryOnJump = gameObject.AddComponent<SummaryMainMenuControllerOnJumpOnlineTournament>();
        }

        summaryStatic = transform.GetComponent<SummaryMainMenuControllerStaticOnlineTournament>();
        if (summaryStatic == null)
        {
            summaryStatic = gameObject.AddComponent<SummaryMainMenuControllerStaticOnlineTournament>();
        }
    }

    public void OnJumpButton(int tournamentId)
    {
        NetworkOnlineTournament tournamentData = GetTournamentData(tournamentId);
        if (tournamentData == null)
        {
            // Missing data returns silently and leaves the current id unchanged.
            return;
        }

        NetworkGameRoomData tournamentRoomData = GetTournamentRoomData(tournamentId);
        if (tournamentRoomData == null)
        {
            return;
        }

        this.summaryOnJump.SetTournamentData(tournamentData);
        this.summaryOnJump.showSummary(tournamentRoomData, null);
        currentTournamentId = tournamentId;
    }

    public void OnRankingButton(int tournamentId)
    {
        NetworkOnlineTournament tournamentData = GetTournamentData(tournamentId);
        if (tournamentData == null)
        {
            return;
        }

        NetworkGameRoomData tournamentRoomData = GetTournamentRoomData(tournamentId);
        if (tournamentRoomData == null)
        {
            return;
        }

        this.summaryStatic.SetTournamentData(tournamentData);
        this.summaryStatic.showSummary(tournamentRoomData, null);
        currentTournamentId = tournamentId;
    }

    private NetworkOnlineTournament GetTournamentData(int tournamentId)
    {
        // tournamentsData is set only by TournamentsDataUpdate, so this needs that call first; the
        // first tournament with a matching id wins.
        for (int i = 0; i < tournamentsData.tournaments.Count; i++)
        {
            if (tournamentsData.tournaments[i].id == tournamentId)
            {
                return tournamentsData.tournaments[i];
            }
        }

        return null;
    }

    private NetworkGameRoomData GetTournamentRoomData(int tournamentId)
    {
        if (tournamentsRoomData.ContainsKey(tournamentId))
        {
            return tournamentsRoomData[tournamentId];
        }
        else
        {
            return null;
        }
    }

    public void TournamentsDataUpdate(NetworkOnlineTournamentsList tournamentsData)
    {
        this.tournamentsData = tournamentsData;

        // wywolujemy updata, zeby zaktualizowac start tournament scores
        // TournamentRoomDataUpdate powinno byc wywolywane (prawdopodobnie) zaraz po tournamentsdataupdate
        NetworkOnlineTournament data = GetTournamentData(currentTournamentId);
        if (data == null)
        {
            return;
        }

        // Only the on-jump controller gets the refreshed tournament data; the static one keeps
        // what it was given when opened.
        this.summaryOnJump.SetTournamentData(data);
    }

    public void TournamentRoomDataUpdate(NetworkGameRoomData gameRoomData, int tournamentId)
    {
        if (tournamentsRoomData.ContainsKey(tournamentId))
        {
            tournamentsRoomData[tournamentId] = gameRoomData;
        }
        else
        {
            tournamentsRoomData.Add(tournamentId, gameRoomData);
        }

        // Rooms other than the current one are stored for later but do not refresh the views.
        if (currentTournamentId != tournamentId)
        {
            return;
        }

        NetworkGameRoomData tournamentRoomData = GetTournamentRoomData(currentTournamentId);
        // The entry was just stored, so this is null only when null room data was passed in.
        if (tournamentRoomData == null)
        {
            return;
        }

        // Both views are updated, whichever one is open.
        this.summaryOnJump.UpdateScore(tournamentRoomData);
        this.summaryStatic.UpdateScore(tournamentRoomData);
    }
}
