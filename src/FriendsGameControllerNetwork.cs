/*
 * Drives the friends-game lobby over HTTP. It builds JSON requests to create a game, fetch the
 * player's room list, or forget a room, and hands them to the shared HTTP manager with itself as
 * sender. Replies come back through OnMessageReceived, which routes each one by request type to an
 * error or success handler. A successful create deserializes the new room and joins it at once,
 * while a successful room-list fetch stores the rooms, removes the loading indicator and refreshes
 * the UI panel. StartUpdateOfAllGameRoomsData repeats the room-list request on a fixed interval
 * until StopUpdateOfAllGameRoomsData is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// The attribute makes Unity add a ConnectionProblemManager to this object, so the GetComponent
/// call for it in the error handlers finds one.
/// </summary>
[RequireComponent(typeof(ConnectionProblemManager))]
public class FriendsGameControllerNetwork : MonoBehaviour, INetworkReciver
{
    /// <summary>
    /// Seconds between room-list requests made by the polling coroutine. The first request is sent
    /// immediately, so with 7.5 the requests go out at 0, 7.5 and 15 seconds, and so on.
    /// </summary>
    private float gameRoomsDataUpdateInterval = 7.5f;

    private UserPreferences userPreferences;
    private LoadingCanvasController loadingCanvasController;
    private Globals globals;
    /// <summary>
    /// Holds the last room list received, and TestJoinRoom searches it by room id. It stays null
    /// until the first successful fetch.
    /// </summary>
    private NetworkFriendsAllRoomData rooms;
    private FbGameCanvasController uiController;
    /// <summary>
    /// Kept so StopUpdateOfAllGameRoomsData can stop this exact polling loop.
    /// </summary>
    private Coroutine gameRoomsDataUpdateCoroutine;
    /// <summary>
    /// Spinner created when polling starts. It is removed on the first successful room-list reply
    /// or when polling stops, whichever comes first.
    /// </summary>
    private GameObject loadingIndicator;


    private void Awake()
    {
        DefineConnections();
    }

    /// <summary>
    /// Finds user data, the loading canvas and globals anywhere in the scene, and the UI controller
    /// only on this same object. The UI controller is null-checked only in the room-list success
    /// path.
    /// </summary>
    private void DefineConnections()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        globals = FindObjectOfType<Globals>();
        uiController = GetComponent<FbGameCanvasController>();
    }

    /// <summary>
    /// Entry point for replies from the HTTP manager. A response whose request type has no case in
    /// the switch below is ignored in both the error and the success branch.
    /// </summary>
    public void OnMessageReceived(HttpResponse response)
    {
        if (response.IsError())
        {
            OnMessageError(response);
        }
        else
        {
            OnMessageOk(response);
        }
    }

    private void OnMessageError(HttpResponse response)
    {
        // The error kind is read once and passed on, so the connection-problem pop-up can show it.
        HttpResponseResult result = response.GetErrorType();
        switch (response.requestType)
        {
            case HttpRequestType.CreateNewFriendsGame:
                OnMessageErrorCreateFriendsGame(response, result);
                break;
            case HttpRequestType.GetFriendsAllRoomsData:
                OnMessageErrorGetFriendsAllRoomsData(response, result);
                break;
            case HttpRequestType.ForgetFriendsRoom:
                OnMessageErrorForgetFriendsRoom(response, result);
                break;
        }
    }

    private void OnMessageOk(HttpResponse response)
    {
        switch (response.requestType)
        {
            case HttpRequestType.CreateNewFriendsGame:
                OnMessageOkCreateFriendsGame(response);
                break;
            case HttpRequestType.GetFriendsAllRoomsData:
                OnMessageOkGetFriendsAllRoomsData(response);
                break;
            case HttpRequestType.ForgetFriendsRoom:
                OnMessageOkForgetFriendsRoom(response);
                break;
        }
    }

    private void OnMessageOkCreateFriendsGame(HttpResponse response)
    {
        // The response body is the new room's data, so creating a game leads straight into joining
        // it.
        NetworkGameRoomData room = JsonUtility.FromJson<NetworkGameRoomData>(response.data);
        Debug.Log("stworzono grę");
        JoinRoom(room);
        AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.FacebookGameCreated);
    }

    private void OnMessageOkGetFriendsAllRoomsData(HttpResponse response)
    {
        // Each successful poll replaces the previous list entirely.
        rooms = JsonUtility.FromJson<NetworkFriendsAllRoomData>(response.data);
        // Unity's overloaded null check reports a destroyed object as null, so only the first
        // reply after the spinner is spawned destroys it.
        if (loadingIndicator != null)
        {
            Destroy(loadingIndicator);
        }
        if (uiController != null)
        {
            uiController.SetupFbGamesListPanel(rooms);
            uiController.EnableCreateButton();
        }

    }

    /// <summary>
    /// Replies to forget requests are accepted on both outcomes but cause no action.
    /// </summary>
    private void OnMessageOkForgetFriendsRoom(HttpResponse response)
    {
    }

    private void OnMessageErrorCreateFriendsGame(HttpResponse response, HttpResponseResult result)
    {
        Debug.Log("błąd tworzenia nowej gry FB");
        // A failed create disables the create button and shows a pop-up whose action returns to
        // the menu.
        uiController.DisableCreateButton();
        GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(result, uiController.backToMenuAction);
    }

    private void OnMessageErrorGetFriendsAllRoomsData(HttpResponse response, HttpResponseResult result)
    {
        // Unlike a failed create, a failed room-list fetch re-enables the create button. Polling
        // keeps running, so the next interval sends another request.
        uiController.EnableCreateButton();
        GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(result, uiController.backToMenuAction);
    }

    private void OnMessageErrorForgetFriendsRoom(HttpResponse response, HttpResponseResult result)
    {
    }

    /// <summary>
    /// Builds the create payload from the stored player profile (avatar parts, gender as an int,
    /// name and id) plus the platform flag from globals. invited_friends and hills go into the JSON
    /// as given, with no check for empty lists, and the reply arrives through OnMessageReceived.
    /// </summary>
    public void CreateFriendsGameRequest(List<string> invited_friends, List<int> hills)
    {
        HttpRequest req = new HttpRequest();
        req.requestType = HttpRequestType.CreateNewFriendsGame;
        req.sender = this;
        NetworkCreateFriendsGame networkCreateFriendsGame = new NetworkCreateFriendsGame();
        networkCreateFriendsGame.avatar = new NetworkAvatar(userPreferences.playerData.jumperData.head, userPreferences.playerData.jumperData.torso, userPreferences.playerData.jumperData.foot);
        networkCreateFriendsGame.gender = (int)userPreferences.playerData.playerGender;
        networkCreateFriendsGame.name = userPreferences.playerData.playerName;
        networkCreateFriendsGame.user_id = userPreferences.playerData.userId;
        networkCreateFriendsGame.ios = globals.ios;
        networkCreateFriendsGame.invited_friends = invited_friends;
        networkCreateFriendsGame.hills = hills;
        req.data = JsonUtility.ToJson(networkCreateFriendsGame);
        HttpNetworkManager.instance.HttpRequest(req);
    }

    public void GetAllRoomsDataRequest()
    {
        HttpRequest req = new HttpRequest();
        req.requestType = HttpRequestType.GetFriendsAllRoomsData;
        req.sender = this;
        NetworkGetFriendsAllRoomsData networkGetFriendsAllRoomsData = new NetworkGetFriendsAllRoomsData();
        networkGetFriendsAllRoomsData.user_id = userPreferences.playerData.userId;
        networkGetFriendsAllRoomsData.ios = globals.ios;
        req.data = JsonUtility.ToJson(networkGetFriendsAllRoomsData);
        HttpNetworkManager.instance.HttpRequest(req);
    }

    public void ForgetFriendsRoom(int room_id)
    {
        // Unlike the other requests, this one looks up its references again if the user
        // preferences field is still null, so it can run before Awake has set them.
        if (userPreferences == null)
        {
            DefineConnections();
        }

        HttpRequest req = new HttpRequest();
        req.requestType = HttpRequestType.ForgetFriendsRoom;
        req.sender = this;
        NetworkForgetFriendsRoom networkForgetFriendsRoom = new NetworkForgetFriendsRoom();
        networkForgetFriendsRoom.user_id = userPreferences.playerData.userId;
        networkForgetFriendsRoom.ios = globals.ios;
        networkForgetFriendsRoom.room_id = room_id;
        req.data = JsonUtility.ToJson(networkForgetFriendsRoom);
        HttpNetworkManager.instance.HttpRequest(req);
    }

    /// <summary>
    /// Replaces globals.gameInfo with friends-game info built from the room. The only local user is
    /// the current Facebook user's name, and hill numbers become strings, e.g. hills [10, 35]
    /// become "10" and "35".
    /// </summary>
    public void JoinRoom(NetworkGameRoomData gameRoom)
    {
        List<string> localUsers = new List<string>();
        LanguageController LC = FindObjectOfType<LanguageController>();
        string currentPlayerName = FindObjectOfType<FacebookController>().GetCurrentUser().userName;

        localUsers.Add(currentPlayerName);

        List<string> hills = new List<string>();
        for (int i = 0; i < gameRoom.hills.Count; ++i)
        {
            hills.Add(gameRoom.hills[i].ToString());
        }

        // Any hill-winner list in the previous game info is carried over to the new one, otherwise
        // an empty list is used.
        List<PlayerWinHill> playersWinHill = new List<PlayerWinHill>();
        if (globals.gameInfo != null && globals.gameInfo.playersWinHill != null)
        {
            playersWinHill = globals.gameInfo.playersWinHill;
        }
        // The new game info must be assigned before the winner list is set on it, and both must
        // happen before the scene load starts.
        globals.gameInfo = new GameInfoMultiplayerFriends(GameType.FRIENDS_GAME, hills, localUsers, gameRoom);
        globals.gameInfo.playersWinHill = playersWinHill;
        LoadNetworkGameScene();
    }

    private void LoadNetworkGameScene()
    {
        loadingCanvasController.StartLoadingCanvasAnimation("NetworkGameRoomFriends");
    }

    /// <summary>
    /// The spinner is shown before the first request, so it covers the wait for the first reply.
    /// </summary>
    public void StartUpdateOfAllGameRoomsData()
    {
        SpawnLoadingIndicator();
        gameRoomsDataUpdateCoroutine = StartCoroutine(UpdateOfAllGameRoomsData());
    }

    public void StopUpdateOfAllGameRoomsData()
    {
        if (loadingIndicator != null)
        {
            Destroy(loadingIndicator);
        }
        StopCoroutine(gameRoomsDataUpdateCoroutine);
    }
     
    /// <summary>
    /// This loop never exits on its own: it sends a request and then waits the interval. It ends
    /// only through StopCoroutine, or when its GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator UpdateOfAllGameRoomsData()
    {
        while (true)
        {
            GetAllRoomsDataRequest();
            yield return new WaitForSeconds(gameRoomsDataUpdateInterval);
        }
    }

    /// <summary>
    /// Sends a create request with fixed values: one invited id and the hills 10 and 35.
    /// </summary>
    public void TestCreateFriendsGameRequest()
    {
        List<string> invited_friends = new List<string>();
        List<int> hills = new List<int>();
        invited_friends.Add("222");
        hills.Add(10);
        hills.Add(35);
        CreateFriendsGameRequest(invited_friends, hills);
    }

    /// <summary>
    /// Joins the first room in the last fetched list whose id matches. Nothing happens if no list
    /// has arrived yet or no room matches.
    /// </summary>
    public void TestJoinRoom(int room_id)
    {
        if (rooms != null)
        {
            for (int i = 0; i < rooms.user_games.Count; ++i)
            {
                if (rooms.user_games[i].room_id == room_id)
                {
                    JoinRoom(rooms.user_games[i]);
                    break;
                }
            }
        }
    }

    private void SpawnLoadingIndicator()
    {
        // Loads the dark loading-indicator prefab from Resources as a child of this object, then
        // sets its appearance with the arguments true and 1.
        loadingIndicator = Instantiate(Resources.Load("LoadingIndicatorDark"), transform) as GameObject;
        loadingIndicator.GetComponent<LoadingIndicatorController>().SetIndicatorAppearance(true, 1f);
    }
}
