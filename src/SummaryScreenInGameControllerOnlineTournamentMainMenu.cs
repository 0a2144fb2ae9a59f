/*
 * Tournament summary shown over the main menu; after base setup it puts the background canvas at
 * sorting order 6 and this canvas at 7 so the summary draws above it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SummaryScreenInGameControllerOnlineTournamentMainMenu : SummaryScreenInGameControllerOnlineTournament
{

    protected override void Start()
    {
        base.Start();
        // Applied after base.Start so these sorting orders are the ones left in place.
        movingBackground.GetComponentInParent<Canvas>().sortingOrder = 6;
        GetComponent<Canvas>().sortingOrder = 7;
    }
}
