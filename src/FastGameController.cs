/*
 * Runs the quick-game lobby: it asks the server to create or join a game, then polls that room
 * every two seconds until the server reports it started. InitializeScript must run before
 * SendFindGameRequest, because the request reads the preferences and globals it looks up. The
 * create reply stores room_id, starts the CheckRoomState polling coroutine and starts the hill
 * lotteries. Each room-state reply adds banners for new players and checks the started flag. Once
 * the game starts, polling stops, later replies are dropped through blockReceivingNetworkData, and
 * the action text counts down before LoadGameScene opens the network game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FastGameController : MonoBehaviour, INetworkReciver, IBackAction
{
    private UserPreferences userPreferences;
    private LanguageController languageController;
    private LoadingCanvasController loadingCanvasController;
    private Globals globals;
    private QuickGameCanvasAnimator canvasAnimator;
    private Animator mainMenuOverlayAnimator;
    private Canvas rivalryCanvas;
    private QuickGameActionText actionTextController;
    private Transform quickGamePlayers;
    private Coroutine checkingGameRoomStateCoroutine;
    /// <summary>
    /// Count of room users that already have a banner; UpdateUI only creates banners for users past
    /// this index, and cancelling resets it to 0.
    /// </summary>
    private int playersShown;
    /// <summary>
    /// While true, OnMessageReceived drops every reply; it is set when the game starts or the
    /// player cancels, and cleared by SendFindGameRequest.
    /// </summary>
    private bool blockReceivingNetworkData;
    private HillsManager hillsManager;
    private float checkRoomDataInterval = 2f;
    /// <summary>
    /// Comes from the create-game reply and stays -1 until that reply arrives; every room-state
    /// poll sends it.
    /// </summary>
    private int room_id = -1;
    private Vector2 defaultPlayerCellSize = new Vector2(88, 100);
    private const int padding = 42;
    private const int minSpacing = 10;
    private GameObject loadingIndicator;

    /// <summary>
    /// Lowers the background low-pass cutoff and registers for back-button handling; OnDestroy
    /// undoes both.
    /// </summary>
    private void Awake()
    {
        hillsManager = new HillsManager();
        Singleton<AudioController>.instance.SetBackgroundLowPassFilter(400);
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    public void InitializeScript()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        languageController = FindObjectOfType<LanguageController>();
        loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        globals = FindObjectOfType<Globals>();
        canvasAnimator = GetComponent<QuickGameCanvasAnimator>();
        mainMenuOverlayAnimator = GameObject.Find("UI_Canvas_Overlay").GetComponent<Animator>();
        quickGamePlayers = transform.FindDeepChild("Players");
        rivalryCanvas = GameObject.Find("UI_Rivalry").GetComponent<Canvas>();
        actionTextController = transform.FindDeepChild("ActionText").GetComponent<QuickGameActionText>();
        SetUpPlayersGrid();
        SpawnLoadingIndicator();
    }

    /// <summary>
    /// Fits the grid into the Players rect: it first works out the spacing for the default cell
    /// width. If that spacing falls below minSpacing, it keeps minSpacing and shrinks the cells
    /// instead, scaling their height by the same ratio as their width.
    /// </summary>
    void SetUpPlayersGrid()
    {
        RectTransform rect = transform.FindDeepChild("Players").GetComponent<RectTransform>();
        GridLayoutGroup gridLayoutGroup = rect.GetComponent<GridLayoutGroup>();
        // Example with a rect 1000 wide: (1000 - 84 - 10 * 88) / 9 = 4, which is below minSpacing,
        // so the smaller-cell branch runs.
        float playersSpacing = (rect.rect.width - padding * 2 - minSpacing * defaultPlayerCellSize.x) / (8 + 1);
        if (playersSpacing < minSpacing)
        {
            playersSpacing = minSpacing;
            // Continuing the example: (1000 - 84 - 90) / 10 = 82.6, which gives cells of 82 by
            // about 93.9 (100 * 82.6 / 88) with a spacing of 10.
            float playerSize = (rect.rect.width - padding * 2 - minSpacing * 9) / (9 + 1);
            gridLayoutGroup.cellSize = new Vector2(Mathf.FloorToInt(playerSize), defaultPlayerCellSize.y * (playerSize / defaultPlayerCellSize.x));
        }
        gridLayoutGroup.spacing = new Vector2(Mathf.FloorToInt(playersSpacing), 25);
    }

    /// <summary>
    /// Sends the local player's avatar parts, gender, name, user id, platform flag and multiplayer
    /// level as JSON; OnMessageOkCreateNewGame handles the reply.
    /// </summary>
    public void SendFindGameRequest()
    {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.CreateNewGame;
        request.sender = this;
        NetworkCreateGame networkRequest = new NetworkCreateGame();
        networkRequest.avatar = new NetworkAvatar(
          userPreferences.playerData.jumperData.head,
          userPreferences.playerData.jumperData.torso,
          userPreferences.playerData.jumperData.foot);
        networkRequest.gender = (int)userPreferences.playerData.playerGender;
        networkRequest.name = userPreferences.playerData.playerName;
        networkRequest.user_id = userPreferences.playerData.userId;
        networkRequest.ios = globals.ios;
        networkRequest.level = userPreferences.playerData.jumperData.getPlayerLevelMultiplayer();
        request.data = JsonUtility.ToJson(networkRequest);
        HttpNetworkManager.instance.HttpRequest(request);
        // Clears any block left by an earlier cancel or start, so replies are processed again.
        blockReceivingNetworkData = false;
    }

    public void SendGetRoomStateRequest()
    {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.GetRoomState;
        request.sender = this;
        NetworkGetRoomData networkRequest = new NetworkGetRoomData();
        networkRequest.room_id = room_id;
        networkRequest.user_id = userPreferences.playerData.userId;
        networkRequest.ios = globals.ios;
        request.data = JsonUtility.ToJson(networkRequest);
        HttpNetworkManager.instance.HttpRequest(request);
    }

    /// <summary>
    /// Every HTTP reply sent to this object arrives here. Error replies go to OnMessageError;
    /// successful replies are routed by request type, and any other type is ignored.
    /// </summary>
    public void OnMessageReceived(HttpResponse response)
    {
        if (blockReceivingNetworkData)
            return;
        if (response.IsError())
            OnMessageError(response);
        else
            OnMessageOk(response);
    }

    private void OnMessageOk(HttpResponse response)
    {
        switch (response.requestType)
        {
            case HttpRequestType.CreateNewGame:
                OnMessageOkCreateNewGame(response);
                break;
            case HttpRequestType.GetRoomState:
                OnMessageOkGetRoomState(response);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Keeps the room id for later polls, starts the polling loop, and starts the hill lotteries
    /// from the hill list in the same reply.
    /// </summary>
    private void OnMessageOkCreateNewGame(HttpResponse response)
    {
        NetworkGameRoomData networkGameRoom = JsonUtility.FromJson<NetworkGameRoomData>(response.data);
        room_id = networkGameRoom.room_id;
        checkingGameRoomStateCoroutine = StartCoroutine(CheckRoomState());
        InitializeHills(networkGameRoom);
        #region analytics
        AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.FastRankingGameCreated);
        #endregion
    }

    /// <summary>
    /// Sends a room-state request at once, then again every checkRoomDataInterval seconds, until
    /// the coroutine is stopped.
    /// </summary>
    IEnumerator CheckRoomState()
    {
        while (true)
        {
            SendGetRoomStateRequest();
            yield return new WaitForSeconds(checkRoomDataInterval);
        }
    }

    private void StopCheckingRoomState()
    {
        if (checkingGameRoomStateCoroutine != null)
        {
            StopCoroutine(checkingGameRoomStateCoroutine);
            checkingGameRoomStateCoroutine = null;
        }
    }

    private void OnMessageOkGetRoomState(HttpResponse response)
    {
        NetworkGameRoomData networkGameRoom = JsonUtility.FromJson<NetworkGameRoomData>(response.data);
        UpdateUI(networkGameRoom);
        CheckIfGameStarted(networkGameRoom);
    }

    /// <summary>
    /// Every error stops polling. An HTTP error shows the server-problem panel and a network error
    /// shows the no-internet panel; the OK button on either panel runs the cancel path. Any other
    /// error type only stops polling.
    /// </summary>
    private void OnMessageError(HttpResponse response)
    {
        HttpResponseResult httpResponseResult = response.GetErrorType();
        StopCheckingRoomState();

        if (httpResponseResult == HttpResponseResult.HttpError)
        {
            GameObject serverProblemPanel = (GameObject)Instantiate(Resources.Load("UI/UI_ServerProblemPanel"));
            ServerProblemPanelManager serverProblemPanelmanager = serverProblemPanel.GetComponent<ServerProblemPanelManager>();
            serverProblemPanelmanager.SetOnOkButtonAction(OnCancelButtonClicked);
        }

        if (httpResponseResult == HttpResponseResult.NetworkError)
        {
            GameObject noInternetPanel = (GameObject)Instantiate(Resources.Load("UI/UI_NoInternetPanel"));
            NoInternetPanelManager serverProblemPanelmanager = noInternetPanel.GetComponent<NoInternetPanelManager>();
            serverProblemPanelmanager.SetOnOkButtonAction(OnCancelButtonClicked);
        }
    }

    /// <summary>
    /// Hill i, counted from 1, drives the child named QuickGameHillMiniature followed by i, so the
    /// scene needs one such child per hill in the room.
    /// </summary>
    private void InitializeHills(NetworkGameRoomData gameRoom)
    {
        for (int i = 1; i <= gameRoom.hills.Count; i++)
        {
            int hillId = gameRoom.hills[i - 1];
            Hill hill = hillsManager.GetHill(hillId);
            Transform miniature = transform.FindDeepChild("QuickGameHillMiniature" + i);
            miniature.gameObject.SetActive(true);
            miniature.GetComponent<HillMiniatureLottery>().SetTargetHill(hill);
            // Staggers the lotteries by 0.75 s each: hills 1, 2 and 3 start after 0, 0.75 and 1.5
            // seconds.
            miniature.GetComponent<HillMiniatureLottery>().StartAnimatingLottery((i - 1) * 0.75f);
        }
    }

    /// <summary>
    /// The first room-state reply removes the loading indicator. Banners are only appended, for
    /// users past playersShown; existing banners are never updated or removed.
    /// </summary>
    private void UpdateUI(NetworkGameRoomData gameRoom)
    {
        if(loadingIndicator != null)
        {
            Destroy(loadingIndicator);
        }
        int playersCount = gameRoom.users.Count;
        GameObject playerPrefab = Resources.Load("QuickGame/QuickGameLobbyPlayer") as GameObject;
        // Example: with 2 banners shown and 5 users, users[2] to users[4] get new banners and
        // playersShown becomes 5.
        if (playersCount > playersShown)
        {
            for (int i = playersShown + 1; i <= playersCount; i++)
            {
                NetworkUser networkUser = gameRoom.users[i - 1];
                GameObject playerBanner = Instantiate(playerPrefab, quickGamePlayers);
                playerBanner.GetComponent<QuickGameAvatarSetup>().InitializeAvatar(networkUser.name, networkUser.gender, networkUser.avatar.head);
            }
            playersShown = playersCount;
        }
    }

    /// <summary>
    /// Acts only when the started flag equals 1. It stops polling, blocks later replies, and builds
    /// the game info from the local name and the room's hill ids before the countdown starts.
    /// </summary>
    private void CheckIfGameStarted(NetworkGameRoomData gameRoom)
    {
        if (gameRoom.started == 1)
        {
            StopCheckingRoomState();
            blockReceivingNetworkData = true;
            List<string> playerNames = new List<string>();
            LanguageController langController = FindObjectOfType<LanguageController>();
            string playerName = langController.GetLocalizedString("PlayerName");
            // An empty saved name falls back to the localized PlayerName string.
            if (userPreferences.playerData.playerName != string.Empty)
            {
                playerName = userPreferences.playerData.playerName;
            }
            playerNames.Add(playerName);
            List<string> hillIds = new List<string>();
            for (int i = 0; i < gameRoom.hills.Count; i++)
            {
                hillIds.Add(gameRoom.hills[i].ToString());
            }

            // The name list holds only the local player; the whole room data is passed in
            // alongside it.
            globals.gameInfo = new GameInfoMultiplayer(GameType.FAST_GAME, hillIds, playerNames, gameRoom);
            LoadNetworkGameScene();
            Singleton<AudioController>.instance.Play("snd_quick_game_players");
        }
    }

    /// <summary>
    /// The cancel button, the back action and both error panels all run this. It re-enables the
    /// rivalry canvas, stops polling, resets the banner count, fades this canvas out and blocks
    /// replies that are still arriving.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        rivalryCanvas.enabled = true;
        if (checkingGameRoomStateCoroutine != null)
            StopCoroutine(checkingGameRoomStateCoroutine);
        playersShown = 0;
        canvasAnimator.FadeOutWholeCanvas();
        FindObjectOfType<AudioController>().Play("snd_button", null, true);
        FindObjectOfType<MainMenuMapController>().ShowTopBar();
        blockReceivingNetworkData = true;
    }

    public void DisableLowerCanvas()
    {
        rivalryCanvas.enabled = false;
    }

    /// <summary>
    /// The scene load is deferred: the action text fades its messages and counts down three
    /// seconds, then calls LoadGameScene.
    /// </summary>
    private void LoadNetworkGameScene()
    {
        actionTextController.actionAfterTimerEnd = LoadGameScene;
        actionTextController.ShowWaitingToStartGameMessage();
    }

    private void LoadGameScene()
    {
        loadingCanvasController.StartLoadingCanvasAnimation("NetworkGameRoom");
        #region analytics
        AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.FastRankingGameStarted);
        #endregion
    }


    /// <summary>
    /// Stops polling and the other coroutines on this object, and reverses the audio and
    /// back-manager changes made in Awake.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        Singleton<AudioController>.instance.ResetBackgroundLowPassFilter();
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    public void OnBackAction()
    {
        OnCancelButtonClicked();
    }

    /// <summary>
    /// The indicator stays until the first room-state reply, when UpdateUI destroys it.
    /// </summary>
    void SpawnLoadingIndicator()
    {
        loadingIndicator = Instantiate(Resources.Load("LoadingIndicatorDark"), transform) as GameObject;
        loadingIndicator.GetComponent<LoadingIndicatorController>().SetIndicatorAppearance(enabled: true, duration: 1f);
    }
}
