/*
 * Runs one multiplayer jump in a game room on top of the base GameController. Start resets score
 * and distance, hides the Proceed and Retry buttons on the series summary, asks the server for the
 * room state and starts a visible countdown. If the countdown runs out before the jumper leaves
 * the bench, the player is disqualified. On landing the result is sent, the room-state polling
 * coroutine starts, and a delayed coroutine advances the screen by itself. Staying minimized too
 * long also disqualifies, and a connection error stops everything and offers a way back to
 * MainMenu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GenerateConnectionErrorPopUp calls GetComponent for this manager, so the attribute keeps it on
/// the same GameObject.
/// </summary>
[RequireComponent(typeof(ConnectionProblemManager))]
public class NetworkGameRoomController : GameController {
    protected GameInfoMultiplayer gameInfo;
    private DecideNextScreen decideNextScreen;
    private JumpSummary jumpSummaryScript;
    /// <summary>
    /// Holds the moment of the latest OnApplicationPause(true); until the first pause it holds the
    /// time this object was created.
    /// </summary>
    protected System.DateTime timeoutMinimaze = System.DateTime.Now;

    /// <summary>
    /// Handle of the room-state polling coroutine. Landing sets it, and StopCheckRoomState,
    /// showDisqualificationPopUp and ResetGamePlay clear it.
    /// </summary>
    private Coroutine checkRoomState;
    /// <summary>
    /// This class only ever sets the flag to true, so once set the minimize check stays off for
    /// this controller.
    /// </summary>
    protected bool disableCheckingMinimazeApp;

    /// <summary>
    /// Seconds to wait after a landing before DelayedSeriersSummaryPopUp starts checking whether to
    /// advance.
    /// </summary>
    float DelaySeriesSummaryPopUp = 5;
    Coroutine DelayedSeriersSummaryPopUpCoroutine;

    public float TimeToDisqualification = 7;
    Coroutine TimeToDisqualificationCoroutine;
    GameObject UI_LeftTimeToJump;
    LanguageController lang;

    protected TimerMultiplayerData data;
    /// <summary>
    /// Countdown step in seconds, used both as the wait between display updates and as the amount
    /// subtracted each tick.
    /// </summary>
    private float timeToWaitToUpdate = 1;
    protected int howManySecondsAppCanBeMinimaze = 5;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        // The cast throws InvalidCastException unless globals.gameInfo is a GameInfoMultiplayer,
        // and it must run before ClearGameInfoData, which reads gameInfo.
        gameInfo = (GameInfoMultiplayer)globals.gameInfo;
        ClearGameInfoData();
        base.Start();
        decideNextScreen = GameObject.FindObjectOfType<DecideNextScreen>();
        jumpSummaryScript = GameObject.FindObjectOfType<JumpSummary>();

        // Disable next button on series summary panel
        GameObject proceedButton = seriesSummaryPanel.transform.FindDeepChild("Proceed").gameObject;
        // The button is hidden rather than removed: disabling the Button stops clicks, and
        // disabling every Image and the Text makes it invisible while the GameObject stays active.
        proceedButton.GetComponent<Button>().enabled = false;
        Image[] proceedButtonImages = proceedButton.GetComponentsInChildren<Image>();
        foreach (Image img in proceedButtonImages) {
            img.enabled = false;
        }
        proceedButton.GetComponentInChildren<Text>().enabled = false;

        // Disable retry button on series summary panel
        GameObject retryGoldButton = seriesSummaryPanel.transform.FindDeepChild("Retry_GoldButton").gameObject;
        retryGoldButton.GetComponent<Button>().enabled = false;
        Image[] retryGoldButtonImages = retryGoldButton.GetComponentsInChildren<Image>();
        foreach (Image img in retryGoldButtonImages) {
            img.enabled = false;
        }
        retryGoldButton.GetComponentInChildren<Text>().enabled = false;

        // UI_LeftTimeToJump and lang must be assigned before InitCounterToDisqualification,
        // because StartCounterToDisqualification reads both.
        UI_LeftTimeToJump = GameObject.Find("UI_LeftTimeToJump").gameObject;
        lang = GameObject.FindObjectOfType<LanguageController>();

        // Send data to cloud
        gameInfo.SendGetRoomStateRequest();
        InitCounterToDisqualification();
    }

    protected virtual void ClearGameInfoData() {
        gameInfo.clearScoreAndDistance();
        gameInfo.roundType = RoundType.SERIES1;
    }

    protected virtual void InitCounterToDisqualification() {
        StartCounterToDisqualification();
    }

    /// <summary>
    /// Each landing sends the distance and points, restarts the auto-advance delay and starts
    /// gameInfo.CheckRoomState as the polling coroutine.
    /// </summary>
    public override void OnPlayerLandedDelegate() {
        base.OnPlayerLandedDelegate();
        gameInfo.SendJumpResultRequest(jumper.jumpDistance, jumpSummaryScript.totalPoints);
        StopDelayedSeriersSummaryPopUpCoroutine();
        checkRoomState = StartCoroutine(gameInfo.CheckRoomState());
    }

    /// <summary>
    /// Restarts the coroutine rather than only stopping it, so at most one auto-advance is pending
    /// and each call begins a fresh delay.
    /// </summary>
    protected virtual void StopDelayedSeriersSummaryPopUpCoroutine() {
        if (DelayedSeriersSummaryPopUpCoroutine != null) {
            StopCoroutine(DelayedSeriersSummaryPopUpCoroutine);
        }

        DelayedSeriersSummaryPopUpCoroutine = StartCoroutine(DelayedSeriersSummaryPopUp());
    }

    /// <summary>
    /// If the series summary is not fading in, it checks once per second until the jump summary
    /// animator rests in "Enter" with no transition, or the series summary starts FadeIn. It clicks
    /// DecideNextScreen only if there is still no FadeIn. Example: if Enter is reached 6.5 s after
    /// landing, the checks fall at 5, 6 and 7 s, and it advances at about 7 s.
    /// </summary>
    IEnumerator DelayedSeriersSummaryPopUp() {
        yield return new WaitForSeconds(DelaySeriesSummaryPopUp);

        if (!seriesSummaryPanel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeIn")) {
            while ((jumpSummary.GetComponentInChildren<Animator>().IsInTransition(0)
                || !jumpSummary.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Enter"))
                && !seriesSummaryPanel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeIn")) {

                yield return new WaitForSeconds(1);
            }
            if (!seriesSummaryPanel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeIn")) {
                // Looks the component up again in case Start found none.
                if (decideNextScreen == null) {
                    decideNextScreen = GameObject.FindObjectOfType<DecideNextScreen>();
                }
                decideNextScreen.OnButtonClick();
            }
        }
    }

    public override void CreateGameOverlay() {
        base.CreateGameOverlay();
        gameCanvas.GetComponent<RectTransform>().Find("Pause").gameObject.SetActive(false);
    }

    protected override void CreateJumpSummaryPanel() {
        base.CreateJumpSummaryPanel();
        (jumpSummary.GetComponent<RectTransform>().Find("Panel") as RectTransform
          ).GetComponent<RectTransform>().Find("Exit").gameObject.SetActive(false);
    }

    /// <summary>
    /// Besides stopping the polling, this turns off the minimize disqualification for good.
    /// </summary>
    public void StopCheckRoomState() {
        if (checkRoomState != null) {
            StopCoroutine(checkRoomState);
            checkRoomState = null;
        }
        disableCheckingMinimazeApp = true;
    }

    /// <summary>
    /// Counts data.actualTime down by timeToWaitToUpdate each tick. Example with 7 s: the display
    /// shows 7, 6, … 1, one second each, then shows 0 and disqualifies after about 7 s.
    /// </summary>
    IEnumerator UpdateTimerDisqualification(TimerMultiplayerData data) {
        data.timerObject.text = formatTime(data.actualTime, data.suffix);

        // Update time
        while (data.actualTime > 0) {
            data.timerObject.text = formatTime(data.actualTime, data.suffix);
            yield return new WaitForSeconds(timeToWaitToUpdate);
            data.actualTime -= timeToWaitToUpdate ;
        }
        yield return new WaitForEndOfFrame();

        // Disqualification popup
        data.actualTime = 0;
        data.timerObject.text = formatTime(data.actualTime, data.suffix);
        Debug.Log("Dyskwalifkiacja za czas licznika na gorze");
        showDisqualificationPopUp();
    }

    /// <summary>
    /// The cast truncates toward zero, so 6.9 with the suffix shows as "6" followed by the
    /// localized suffix.
    /// </summary>
    protected virtual string formatTime(float time, string suffix) {
        int roundedTime = (int)(time);
        return (roundedTime).ToString() + suffix;
    }

    /// <summary>
    /// Builds fresh timer data from TimeToDisqualification each call. Resetting FadeOut before
    /// setting FadeIn keeps a pending FadeOut trigger from hiding the timer right away.
    /// </summary>
    public void StartCounterToDisqualification() {
        data = new TimerMultiplayerData(null, UI_LeftTimeToJump.GetComponentInChildren<Text>(),
                string.Empty, TimeToDisqualification, lang.GetLocalizedString("MultuplayerEndTimeTimerSuffix"));
        TimeToDisqualificationCoroutine = StartCoroutine(UpdateTimerDisqualification(data));

        UI_LeftTimeToJump.GetComponent<Animator>().ResetTrigger("FadeOut");
        UI_LeftTimeToJump.GetComponent<Animator>().SetTrigger("FadeIn");
    }

    public void StopCounterToDisqualification() {
        StopCoroutine(TimeToDisqualificationCoroutine);
        UI_LeftTimeToJump.GetComponent<Animator>().ResetTrigger("FadeIn");
        UI_LeftTimeToJump.GetComponent<Animator>().SetTrigger("FadeOut");
    }

    /// <summary>
    /// Shared result of countdown expiry and of staying minimized too long: it stops polling,
    /// disables the jumper, fades in the end-time popup and updates rank points.
    /// </summary>
    public void showDisqualificationPopUp() {
        if (checkRoomState != null) {
            StopCoroutine(checkRoomState);
            checkRoomState = null;
        }
        jumper.DisableJumper();
        GameObject.Find("UI_EndTimeForJump").GetComponent<Animator>().SetTrigger("FadeIn");
        globals.rankedDataController.UpdateRankPoints();
    }

    /// <summary>
    /// Leaving the bench in time cancels the countdown before the base handling runs.
    /// </summary>
    public override void OnJumperLeaveBench() {
        StopCounterToDisqualification();
        base.OnJumperLeaveBench();
    }

    protected virtual void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            // Elapsed time since the last pause, measured from timeoutMinimaze.
            System.TimeSpan TminimazeSpan = System.DateTime.Now - timeoutMinimaze;
            double minimazeTime = TminimazeSpan.TotalMilliseconds;
            Debug.Log("App maximaze");
            Debug.Log("Appka została zminimalizowna na " + minimazeTime + " ms disableCheckingMinimazeApp=" + disableCheckingMinimazeApp);
            // Disqualifies once the time since the last OnApplicationPause(true) reaches
            // howManySecondsAppCanBeMinimaze, e.g. 5200 ms / 1000 = 5.2 >= 5. StopCheckRoomState
            // sets disableCheckingMinimazeApp, which turns this check off.
            if (minimazeTime / 1000 >= howManySecondsAppCanBeMinimaze && !disableCheckingMinimazeApp) {
                Debug.Log("Dyskwalifikacja za zbyt dlugo zminimalizowanie apki");
                // Stopping the countdown first keeps it from running on and calling the popup a
                // second time.
                StopCounterToDisqualification();
                showDisqualificationPopUp();
            }

        } else {
            timeoutMinimaze = System.DateTime.Now;
            Debug.Log("App minimaze");
        }
    }

    /// <summary>
    /// Stops the countdown and polling, which also disables the minimize check, and freezes the
    /// jumper before showing the popup with the cancel callback.
    /// </summary>
    public void GenerateConnectionErrorPopUp(HttpResponseResult responseResult) {
        StopCounterToDisqualification();
        StopCheckRoomState();
        jumper.DisableJumper();
        GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(responseResult,OnCancelButtonClicked);
    }


    /// <summary>
    /// Goes to MainMenu through the loading animation when a LoadingCanvasController exists,
    /// otherwise loads the scene directly.
    /// </summary>
    void OnCancelButtonClicked() {
        LoadingCanvasController loadingCanvasController = GameObject.FindObjectOfType<LoadingCanvasController>();
        if (loadingCanvasController == null) {
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        } else {
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }
    }

    public override void OnBackButtonPressed() {
        // Back button is ignored in multiplayer
        return;
    }

    public override void CreateForFirstPlaceLine(float distance) {
        // No first place in multiplayer
        return;
    }

    protected override void ShowFirstPlace() {
        // No first place in multiplayer
        return;
    }

    public override void ResetGamePlay() {
        // Stops polling before the base reset so the earlier coroutine does not keep running into
        // the new play.
        if(checkRoomState != null) {
            StopCoroutine(checkRoomState);
            checkRoomState = null;
        }
        base.ResetGamePlay();
    }
}
