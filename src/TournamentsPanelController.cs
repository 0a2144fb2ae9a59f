/*
 * Ties one grid panel to its TournamentInfo and forwards clicks to the scene's
 * TournamentsController.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentsPanelController : MonoBehaviour
{

    public TournamentInfo tournamentInfo;

    TournamentsController tournamentsController = null;

    void Start()
    {
        DefineConnections();
    }

    void DefineConnections() {
        tournamentsController = FindObjectOfType<TournamentsController>();
    }

    /// <summary>
    /// Needs Start to have run so the controller reference is set.
    /// </summary>
    public void OnTournamentPanelClick() {
        tournamentsController.OnTournamentPanelClick(tournamentInfo);
    }
}
