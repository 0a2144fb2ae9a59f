/*
 * Button handler asking the scene's main-menu map controller, when present, to show its top bar.
 */
using UnityEngine;

public class ShowOptionButton : MonoBehaviour
{
    //TopBar
    public void ShowTopBar()
    {
        MainMenuMapController mainMenuMapController = FindObjectOfType<MainMenuMapController>();
        if (mainMenuMapController != null) 
        {
            mainMenuMapController.ShowTopBar();
        }
    }
}
