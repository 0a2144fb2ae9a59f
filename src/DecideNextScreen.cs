/*
 * Handles the continue button on the jump summary. For an accepted human jump in single player it
 * may first show a record-beaten screen. It then waits until the summary animation has settled
 * before choosing between the waiting screen and the ranking. The ranking path reads the jump
 * distance and speed back from the Text labels under "PlayerInfo" and stores them in the shared
 * GameInfo. It lets bots jump after the first series, advances the round and hands the ordered
 * scores to the summary window. The record screen gets OnShowNextScreen as its continue action, so
 * both routes end in the same decision.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DecideNextScreen : MonoBehaviour {

	public bool commercial;
	public bool rateApp;
	public bool noAds;
    private LanguageController lang;
    private bool canProceed = false;
    private Button button;
    private SummaryScreenInGameController window;
    public GameObject playersOrder;
    public GameObject playersRow;
    public string playerName;
    private Globals globals;
    private UserPreferences userPreferences;
    /// <summary>
    /// Suffix removed from the distance label before parsing. Start switches it to the Cyrillic
    /// form when the language controller reports Russian, so "123.5 м" parses as 123.5.
    /// </summary>
    private string unit = " m";
    private int completedJumps = 0;
    /// <summary>
    /// Set to 1 by OnShowNextScreen when the human still has jumpers to wait for; 0 leads to the
    /// ranking.
    /// </summary>
    public int moreJumpersAfterMe = 0;

    // Use this for initialization
    private void Start () {
        // Connections come first because the listener below needs the button, and
        // GetHumanJumpDistance later relies on the globals found there.
        DefineConnections();
        button.onClick.AddListener(OnButtonClick);
        lang = FindObjectOfType<LanguageController>();
        if (lang != null && lang.userLanguageString == "Russian")
        {
            unit = " м";
        }
    }

    private void DefineConnections()
    {
        button = this.GetComponent<Button>();
        userPreferences = FindObjectOfType<UserPreferences>();
        globals = FindObjectOfType<Globals>();
    }

    public void OnButtonClick()
    {
        GameInfo gameInfo = Globals.instance.gameInfo;

        // Only an accepted single-player jump is checked for records; if no record screen is
        // shown, the flow goes straight on. The record is saved only after the checks, which
        // compare the new distance with the stored local record.
        if (gameInfo.gameType == GameType.SINGLEPLAYER
            && gameInfo.IsLastHumanJumpAccepted())
        {
            int hillId = int.Parse(gameInfo.hillId);
            float distance = GetHumanJumpDistance();
            if (!ShowRecordBeatenScreen(distance, hillId))
            {
                OnShowNextScreen();
            }
            gameInfo.SaveUserRecord(distance);
        }
        else
        {
            OnShowNextScreen();
        }
    }

	public void OnShowNextScreen()
    {
        Debug.Log("OnButtonNext() - checking if animation ended");

        // Clicks are ignored unless layer 0 of the parent Animator is in the Enter state and not
        // transitioning, so a press during the entry animation does nothing and must be repeated.
        Animator animator = gameObject.GetComponentInParent<Animator>();
        AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (!animStateInfo.IsName("Enter"))
        {
            return;
        }

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        Debug.Log(stateInfo.length);

        if (animator.IsInTransition(0))
        {
            return;
        }

        Debug.Log("OnButtonNext() - animation ended!!");

        // The summary panel is found by its instantiated clone name. Its Exit trigger is set only
        // while it is still in Enter, so a repeated call does not retrigger it.
        GameObject summaryPanel = GameObject.Find("UI_JumpSummary(Clone)");
        Debug.Log("summaryPanel=" + summaryPanel);
        if (summaryPanel != null)
        {
            Animator animator2 = summaryPanel.GetComponentInChildren<Animator>();
            if (animator2 != null)
            {
                var animStateInfo2 = animator2.GetCurrentAnimatorStateInfo(0);
                if (animStateInfo2.IsName("Enter"))
                {
                    animator2.SetTrigger("Exit");
                }
            }
        }

        globals = FindObjectOfType<Globals>();
        // Reset on each call so a value from an earlier jump cannot carry over. In single player
        // the first series always waits; in later rounds only a human in position 1 goes straight
        // to the ranking. For example, position 3 in SERIES2 gives 1 and the waiting screen. Other
        // game types always get 0.
        moreJumpersAfterMe = 0;
        if (globals.gameInfo.gameType == GameType.SINGLEPLAYER)
        {
            RoundType roundType = globals.gameInfo.roundType;
            if (roundType == RoundType.SERIES1)
            {
                moreJumpersAfterMe = 1;
            }
            else
            {
                if (globals.gameInfo.getHumanData().position != 1)
                {
                    moreJumpersAfterMe = 1;
                }
            }
        }


        if (moreJumpersAfterMe == 0)
        {
            showRanking();
        }
        else
        {
            showWaiting();
        }
    }

    public void showWaiting()
    {
        // The waiting prefab is loaded from Resources and instantiated without a parent.
        Instantiate(Resources.Load("UI/UI_Waiting_For_Others"));
    }

    public void showRanking()
    {
        // Summary labels are read by position: index 1 holds the distance, except in SERIES2 where
        // index 2 does, and index 3 holds the speed as a bare number.
        Text[] allTextsOnSummarySCreen = GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();
        float jumpDistance = 0;
        if (globals.gameInfo.roundType == RoundType.SERIES2)
        {
            jumpDistance = float.Parse(allTextsOnSummarySCreen[2].text.Replace(unit, string.Empty));
        }
        else
        {
            jumpDistance = float.Parse(allTextsOnSummarySCreen[1].text.Replace(unit, string.Empty));
        }
        float kphDistance = float.Parse(allTextsOnSummarySCreen[3].text);

        // The winning position, human data and round type are read before setHumanScore and
        // setNextRound, so Show receives the values taken before those calls.
        int wining = globals.gameInfo.getMaxWiningPosition();
        PlayerScore humanData = globals.gameInfo.getHumanData();
        string winingName = humanData.playerName;

        RoundType cachedRoundType = globals.gameInfo.roundType;

        // When the score is not accepted, gameplay is reset instead of showing the ranking; the
        // summary elements are hidden in both cases.
        bool isJumpAddedToGameStats = globals.gameInfo.setHumanScore(jumpDistance, kphDistance);
        if (isJumpAddedToGameStats)
        {
            // Bots get their jumps only after the first series, once the human score is in.
            if (cachedRoundType == RoundType.SERIES1)
            {
                globals.gameInfo.generateJumpForBots();
            }

            // The score list is taken before deletePlayersFromList and setNextRound, and this list
            // is what the window shows.
            List<PlayerScore> playersOrder = globals.gameInfo.getScore();
            globals.gameInfo.deletePlayersFromList();

            window = FindObjectOfType<SummaryScreenInGameController>();
            window.FadeIn();

            globals.gameInfo.setNextRound();
            // Hot seat has no single human to highlight, so the name is empty and the position 0.
            if (globals.gameInfo.gameType == GameType.HOTSEAT)
            {
                window.Show(playersOrder, string.Empty, wining, cachedRoundType, 0);
            }
            else
            {
                window.Show(playersOrder, winingName, wining, cachedRoundType, humanData.position);
            }
        }
        else
        {
            GameController gameController = FindObjectOfType<GameController>();
            gameController.ResetGamePlay();
        }

        JumpSummary jumpSummary = FindObjectOfType<JumpSummary>();

        jumpSummary.SetActiveElements(false, false);
    }

    /// <summary>
    /// The world record check takes precedence; the friend check runs only when it fails. Either
    /// branch gives OnShowNextScreen to the record controller as its continue action. A true result
    /// tells OnButtonClick not to call it now.
    /// </summary>
    private bool ShowRecordBeatenScreen(float distance, int hillId)
    {
        bool showedRecordScreen = false;

        if (ShowWorldRecordBeatedScreen(distance, hillId))
        {
             RecordNew recordData = Singleton<RecordsManagerNew>.instance.getRecord(hillId.ToString());
             RecordBeatenSceneController recordBeatenController = FindObjectOfType<RecordBeatenSceneController>();
             recordBeatenController.InitializeAnimationSceneForGlobalRecord(hillId, distance, recordData);
             recordBeatenController.SetContinueButtonAction(OnShowNextScreen);
             showedRecordScreen = true;
        }
        else if(ShowFriendRecordBeatenScreen(distance, hillId))
        {
             FriendHillRecord friendHillRecord = Singleton<Globals>.instance.friendsRecordsController.GetFriendHillRecord(hillId);
             RecordBeatenSceneController recordBeatenController = FindObjectOfType<RecordBeatenSceneController>();
             recordBeatenController.InitializeAnimationSceneForFriendRecord(hillId, distance, friendHillRecord);
             recordBeatenController.SetContinueButtonAction(OnShowNextScreen);
             showedRecordScreen = true;
        }

        return showedRecordScreen;
    }

    private bool ShowWorldRecordBeatedScreen(float distance, int hillId)
    {
        RecordNew localUserRecordData = Singleton<RecordsManagerNew>.instance.getRecord(hillId.ToString());
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();

        // True only when logged in to the server and a world record exists that belongs to a
        // different player name. The player's local record must also be below it and the new
        // distance must beat it. World 140, local 130 and a jump of 141.5 give true; a jump of
        // exactly 140 gives false.
        return Singleton<Globals>.instance.ServerLoggedIn
                && localUserRecordData.worldRecord > 0
                && localUserRecordData.worldRecordName != userPreferences.playerData.playerName
                && localUserRecordData.localRecord < localUserRecordData.worldRecord
                && localUserRecordData.worldRecord < distance;
    }

    private bool ShowFriendRecordBeatenScreen(float distance, int hillId)
    {
        RecordNew localUserRecordData = Singleton<RecordsManagerNew>.instance.getRecord(hillId.ToString());
        FriendHillRecord friendHillRecord = Singleton<Globals>.instance.friendsRecordsController.GetFriendHillRecord(hillId);
        FacebookController facebookController = FindObjectOfType<FacebookController>();
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();

        // Same test against the friends' record. It also needs a Facebook controller with a
        // logged-in user and a record held by another Facebook id.
        return Singleton<Globals>.instance.ServerLoggedIn
                && facebookController != null
                && friendHillRecord != null
                && friendHillRecord.distance > 0
                && facebookController.IsUserLoggedIn()
                && friendHillRecord.facebook_id != userPreferences.playerData.facebookId
                && localUserRecordData.localRecord < friendHillRecord.distance
                && friendHillRecord.distance < distance;
    }

    private float GetHumanJumpDistance()
    {
        // Mirrors the distance parsing in showRanking and depends on globals having been set in
        // Start.
        Text[] allTextsOnSummarySCreen = GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();
        if (globals.gameInfo.roundType == RoundType.SERIES2)
        {
            return float.Parse(allTextsOnSummarySCreen[2].text.Replace(unit, string.Empty));
        }
        else
        {
            return float.Parse(allTextsOnSummarySCreen[1].text.Replace(unit, string.Empty));
        }
    }
}
