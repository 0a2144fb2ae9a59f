/*
 * Drives the multiplayer series-summary panel shown from the main menu. showSummary stores the
 * room, builds globals.gameInfo and instantiates the summary prefab; CheckGameStatus then picks
 * what the panel shows from the round and hill indexes. UpdateScore is called again with fresh
 * room data to redraw or advance the panel, guarded by the canRefresh, gameEnded and
 * gameEndedEariler flags and by lastRound. Scores are matched to players by display name, so
 * Facebook names are written into the room users before any lookup. Closing fades the panel out,
 * destroys it once invisible and unregisters the back handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SummaryMainMenuController : MonoBehaviour, IBackAction
{
    #region private fields

    /// <summary>
    /// Seconds the app may stay out of focus before OnApplicationFocus closes the summary on
    /// return.
    /// </summary>
    private int howManySecondsAppCanBeMinimaze = 5;	
	/// <summary>
	/// Latest room snapshot; replaced by showSummary and by each UpdateScore call, and read by the
	/// button handlers.
	/// </summary>
	protected NetworkGameRoomData room;
    private LanguageController languageController;
    private FacebookController facebookController;
    private FriendsGameControllerNetwork friendsGameControllerNetworkcontroller;
    protected Globals globals;
    private GameObject seriesSummaryPrefab;
    protected GameObject seriesSummaryPanel;
    /// <summary>
    /// Callback run by closeClassification before the panel fades out; may be null.
    /// </summary>
    private UnityAction onCloseClassificationAction;
    /// <summary>
    /// Set to true only as a side effect of canJump, and set to false whenever a view without a
    /// play-or-wait choice is shown, so UpdateScore redraws only after such a choice has been
    /// offered.
    /// </summary>
    protected bool canRefresh = false;
    /// <summary>
    /// Set once the final standings have been reached, either through the early-finish path or
    /// through showGeneralClassification with endGame true; blocks further refreshes in
    /// UpdateScore.
    /// </summary>
    private bool gameEnded = false;
    /// <summary>
    /// current_round seen on the previous update; a change here, landing on a first series, means a
    /// new hill has started.
    /// </summary>
    private int lastRound;
    /// <summary>
    /// True once CheckGameStatus has handled a room that finished before its last round; after
    /// that, UpdateScore and CheckGameStatus stop redrawing.
    /// </summary>
    private bool gameEndedEariler = false;
	/// <summary>
	/// Moment the app last lost focus; compared against the current time when focus returns.
	/// </summary>
	private DateTime timeoutMinimaze;
    private HillsManager hillsManager;
    
    #endregion

    #region protected fields
    protected GameType gameType;

    #endregion

    /// <summary>
    /// Runs before Start, so gameType is fixed before any summary is built; subclasses change it by
    /// overriding SetGameType.
    /// </summary>
    void Awake()
    {
        SetGameType();
    }

    /// <summary>
    /// Resolves the scene controllers and loads the prefab that every ShowSummaryCoroutine call
    /// instantiates.
    /// </summary>
    public void Start()
    {
        globals = FindObjectOfType<Globals>();
        hillsManager = new HillsManager();
        languageController = FindObjectOfType<LanguageController>();
        facebookController = FindObjectOfType<FacebookController>();
        friendsGameControllerNetworkcontroller = FindObjectOfType<FriendsGameControllerNetwork>();

		seriesSummaryPrefab = Resources.Load<GameObject> ("UI/UI_SeriesSummary");
    }

    protected virtual void SetGameType()
    {
        gameType = GameType.FRIENDS_GAME;
    }

    /// <summary>
    /// Entry point: resets all per-summary flags before the coroutine runs, so that state from a
    /// previous room cannot block the new one. Registering with the back manager routes the back
    /// action to OnBackAction until closeClassification unregisters it.
    /// </summary>
    public void showSummary(NetworkGameRoomData room, UnityAction onCloseClassificationAction)
    {
        this.room = room;
        this.onCloseClassificationAction = onCloseClassificationAction;

        canRefresh = false;
        gameEnded = false;
        lastRound = room.current_round;
        gameEndedEariler = false;
        StartCoroutine(ShowSummaryCoroutine());
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    /// <summary>
    /// Replaces every user name with a Facebook name: the current user's own name, or the name
    /// looked up by facebook_id. Names that come back empty get " ", then "  ", and so on, so that
    /// two unknown players still have distinct names for the name-based matching in FillData and
    /// GetClassificationPositionForHill.
    /// </summary>
    protected void modifyNamesFacebook(NetworkGameRoomData room)
    {
        string tmpname =" ";

        for (int u = 0; u < room.users.Count; u++)
        {

            if (room.users[u].facebook_id == facebookController.GetCurrentUser().userId)
            {
                room.users[u].name = facebookController.GetCurrentUser().userName;
            }
            else
            {
                room.users[u].name = facebookController.GetUserNameFromFacebookId(room.users[u].facebook_id);
                if (room.users[u].name == string.Empty)
                {
                    room.users[u].name = tmpname;
                    tmpname += " ";
                }
            }
        }
    }

    /// <summary>
    /// Order matters: CreateGameInfoDataUsers also rewrites the room names, and the DTO must exist
    /// in globals.gameInfo before SyncClassificationBar reads currentHill from it.
    /// </summary>
    private void createGameInfoData()
    {
        List<string> hills = CreateGameInfoDataHills();
        List<string> localUsers = CreateGameInfoDataUsers();
        CreateGameInfoDataDTO(hills, localUsers);
        SyncClassificationBar();
    }

    protected virtual void CreateGameInfoDataDTO(List<string> hills, List<string> localUsers)
    {
        globals.gameInfo = new GameInfoMultiplayerFriends(gameType, hills, localUsers, room);
    }

    /// <summary>
    /// Returns only the local player's name; the call to modifyNamesFacebook here is what renames
    /// the room users before the game info is built.
    /// </summary>
    protected virtual List<string> CreateGameInfoDataUsers()
    {
        List<string> localUsers = new List<string>();
        localUsers.Add(GetLocalUserName());
        modifyNamesFacebook(room);
        return localUsers;
    }

    /// <summary>
    /// Hill ids are passed on as strings; FirstSeriesMiddleHillSecondSeriesMinusHill later parses
    /// them back with Int32.Parse.
    /// </summary>
    private List<string> CreateGameInfoDataHills()
    {
        List<string> hills = new List<string>();
        for (int h = 0; h < room.hills.Count; h++)
        {
            hills.Add(room.hills[h].ToString());
        }

        return hills;
    }

    /// <summary>
    /// Adds the local player's placing for every hill already completed. With currentHill = 2,
    /// placings for hill indexes 0 and 1 are appended.
    /// </summary>
    protected virtual void SyncClassificationBar()
    {
        for (int i = 0; i < globals.gameInfo.currentHill; i++)
        {
            PlayerWinHill player = GetClassificationPositionForHill(i);
            globals.gameInfo.AddPlayerWinHill(player);
        }
    }

    protected virtual string GetLocalUserName()
    {
        return facebookController.GetCurrentUser().userName;
    }

    /// <summary>
    /// Each hill holds two moves per user, so hill index arrayPos sums moves[2*arrayPos] and
    /// moves[2*arrayPos+1]; for arrayPos 1 that is moves[2] and moves[3]. Every user must already
    /// have both moves for that hill. The local player is found by display name; if no user
    /// matches, a default PlayerWinHill is returned.
    /// </summary>
    protected PlayerWinHill GetClassificationPositionForHill(int arrayPos)
    {
        List<SummaryMainMenuControllerScoreForHill> roundScores = new List<SummaryMainMenuControllerScoreForHill>();
        for (int i = 0; i < room.users.Count; i++)
        {
            NetworkUser user = room.users[i];
            SummaryMainMenuControllerScoreForHill scoreForHill = new SummaryMainMenuControllerScoreForHill();
            scoreForHill.userName = user.name;
            scoreForHill.score = 0;
            scoreForHill.score += user.moves[2 * arrayPos].Score;
            scoreForHill.score += user.moves[2 * arrayPos + 1].Score;
            roundScores.Add(scoreForHill);
        }
        roundScores = SortAndCalulatePosition(roundScores);
        string localUserName = GetLocalUserName();
        for (int i = 0; i < roundScores.Count; i++)
        {
            if (roundScores[i].userName == localUserName)
            {
                PlayerWinHill player = new PlayerWinHill();
                player.name = roundScores[i].userName;
                player.place = roundScores[i].position;
                return player;
            }
        }
        PlayerWinHill playerDefault = new PlayerWinHill();
        return playerDefault;

    }

    /// <summary>
    /// Orders by descending score and gives shared ranks to ties while skipping the ranks that
    /// follow. Scores 10, 8, 8, 5 first get 1, 2, 3, 4; the tie pass copies 2 onto the second 8,
    /// giving 1, 2, 2, 4. The pass runs left to right, so a longer run such as 8, 8, 8 all receive
    /// the first rank of the run.
    /// </summary>
    private List<SummaryMainMenuControllerScoreForHill> SortAndCalulatePosition(List<SummaryMainMenuControllerScoreForHill> roundScores)
    {
        List<SummaryMainMenuControllerScoreForHill> sortedList = new List<SummaryMainMenuControllerScoreForHill>();
        sortedList = roundScores.OrderByDescending(x => x.score).ToList();

        for (int i = 0; i < sortedList.Count; i++)
        {
            sortedList[i].position = i + 1;
        }

        for (int i = 0; i < sortedList.Count - 1; i++)
        {
            if (sortedList[i].score == sortedList[i + 1].score)
            {
                sortedList[i + 1].position = sortedList[i].position;
            }
        }
        return sortedList;
    }

    /// <summary>
    /// Rebuilds the game info, then replaces any earlier panel. Destroy only takes effect at the
    /// end of the frame, hence the wait before instantiating. The prefab's own factory and
    /// controller components are removed and replaced by the variant from
    /// CreateSummaryScreenMainMneu. A second frame passes after Init before FadeIn, and
    /// CheckGameStatus then fills in the content and buttons.
    /// </summary>
    protected virtual IEnumerator ShowSummaryCoroutine()
    {
        createGameInfoData();

        if (seriesSummaryPanel != null)
        {
            Destroy(seriesSummaryPanel);
        }

        yield return new WaitForEndOfFrame();

        seriesSummaryPanel =Instantiate(seriesSummaryPrefab);
        seriesSummaryPanel.GetComponent<Canvas>().enabled = true;

		SummaryScreenInGameFactory factory = seriesSummaryPanel.GetComponent<SummaryScreenInGameFactory> ();
        if (factory != null)
        {
            Destroy(factory);
        }

        SummaryScreenInGameController summaryScreenInGameController = seriesSummaryPanel.GetComponent<SummaryScreenInGameController>();
        if(summaryScreenInGameController != null)
        {
            summaryScreenInGameController.StopAllCoroutines();
            Destroy(summaryScreenInGameController);
        }

        SummaryScreenInGameController summaryScreenInGameControllerNew = CreateSummaryScreenMainMneu();
        summaryScreenInGameControllerNew.Init(globals.gameInfo);
        yield return new WaitForEndOfFrame();
        summaryScreenInGameControllerNew.FadeIn();

        CheckGameStatus(room, seriesSummaryPanel, summaryScreenInGameControllerNew);
    }

    /// <summary>
    /// Overridable so subclasses can attach a different SummaryScreenInGameController; the base
    /// adds the friends-game main-menu variant.
    /// </summary>
    protected virtual SummaryScreenInGameController CreateSummaryScreenMainMneu()
    {
        SummaryScreenInGameController summaryScreenInGameController =  seriesSummaryPanel.AddComponent<SummaryScreenInGameControllerFriendsGameMainMenu>();
        return summaryScreenInGameController;
    }

    /// <summary>
    /// Finds the current user by Facebook id and reports disqualification when is_connected is 0.
    /// The search stops at the first matching user, and a user that is not found counts as not
    /// disqualified.
    /// </summary>
    private bool isPlayerDisqualified(NetworkGameRoomData room)
    {
        string fb_id = facebookController.GetCurrentUser().userId;
        for (int i = 0; i < room.users.Count; i++)
        {
            if (room.users[i].facebook_id == fb_id)
            {
                if (room.users[i].is_connected == 0)
                {
                    return true;
                }
                else
                {
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Subclasses return false to hide the proceed button wherever it would lead to the game room
    /// or the prizes.
    /// </summary>
    protected virtual bool CanGenerateRightButton()
    {
        return true;
    }

    /// <summary>
    /// Does nothing until a panel exists. A disqualified local player has the summary closed. A
    /// room that finished before the final round goes to CheckGameStatus once. If the round has
    /// changed and a new first series has begun, the hill is advanced and the classification bar
    /// rebuilt. Otherwise, when refresh is allowed, the panel is redrawn in place. lastRound is
    /// stored at the end, so each round change triggers the new-hill branch only once.
    /// </summary>
    public virtual void UpdateScore(NetworkGameRoomData room)
    {
        if (seriesSummaryPanel == null)
        {
            return;
        }

        Debug.Log("Update SeriesSummary");

        this.room = room;

        if(gameType == GameType.FRIENDS_GAME)
        {
            modifyNamesFacebook(room);
        }

        if (isPlayerDisqualified(room))
        {
            if (seriesSummaryPanel != null)
            {
                Debug.Log("Zdyskwalifiowany gracza zamykam podsumowanie");
                closeClassification(seriesSummaryPanel);
            }
            return;
        }


        // The finished flag combined with current_round at most hills.Count*2-2 means the game
        // ended before its last round. With 3 hills the last round is 5, so a room that is
        // finished at round 4 or earlier takes this path.
        if (room.finished == 1 && room.current_round <= room.hills.Count * 2 - 2 && !gameEndedEariler)
        {
            CheckGameStatus(room, seriesSummaryPanel, seriesSummaryPanel.GetComponent<SummaryScreenInGameController>());
        }

        if (gameEndedEariler)
        {
            return;
        }

        Debug.Log("canRefresh=" + canRefresh + " gameEnded=" + gameEnded);
        // isFirstSeries is true on even rounds, so a round change landing on an even round is the
        // start of the next hill.
        if (lastRound != room.current_round && isFirstSeries(room))
        {
            Debug.Log("Update SeriesSummary nextMap");
            globals.gameInfo.nextMap();
            // The win list is cleared before the re-sync because SyncClassificationBar appends a
            // placing for every completed hill.
            globals.gameInfo.playersWinHill.Clear();
            SyncClassificationBar();
            CheckGameStatus(room, seriesSummaryPanel, seriesSummaryPanel.GetComponent<SummaryScreenInGameController>());
        }
        else if (canRefresh && !gameEnded)
        {
            RoundType roundType = RoundType.SERIES1;
            if (!isFirstSeries(room))
            { 
                roundType = RoundType.SERIES2; 
            }

            FillData(room);
            List<PlayerScore> playersOrder = globals.gameInfo.getScore();
            PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
            seriesSummaryPanel.GetComponent <SummaryScreenInGameController >().Show(playersOrder, localPlayerScore.playerName, 999, roundType, localPlayerScore.position);

            if (room.finished == 1)
            {
                generateGoToGeneralClassification(seriesSummaryPanel, room, true);
            }
            else if (canJump(room))
            {
                generateGoToGameRoomButton(seriesSummaryPanel, room);
            }
            else
            {
                generateWaitForOthersText(seriesSummaryPanel);
            }
            setBackToMenuButton(seriesSummaryPanel, "PausePanelMenuButton");
        }

        lastRound = room.current_round;
    }

    /// <summary>
    /// Decides the panel content from the room. The early-finish branch shows final scores and the
    /// classification button, then returns. Otherwise, on the last hill or a middle hill in the
    /// first series, the previous hill's result is shown through FirstSeriesMiddleHill, except in a
    /// one-hill game. Other cases show the current standings with either a play button or a waiting
    /// message. isLastHill is tested before isFirstHill, so a one-hill game always takes the
    /// last-hill branch.
    /// </summary>
    protected virtual void CheckGameStatus(NetworkGameRoomData room, GameObject seriesSummaryPanel, SummaryScreenInGameController playersOrder)
    {
        if (room.finished == 1 && room.current_round <= room.hills.Count * 2 - 2 && !gameEndedEariler)
        {
            gameEndedEariler = true;
            gameEnded = true;
            canRefresh = false;
            RoundType roundType = RoundType.SERIES1;
            if (!isFirstSeries(room))
            { roundType = RoundType.SERIES2; }

            FillData(room);
            List<PlayerScore> scores = globals.gameInfo.getScore();
            PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
            playersOrder.Show(scores, localPlayerScore.playerName, 999, roundType, localPlayerScore.position);
            generateGoToGeneralClassification(seriesSummaryPanel, room, true);
            setBackToMenuButton(seriesSummaryPanel);

            // The panel may still be faded out when this runs from UpdateScore, so it is faded in
            // only if its alpha is zero.
            if (seriesSummaryPanel.GetComponent<CanvasGroup>().alpha <= 0)
            {
                seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().FadeIn();
            }
        }

        if (gameEndedEariler)
        {
            return;
        }

        // Even rounds are the first series of a hill and odd rounds the second.
        if (isLastHill(room))
        {
            if (isFirstSeries(room))
            {
                if (room.hills.Count == 1)
                {
                    FillData(room);
                    List<PlayerScore> scores = globals.gameInfo.getScore();
                    PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
                    playersOrder.Show(scores, localPlayerScore.playerName, 999, RoundType.SERIES1, localPlayerScore.position);	

                    if (canJump(room))
                    {
                        generateGoToGameRoomButton(seriesSummaryPanel, room);
                    }
                    else
                    {
                        generateWaitForOthersText(seriesSummaryPanel);
                    }
                }
                else
                {
                    FirstSeriesMiddleHill(seriesSummaryPanel, room);
                }
            }
            else
            {
                FillData(room);
                List<PlayerScore> scores = globals.gameInfo.getScore();
                PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
                playersOrder.Show(scores, localPlayerScore.playerName, 999, RoundType.SERIES2, localPlayerScore.position);	

                if (room.finished == 1)
                {
                    generateGoToGeneralClassification(seriesSummaryPanel, room, true);
                }
                else if (canJump(room))
                {
                    generateGoToGameRoomButton(seriesSummaryPanel, room);
                }
                else
                {
                    generateWaitForOthersText(seriesSummaryPanel);
                }
            }
        }
        else if (isFirstHill(room))
        {
            RoundType roundType = RoundType.SERIES1;
            if (!isFirstSeries(room))
            { roundType = RoundType.SERIES2; }

            FillData(room);
            List<PlayerScore> scores = globals.gameInfo.getScore();
            PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
            playersOrder.Show(scores, localPlayerScore.playerName, 999, roundType, localPlayerScore.position);	

            if (canJump(room))
            {
                generateGoToGameRoomButton(seriesSummaryPanel, room);
            }
            else
            {
                generateWaitForOthersText(seriesSummaryPanel);
            }
        }
        else if (isFirstSeries(room))
        {
            FirstSeriesMiddleHill(seriesSummaryPanel, room);
        }
        else
        {
            FillData(room);
            List<PlayerScore> scores = globals.gameInfo.getScore();
            PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
            playersOrder.Show(scores, localPlayerScore.playerName, 999, RoundType.SERIES2, localPlayerScore.position);

            if (canJump(room))
            {
                generateGoToGameRoomButton(seriesSummaryPanel, room);
            }
            else
            {
                generateWaitForOthersText(seriesSummaryPanel);
            }
        }
        setBackToMenuButton(seriesSummaryPanel);

        // Same fade-in guard as the early-finish branch, used by every other path.
        if (seriesSummaryPanel.GetComponent<CanvasGroup>().alpha <= 0)
        {
            seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().FadeIn();
        }
    }

    /// <summary>
    /// Uses the fixed "FBSummaryBack" label; the overload below takes the localization key as a
    /// parameter. In both, the old listeners are cleared so a click triggers closeClassification
    /// only once.
    /// </summary>
    private void setBackToMenuButton(GameObject seriesSummaryPanel)
    {
        GameObject backToMenu = seriesSummaryPanel.transform.FindDeepChild("BackToMenu").gameObject;
        backToMenu.GetComponentInChildren<Text>().text = languageController.GetLocalizedString("FBSummaryBack");
        Button button = backToMenu.GetComponentInChildren<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => closeClassification(seriesSummaryPanel));
    }

    private void setBackToMenuButton(GameObject seriesSummaryPanel, string textSection)
    {
        GameObject backToMenu = seriesSummaryPanel.transform.FindDeepChild("BackToMenu").gameObject;
        backToMenu.GetComponentInChildren<Text>().text = languageController.GetLocalizedString(textSection);
        Button button = backToMenu.GetComponentInChildren<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => closeClassification(seriesSummaryPanel));
    }

    /// <summary>
    /// After this view, UpdateScore must not redraw until the player steps through the
    /// classification to the current series, so canRefresh is cleared.
    /// </summary>
    private void FirstSeriesMiddleHill(GameObject seriesSummaryPanel, NetworkGameRoomData room)
    {
        FirstSeriesMiddleHillSecondSeriesMinusHill(seriesSummaryPanel, room);
        this.canRefresh = false;
    }

    /// <summary>
    /// Shows the hill just completed instead of the current first series. A JSON deep copy keeps
    /// the live room unchanged. Lowering current_round by one and trimming one extra move per user
    /// rewinds the standings: for round 4 the copy has round 3, expected moves 4, and a user with 5
    /// moves drops the last one. The hill label uses currentHill-1 and the map counter
    /// getCurrentMap()-1 to match that rewind. Proceed leads to the general classification without
    /// ending the game.
    /// </summary>
    private void FirstSeriesMiddleHillSecondSeriesMinusHill(GameObject seriesSummaryPanel, NetworkGameRoomData orginalRoom)
    {
        NetworkGameRoomData roomCopy = this.DeepCopy(orginalRoom);
        roomCopy.current_round--;
        int expectedNumberOfRounds = roomCopy.current_round + 1;
        for (int i = 0; i < roomCopy.users.Count; i++)
        {
            if (roomCopy.users[i].moves.Count != expectedNumberOfRounds)
            {
                roomCopy.users[i].moves.RemoveAt(roomCopy.users[i].moves.Count - 1);
            }
        }

        FillData(roomCopy);
        List<PlayerScore> playersOrder = globals.gameInfo.getScore();
        PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
        seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().Show(playersOrder, localPlayerScore.playerName, 999, RoundType.SERIES2, localPlayerScore.position);


        GameObject content = seriesSummaryPanel.transform.FindDeepChild("HillName").gameObject;
        Hill hill = hillsManager.GetHill(Int32.Parse(globals.gameInfo.hillsId[globals.gameInfo.currentHill - 1]));
        content.GetComponent<Text>().text = hill.name + " K " + hill.constructionPoint;

        Text hillNameText = seriesSummaryPanel.transform.FindDeepChild("HillName (1)").GetComponentInChildren<Text>();
        hillNameText.text = (globals.gameInfo.getCurrentMap()-1).ToString() + " / " + globals.gameInfo.getMaxMaps().ToString();
        
        setBackToMenuButton(seriesSummaryPanel);
        Button button = generateRightButton(seriesSummaryPanel, "FBSummaryNext");
        button.onClick.AddListener(() => showGeneralClassification(seriesSummaryPanel, orginalRoom, false));
        Debug.Log("OnClick = showGeneralClassification(seriesSummaryPanel, orginalRoom, false)");

    }

    /// <summary>
    /// Last step of the between-hills sequence, reached from showGeneralClassification: shows the
    /// current first-series standings of the unmodified room with a play or wait choice.
    /// </summary>
    private void FirstSeriesMiddleHillFirstSeries(GameObject seriesSummaryPanel, NetworkGameRoomData orginalRoom)
    {
        FillData(orginalRoom);
        List<PlayerScore> playersOrder = globals.gameInfo.getScore();
        PlayerScore localPlayerScore = globals.gameInfo.getHumanData();
        GameObject content = seriesSummaryPanel.transform.FindDeepChild("Content").gameObject;
        seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().Show(playersOrder, localPlayerScore.playerName, 999, RoundType.SERIES1, localPlayerScore.position);

        if (canJump(room))
        {
            generateGoToGameRoomButton(seriesSummaryPanel, orginalRoom);
        }
        else
        {
            generateWaitForOthersText(seriesSummaryPanel);
        }
        setBackToMenuButton(seriesSummaryPanel);

    }

    /// <summary>
    /// A one-hill room is both the first hill and the last hill.
    /// </summary>
    private bool isFirstHill(NetworkGameRoomData room)
    {
        if (room.current_hill_index == 0)
        {
            return true;
        }
        return false;
    }

    private bool isLastHill(NetworkGameRoomData room)
    {
        if ((room.current_hill_index + 1) == room.hills.Count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also sets canRefresh to true, so any call enables later redraws in UpdateScore. The local
    /// user is matched by name; having current_round+1 moves means they already played this round
    /// and must wait. For round 2, a user with 3 moves gets false. A user who is not found, or who
    /// has any other move count, may play.
    /// </summary>
    private bool canJump(NetworkGameRoomData room)
    {
        canRefresh = true;
        string userName = facebookController.GetCurrentUser().userName;
        for (int i = 0; i < room.users.Count; i++)
        {
            if (room.users[i].name == userName)
            {
                Debug.Log("canJump found user=" + userName + " " + room.current_round + (1) + " " + room.users[i].moves.Count);
                if ((room.current_round + 1) == room.users[i].moves.Count)
                { 
                    return false;
                }
                else
                {
                    break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// When the subclass disallows the button, it is hidden instead, leaving no way forward from
    /// this view.
    /// </summary>
    private void generateGoToGameRoomButton(GameObject seriesSummaryPanel, NetworkGameRoomData room)
    {
        if (CanGenerateRightButton())
        {
            Button button = generateRightButton(seriesSummaryPanel, "FbGame_PlayerTurn");
            button.onClick.AddListener(() => goToGameRoom(room));
            Debug.Log("OnClick = goToGameRoom(room)");
        }
        else
        {
            HideRightButton();
        }
    }

    /// <summary>
    /// With endGame true, the classification's own proceed button leads to the prizes; otherwise it
    /// continues to the current first series.
    /// </summary>
    protected void generateGoToGeneralClassification(GameObject seriesSummaryPanel, NetworkGameRoomData room, bool endGame)
    {
        Button button = generateRightButton(seriesSummaryPanel, "FBSummaryNext");
        button.onClick.AddListener(() => showGeneralClassification(seriesSummaryPanel, room, endGame));
        Debug.Log("OnClick = showGeneralClassification(seriesSummaryPanel, room, +" + endGame + ")");
    }

    /// <summary>
    /// Hides the waiting text, makes the proceed button visible (alpha 1) and clickable, sets its
    /// localized label and clears old listeners, so each caller attaches exactly one handler.
    /// </summary>
    protected Button generateRightButton(GameObject seriesSummaryPanel, string name)
    {
        GameObject text = seriesSummaryPanel.transform.FindDeepChild("MultiPlayerText").gameObject;
        if (text != null)
        {
            Text textText = text.GetComponent<Text>();
            textText.text = string.Empty;
            textText.enabled = false;
        }

        GameObject gameObject = seriesSummaryPanel.transform.FindDeepChild("Proceed").gameObject;
        Button button = gameObject.GetComponentInChildren<Button>();
        button.interactable = true;
        Image buttonImage = gameObject.transform.FindDeepChild("ProceedImage").GetComponent<Image>();
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 1f);
        Text buttonText = buttonImage.transform.FindDeepChild("Text").GetComponent<Text>();
        buttonText.color = new Color(buttonText.color.r, buttonText.color.g, buttonText.color.b, 1f);
        buttonText.text = languageController.GetLocalizedString(name);
        button.onClick.RemoveAllListeners();
        return button;
    }

    /// <summary>
    /// Clears the proceed listeners first so the transition cannot start twice. The podium list
    /// holds the standings in getScore order: every entry placed 1 to 3, plus the first entry past
    /// third place whose unique_id is non-negative, after which the loop stops. With positions 1,
    /// 2, 3, 4 (unique_id -1) and 5 (unique_id 7), entries 1, 2, 3 and 5 are kept.
    /// </summary>
    protected virtual void goToPrizesRoom(NetworkGameRoomData room)
    {
        GameObject gameObject = seriesSummaryPanel.transform.FindDeepChild("Proceed").gameObject;
        Button button = gameObject.GetComponentInChildren<Button>();
        button.onClick.RemoveAllListeners();
        seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().ShowRateAppPanelAndAds();
        List<PlayerScore> algPlayersScoreList = globals.gameInfo.getScore();
        List<PlayerScore> podiumPlayers = new List<PlayerScore>();

        for (int i = 0; i < algPlayersScoreList.Count; i++)
        {
            if (algPlayersScoreList[i].position <= 3)
            {
                podiumPlayers.Add(algPlayersScoreList[i]);
            }

            if (algPlayersScoreList[i].unique_id >= 0 && algPlayersScoreList[i].position > 3)
            {
                podiumPlayers.Add(algPlayersScoreList[i]);
                break;
            }
        }

		CreatePrizeDataDTO (podiumPlayers);
        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("PrizeScene");
    }

    /// <summary>
    /// Experience and money are added before the panel's friends-game controller builds the prize
    /// data; that component must be on the panel.
    /// </summary>
    protected virtual void CreatePrizeDataDTO(List<PlayerScore> podiumPlayers)
    {
        globals.gameInfo.addExpAndMoney();
		seriesSummaryPanel.GetComponent<SummaryScreenInGameControllerFriendsGame> ().CreatePrizeDataDTO (podiumPlayers);
    }

    /// <summary>
    /// Updates the general classification from the given room; globals.gameInfo must be a
    /// GameInfoMultiplayer. gameEnded is set here on the end-game path, which stops UpdateScore
    /// from redrawing.
    /// </summary>
    protected void showGeneralClassification(GameObject seriesSummaryPanel, NetworkGameRoomData room, bool endGame)
    {
        ((GameInfoMultiplayer) globals.gameInfo).UpdateSeriesSummaryGeneralClassification(room);

        Button button = generateRightButton(seriesSummaryPanel, "FBSummaryNext");
        if (endGame)
        {
            gameEnded = true;
            if (CanGenerateRightButton())
            {
                button.onClick.AddListener(() => goToPrizesRoom(room));
                Debug.Log("OnClick = goToPrizesRoom(room)");
            }
            else
            {
                HideRightButton();
            }
        }
        else
        {
            canRefresh = false;
            button.onClick.AddListener(() => FirstSeriesMiddleHillFirstSeries(seriesSummaryPanel, room));
            Debug.Log("OnClick = FirstSeriesMiddleHillFirstSeries(seriesSummaryPanel, room)");
        }
    }

    /// <summary>
    /// Replaces the proceed button with the localized waiting text; the two are never shown
    /// together.
    /// </summary>
    private void generateWaitForOthersText(GameObject seriesSummaryPanel)
    {
        HideRightButton();
        GameObject text = seriesSummaryPanel.transform.FindDeepChild("MultiPlayerText").gameObject;
        Text textText = text.GetComponent<Text>();
        textText.text = languageController.GetLocalizedString("FBSummaryWaitForOthers");
        textText.enabled = true;

    }

    /// <summary>
    /// The inverse of generateRightButton: the button becomes non-interactable, its listeners are
    /// cleared and its image and label are set to alpha 0. It works on the seriesSummaryPanel field
    /// rather than on a parameter.
    /// </summary>
    protected void HideRightButton()
    {
        GameObject gameObject = seriesSummaryPanel.transform.FindDeepChild("Proceed").gameObject;
        if (gameObject != null)
        {
            gameObject.GetComponentInChildren<Button>().interactable = false;
            gameObject.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            Image buttonImage = gameObject.transform.FindDeepChild("ProceedImage").GetComponent<Image>();
            buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 0f);
            Text buttonText = buttonImage.transform.FindDeepChild("Text").GetComponent<Text>();
            buttonText.color = new Color(buttonText.color.r, buttonText.color.g, buttonText.color.b, 0f);
        }
    }

    /// <summary>
    /// Looks the network controller up again on each call before joining the room.
    /// </summary>
    protected virtual void goToGameRoom(NetworkGameRoomData room)
    {
        friendsGameControllerNetworkcontroller = FindObjectOfType<FriendsGameControllerNetwork>();
        friendsGameControllerNetworkcontroller.JoinRoom(room);
    }

    /// <summary>
    /// Pushes each room user's data into the score row with the same player name; users with no
    /// matching row are skipped. globals.gameInfo must be a GameInfoMultiplayerFriends, and names
    /// must already have been rewritten by modifyNamesFacebook for the matching to work.
    /// </summary>
    protected void FillData(NetworkGameRoomData room)
    {
        List<PlayerScore> scoreTable = globals.gameInfo.getScore();
        for (int u = 0; u < room.users.Count; u++)
        {
            for (int a = 0; a < scoreTable.Count; a++)
            {
                if (room.users[u].name == scoreTable[a].playerName)
                {
                    ((GameInfoMultiplayerFriends)globals.gameInfo).UpdatePlayerData(room.users[u], scoreTable[a], room);
                    break;
                }
            }
        }
    }

    public void OnBackAction()
    {
        closeClassification(seriesSummaryPanel);
    }

    /// <summary>
    /// Order: the callback runs, the fade-out starts, a coroutine waits and then destroys the
    /// panel, and the back handler is removed so the back action no longer reaches this object.
    /// </summary>
    private void closeClassification(GameObject seriesSummaryPanel)
    {
        if(onCloseClassificationAction != null)
        {
            onCloseClassificationAction();
        }
        seriesSummaryPanel.GetComponent<SummaryScreenInGameController>().FadeOut();
        StartCoroutine(CheckIfClassificationNotVisible(seriesSummaryPanel));
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    /// <summary>
    /// Waits frame by frame until the panel is fully transparent, or its canvas is disabled, or
    /// either component is gone, then destroys the panel.
    /// </summary>
    private IEnumerator CheckIfClassificationNotVisible(GameObject seriesSummaryPanel)
    {
        CanvasGroup canvasGroup = seriesSummaryPanel.GetComponent<CanvasGroup>();
        Canvas canvas = seriesSummaryPanel.GetComponent<Canvas>();
        while (canvas != null && canvasGroup != null && canvasGroup.alpha > 0 && canvas.enabled == true)
        {
            yield return new WaitForEndOfFrame();
        }
        if (seriesSummaryPanel != null)
        {
            Destroy(seriesSummaryPanel);
        }
    }

    /// <summary>
    /// Two rounds per hill: even current_round values are the first series, odd values the second.
    /// </summary>
    private bool isFirstSeries( NetworkGameRoomData gameRoom)
    {
        if (gameRoom.current_round % 2 == 0)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Round-trips the value through JsonUtility, so the copy carries only what JsonUtility
	/// serializes; used to rewind the room without touching the original.
	/// </summary>
	public T DeepCopy<T>(T value)
	{
		String jsonString = JsonUtility.ToJson(value);
		return JsonUtility.FromJson<T>(jsonString);
	}

	/// <summary>
	/// Despite its name, pauseStatus is true when focus returns. Losing focus records the time; on
	/// return, an absence of at least five seconds closes an open summary, so for example 7000 ms /
	/// 1000 = 7 closes it. Before the first focus loss, timeoutMinimaze holds the DateTime default,
	/// so that elapsed time is very large.
	/// </summary>
	protected virtual void OnApplicationFocus(bool pauseStatus)
	{
		if (pauseStatus)
		{
			var tmp = (DateTime.Now - timeoutMinimaze).TotalMilliseconds;
			if (tmp/1000 >= howManySecondsAppCanBeMinimaze && seriesSummaryPanel != null)
			{
				closeClassification(seriesSummaryPanel);
			}
		}
		else
		{
			timeoutMinimaze = DateTime.Now;
		}
	}

}
