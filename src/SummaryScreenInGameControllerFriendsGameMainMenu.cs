using UnityEngine;

/// <summary>
/// Additional logic for Summary in game for friends part shown on MainMenu.
/// Set sorting layers so objects will appear in correct order.
/// </summary>
public class SummaryScreenInGameControllerFriendsGameMainMenu : SummaryScreenInGameControllerFriendsGame {

    protected override void Start()
    {
        base.Start();

        // This need to be send down, so Avatar and texts will apear on top of it.
        movingBackground.GetComponentInParent<Canvas>().sortingOrder = 6;

        // This need to be placed on the top.
        GetComponent<Canvas>().sortingOrder = 7;
    }
}
