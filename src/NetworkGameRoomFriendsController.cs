/*
 * Runs a friends match room. The disqualification countdown starts from the room's stored time
 * left and is shown as hours:minutes:seconds. A "Pause" object under the game canvas stays visible
 * until the jumper leaves the bench; activatePause can show it again. isPauseMenuVisible follows
 * that object and decides whether the back button does anything. If the app was minimized longer
 * than the allowed seconds, resuming stops the countdown and returns to the main menu.
 */
using Facebook.Unity;
using Firebase.Messaging;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkGameRoomFriendsController : NetworkGameRoomController
{

    /// <summary>
    /// Starts true, is cleared in OnJumperLeaveBench and set again by activatePause;
    /// OnBackButtonPressed only acts while it is true.
    /// </summary>
    private bool isPauseMenuVisible = true;

    protected override void InitCounterToDisqualification()
    {
        // Taken from the room data for this match and assigned before the base initialization
        // runs.
        TimeToDisqualification = gameInfo.orginalgameRoomData.time_left;
        base.InitCounterToDisqualification();
    }

    protected override string formatTime(float time, string suffix)
    {
        // The suffix is ignored and only the Hours component is used, so days drop out: 3725 s
        // gives "01:02:05", while 90000 s (25 h) gives "01:00:00".
        TimeSpan t = TimeSpan.FromSeconds(time);
        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
        return answer;
    }

    public override void CreateGameOverlay()
    {

        base.CreateGameOverlay();
        gameCanvas.GetComponent<RectTransform>().Find("Pause").gameObject.SetActive(true);


    }

    public override void OnJumperLeaveBench()
    {
        isPauseMenuVisible = false;
        // Hides the pause control once the jump begins, together with clearing the flag that
        // blocks the back button.
        gameCanvas.GetComponent<RectTransform>().Find("Pause").gameObject.SetActive(false);
        base.OnJumperLeaveBench();
    }

    public override void OnBackButtonPressed()
    {
        // While the pause control is hidden the press is ignored; when it is handled, time scale
        // is put back to normal speed afterwards.
        if (isPauseMenuVisible)
        {
            BackButtonPressAction();
            Time.timeScale = 1;
        }
    }

    protected override void CreatePauseOverlay()
    {

        GameObject pause = Resources.Load<GameObject>("Overlay/UI_GamePausePanel2");
        GameObject pauseInstance = Instantiate(pause);
        pauseInstance.name = "UI_GamePausePanel";
    }

    public void activatePause()
    {
        isPauseMenuVisible = true;
        gameCanvas.GetComponent<RectTransform>().Find("Pause").gameObject.SetActive(true);


    }

    protected override void OnApplicationPause(bool pauseStatus)

    {

        if (!pauseStatus)
        {
            // The value is in milliseconds despite the variable name and is divided by 1000 below;
            // e.g. 45000 ms is compared as 45 s against howManySecondsAppCanBeMinimaze.
            double secondsSinceMinimazeApp = (DateTime.Now - timeoutMinimaze).TotalMilliseconds;
            Debug.Log("App maximaze");
            Debug.Log("Appka została zminimalizowna na " + secondsSinceMinimazeApp + " ms " +
                      "disableCheckingMinimazeApp=" + disableCheckingMinimazeApp);
            if ((secondsSinceMinimazeApp / 1000) >= howManySecondsAppCanBeMinimaze && !disableCheckingMinimazeApp)
            {
                Debug.Log("Dyskwalifikacja za zbyt dlu zminimalizowanie apki -> przejscie do menu");
                StopCounterToDisqualification();
                goToMainMenuScene();
            }
        }
        else
        {
            // Stores the moment the app goes to the background; the resume branch measures from
            // it.
            timeoutMinimaze = DateTime.Now;
            Debug.Log("App minimaze");
        }
    }

    protected void goToMainMenuScene()
    {
        // Uses the animated loading canvas when one exists in the scene, otherwise loads the menu
        // scene directly.
        LoadingCanvasController loadingCanvas = FindObjectOfType<LoadingCanvasController>();
        if (loadingCanvas == null)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            loadingCanvas.StartLoadingCanvasAnimation("MainMenu");
        }
    }

    /// <summary>
    /// Left empty, so this mode stops no delayed summary coroutine here.
    /// </summary>
    protected override void StopDelayedSeriersSummaryPopUpCoroutine()
    {
    }

    protected override void ClearGameInfoData()
    {
        // Resets score and distance, then casts to GameInfoMultiplayerFriends; the cast throws
        // InvalidCastException if gameInfo is another type.
        gameInfo.clearScoreAndDistance();
        ((GameInfoMultiplayerFriends)gameInfo).SetGameRound();
    }
}
