/*
 * Forwards a pause request to GameController as a back-button press. The controller is looked up
 * once in Start.
 */
using UnityEngine;
public class Pause : MonoBehaviour
{
    GameController gameController;

    private void Start()
    {
        gameController = FindObjectOfType<GameController>();
    }

    public void DoPause()
    {
        gameController.OnBackButtonPressed();
    }
}
