/*
 * Drives the panel that lists the player's games with friends, keeping one prefab element per room
 * in step with room data from the network, and routes cancel and the platform back action between
 * friend selection, the grid and the rivalry menu. SetupFbGamesListPanel builds the grid on its
 * first call and afterwards matches each new room list against the existing elements; the
 * updatingGamesList flag, cleared when the grid is erased, picks the path. Cancel runs one handler
 * at a time, set through SetCancelButtonAction, and OnBackAction forwards to it, so back and
 * cancel behave alike.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FbGameCanvasController : MonoBehaviour, IBackAction
{
    /// <summary>
    /// Invoking this multicast delegate runs GoBackToGamesGrid first and then GoBackToRivalryMenu.
    /// </summary>
    public UnityEngine.Events.UnityAction backToMenuAction;
    /// <summary>
    /// The handler this class last attached to the cancel button, stored so it can be removed
    /// before the next one is added.
    /// </summary>
    public UnityEngine.Events.UnityAction cancelButtonAction;

    private Globals globals;
    private Button cancelButton;
    private Button createButton;
    private Button startButton;

    private Animator canvasAnimator;
    private Animator mainMenuOverlayAnimator;
    private Animator chooseFriendsAnimator;
    private MainMenuMapController mainMenuMapController;
    private AudioController audioController;
    private FriendsGameControllerNetwork networkController;
    private FriendsList friendsList;
    private FriendsGameInvitePlayersController hillsController;

    /// <summary>
    /// True while the panel shows the no-active-games text instead of elements; it decides which
    /// fade-out trigger is set later.
    /// </summary>
    private bool noGamesActive = false;
    /// <summary>
    /// False until a room list builds the grid; EraseGamesGrid resets it so the next room list
    /// rebuilds from scratch.
    /// </summary>
    private bool updatingGamesList = false;
    /// <summary>
    /// Set when the room count exceeds the allowed maximum, so EnableCreateButton cannot re-enable
    /// creation.
    /// </summary>
    private bool createGameButtonBlocked;

    private Transform gamesGridParent;
    private GameObject fbGamesListContent;

    private LootBoxesManager lootBoxesManager;
    private UserPreferences userPreferences;
    private Canvas rivalryCanvas;

    private void Awake()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
    }

    void Start()
    {
        // Most other methods depend on the references resolved here.
        DefineConnections();

        backToMenuAction = delegate { GoBackToGamesGrid(); };
        backToMenuAction += delegate { GoBackToRivalryMenu(); };
    }

    public void OnBackAction()
    {
        // Runs whatever handler SetCancelButtonAction last attached, so the back action follows
        // the same path as pressing cancel.
        cancelButton.onClick.Invoke();
    }

    private void DefineConnections()
    {
        globals = FindObjectOfType<Globals>();
        audioController = FindObjectOfType<AudioController>();

        cancelButton = GameObject.Find("FbGameCancelButton").GetComponent<Button>();
        createButton = GameObject.Find("FbGameCreateGameButton").GetComponent<Button>();
        // Creation stays disabled until a room list shows that the count is within the limit.
        createButton.interactable = false;
        canvasAnimator = GetComponent<Animator>();
        friendsList = FindObjectOfType<FriendsList>();
        mainMenuOverlayAnimator = GameObject.Find("UI_Canvas_Overlay").GetComponent<Animator>();
        mainMenuMapController = FindObjectOfType<MainMenuMapController>();
        networkController = GetComponent<FriendsGameControllerNetwork>();
        hillsController = FindObjectOfType<FriendsGameInvitePlayersController>();
        startButton = transform.Find("ButtonStart").gameObject.GetComponent<Button>();
        rivalryCanvas = GameObject.Find("UI_Rivalry").GetComponent<Canvas>();

        startButton.onClick.AddListener(() => OnStartNewFBGame());

        startButton.interactable = false;
        startButton.gameObject.SetActive(false);

        GameObject chooseFriendsGameobject = GameObject.Find("UI_ChooseFriends");
        chooseFriendsAnimator = chooseFriendsGameobject.GetComponent<Animator>();

        gamesGridParent = GameObject.Find("FbGamesListContent").transform;
        fbGamesListContent = GameObject.Find("FbGamesListContent");

        lootBoxesManager = FindObjectOfType<LootBoxesManager>();
    }

    public void SetupFbGamesListPanel(NetworkFriendsAllRoomData rooms)
    {
        // This can be called before Start has cached the animator, so the animator is fetched here
        // if still missing.
        if (canvasAnimator == null)
        {
            canvasAnimator = GetComponent<Animator>();
        }

        // The first call after the grid is empty builds it and fades in either the grid or the
        // no-games text; later calls switch that text only when emptiness changes, and update the
        // elements in place.
        if (!updatingGamesList)
        {
            updatingGamesList = true;

            SetCancelButtonAction(GoBackToRivalryMenu);
            if (rooms.user_games.Count == 0)
            {
                noGamesActive = true;
                canvasAnimator.SetTrigger("NoActiveGamesTextFadeIn");
            }
            else
            {
                noGamesActive = false;
                canvasAnimator.SetTrigger("GamesGridFadeIn");
            }

            InitializeGamesGrid(rooms);
        }
        else
        {
            if (rooms.user_games.Count == 0)
            {
                if (!noGamesActive)
                {
                    noGamesActive = true;

                    // The no-games text is not faded in while FindDeepChild finds a
                    // UI_ChooseFriends object under this panel.
                    if (TransformDeepChildExtension.FindDeepChild(transform, "UI_ChooseFriends") == null)
                    {
                        canvasAnimator.SetTrigger("NoActiveGamesTextFadeIn");
                    }
                }
            }
            else
            {
                if (noGamesActive)
                {
                    canvasAnimator.SetTrigger("NoActiveGamesTextFadeOut");
                }

                noGamesActive = false;
            }

            UpdateGamesGrid(rooms);
        }

        // The test is strictly greater: with a maximum of 5, five games still allow another, while
        // a sixth blocks creation.
        if (rooms.user_games.Count > globals.maxNumberOfGamesWithFriends)
        {
            createButton.interactable = false;
            createGameButtonBlocked = true;
        }
        else
        {
            createButton.interactable = true;
            createGameButtonBlocked = false;
        }

        // Runs after every build or update so new and changed elements take their sorted place.
        SortGamesGrid();
    }

    private void InitializeGamesGrid(NetworkFriendsAllRoomData rooms)
    {
        for (int i = 0, length = rooms.user_games.Count; i < length; i++)
        {
            // Each room gets one element loaded from Resources and parented to the grid, with its
            // scale reset to one after parenting.
            GameObject instance = Instantiate(Resources.Load("FbGame/FbGameElement"), gamesGridParent) as GameObject;
            instance.transform.localScale = Vector3.one;
            FbGameElementController controller = instance.GetComponent<FbGameElementController>();
            controller.DefineConnections();
            controller.SetUpGameWithRoomData(rooms.user_games[i]);
        }

        fbGamesListContent.GetComponent<HorizontalLayoutGroup>().padding.right = 95;

        // On screens wider than 16:9 the grid shrinks in step with the extra width: at an aspect
        // of 16/9 + 0.277778, about 2.056, the scale is 1 - 0.2 = 0.8, and at exactly 16:9 it is
        // left unchanged.
        if (Camera.main.aspect > 16f / 9f)
        {
            float scale = 1f - (Camera.main.aspect - 16f / 9f) * 0.2f / 0.277778f;
            gamesGridParent.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void UpdateGamesGrid(NetworkFriendsAllRoomData rooms)
    {
        // The snapshot is taken before new elements are created, so elements added in the first
        // loop are not destroyed by the second. FindObjectsOfType searches the whole scene for
        // active elements, not only the grid's children.
        FbGameElementController[] activeGames = FindObjectsOfType<FbGameElementController>();

        for (int j = 0; j < rooms.user_games.Count; j++)
        {
            bool gameInstantiationFlag = true;

            for (int i = 0; i < activeGames.Length; i++)
            {
                // Each existing element whose room_id matches is updated; a room with no match
                // gets a new element.
                if (rooms.user_games[j].room_id == activeGames[i].room.room_id)
                {
                    gameInstantiationFlag = false;
                    activeGames[i].UpdateGameWithRoomData(rooms.user_games[j]);
                }
            }

            if (gameInstantiationFlag)
            {
                GameObject instance = Instantiate(Resources.Load("FbGame/FbGameElement"), gamesGridParent) as GameObject;
                instance.transform.localScale = Vector3.one;
                FbGameElementController controller = instance.GetComponent<FbGameElementController>();
                controller.DefineConnections();
                controller.SetUpGameWithRoomData(rooms.user_games[j]);
            }
        }

        // Elements whose room_id no longer appears in the new list are destroyed.
        for (int i = 0; i < activeGames.Length; i++)
        {
            bool gameInstantiationFlag = true;

            for (int j = 0; j < rooms.user_games.Count; j++)
            {
                if (activeGames[i].room.room_id == rooms.user_games[j].room_id)
                {
                    gameInstantiationFlag = false;
                }
            }

            if (gameInstantiationFlag)
            {
                Destroy(activeGames[i].gameObject);
            }
        }
    }

    private void SortGamesGrid()
    {
        FbGameElementController[] activeGames = FindObjectsOfType<FbGameElementController>();
        List<FbGameElementController> notStartedFBGames = new List<FbGameElementController>();
        List<FbGameElementController> unreachableFBGames = new List<FbGameElementController>();

        // Rooms that are ready to enter come first and the rest follow, each group sorted by
        // ascending time_left.
        foreach (FbGameElementController activeGame in activeGames)
        {
            if (activeGame.isGameReadyToJump)
                notStartedFBGames.Add(activeGame);
            else
                unreachableFBGames.Add(activeGame);
        }

        if (notStartedFBGames.Count > 0)
            notStartedFBGames.Sort(delegate(FbGameElementController game1, FbGameElementController game2)
            {
                return game1.room.time_left.CompareTo(game2.room.time_left);
            });
        if (unreachableFBGames.Count > 0)
            unreachableFBGames.Sort(delegate(FbGameElementController game1, FbGameElementController game2)
            {
                return game1.room.time_left.CompareTo(game2.room.time_left);
            });

        // Sibling order sets the layout order: with two ready games and three others, the ready
        // ones get indices 0 and 1 and the others 2, 3 and 4.
        for (int i = 0; i < notStartedFBGames.Count; i++)
        {
            notStartedFBGames[i].transform.SetSiblingIndex(i);
        }

        for (int i = 0; i < unreachableFBGames.Count; i++)
        {
            unreachableFBGames[i].transform.SetSiblingIndex(i + notStartedFBGames.Count);
        }
    }

    private void EraseGamesGrid()
    {
        // Clearing the flag makes the next SetupFbGamesListPanel call rebuild the grid and replay
        // its fade-in.
        updatingGamesList = false;
        FbGameElementController[] activeGames = FindObjectsOfType<FbGameElementController>();

        foreach (FbGameElementController activeGame in activeGames)
        {
            Destroy(activeGame.gameObject);
        }
    }

    private void SetCancelButtonAction(UnityEngine.Events.UnityAction action)
    {
        // The previously stored handler is removed first so the handlers added here do not pile up
        // on the button.
        if (cancelButtonAction != null)
            cancelButton.onClick.RemoveListener(cancelButtonAction);

        cancelButton.onClick.AddListener(action);
        cancelButtonAction = action;
        // The hills controller receives the same action, so its cancel does the same thing.
        hillsController.cancelAction = action;

        // Registers this panel as an IBackAction with the back manager; GoBackToRivalryMenu
        // unregisters it.
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    private void GoBackToRivalryMenu()
    {
        rivalryCanvas.enabled = true;
        canvasAnimator.SetTrigger("FadeOut");

        // Fades out whichever one is visible, the no-games text or the grid, and clears the flag
        // so the next build starts fresh.
        if (noGamesActive == true)
        {
            noGamesActive = false;
            canvasAnimator.SetTrigger("NoActiveGamesTextFadeOut");
        }
        else
        {
            canvasAnimator.SetTrigger("GamesGridFadeOut");
        }

        if (audioController != null)
            audioController.Play("snd_button");
        mainMenuMapController.ShowTopBar();
        // Room data updates stop and the elements are destroyed, so returning to this panel
        // rebuilds the grid from the next room list.
        networkController.StopUpdateOfAllGameRoomsData();
        EraseGamesGrid();
        // Cancel stays disabled until EnableCancelButton is called, and the create button
        // component until EnableCreateButtonComponent.
        cancelButton.interactable = false;
        createButton.enabled = false;
        LastActiveMenu.Set(LastActiveMenu.Menu.FriendsRivalry);

        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    private void GoBackToGamesGrid()
    {
        // Leaves friend selection: the chooser slides out, the grid slides back in, creation comes
        // back, the start button is hidden, and invited friends and chosen hills are cleared.
        chooseFriendsAnimator.SetTrigger("MoveOut");
        canvasAnimator.SetTrigger("GamesGridMoveIn");
        createButton.gameObject.SetActive(true);
        createButton.interactable = true;
        startButton.interactable = false;
        startButton.gameObject.SetActive(false);
        friendsList.ResetInvitedFriendsList();
        hillsController.ClearHillsList();

        if (noGamesActive == true)
        {
            canvasAnimator.SetTrigger("NoActiveGamesTextFadeIn");
        }

        SetCancelButtonAction(GoBackToRivalryMenu);
    }

    public void ChangeBackButtonTarget()
    {
        // From now on cancel returns to the games grid instead of leaving for the rivalry menu.
        SetCancelButtonAction(GoBackToGamesGrid);
    }

    public void HideNoActiveGamesText()
    {
        if (noGamesActive)
        {
            // The pending fade-in trigger is reset so it cannot fire after the fade-out.
            canvasAnimator.ResetTrigger("NoActiveGamesTextFadeIn");
            canvasAnimator.SetTrigger("NoActiveGamesTextFadeOut");
        }
    }

    public void DisableLowerCanvas()
    {
        rivalryCanvas.enabled = false;
    }

    public void OnStartNewFBGame()
    {
        // The game starts at once if a loot box slot is free or the warning has already been
        // shown; otherwise the warning pops up once, and its play button starts the game.
        if (lootBoxesManager.CanAddLootBoxToInventory() || userPreferences.playerData.noFreeLootBoxMessageShown)
        {
            StartNewFBGame();
        }
        else
        {
            // Skips showing the warning when a copy of it is already open.
            if (FindObjectOfType<NoFreeLootBoxSlotsMessage>() == null)
            {
                userPreferences.playerData.noFreeLootBoxMessageShown = true;
                GameObject messageResource =
                    Resources.Load<GameObject>("LootBoxes/PopUps/NoFreeLootBoxSlotsMessage");
                GameObject messageObj = Instantiate<GameObject>(messageResource);
                messageObj.GetComponent<NoFreeLootBoxSlotsMessage>().SetActionOnPlayButtonClick(StartNewFBGame);
                startButton.interactable = true;
            }
        }
    }

    private void StartNewFBGame()
    {
        Debug.Log("próba startu");
        // Hill IDs come back as strings and are parsed with int.Parse, which throws on non-numeric
        // text.
        List<int> selectedHillsIDs = hillsController.GetHillsID().Select(int.Parse).ToList();
        foreach (var hillsId in selectedHillsIDs)
        {
            Debug.Log("fb hill id: " + hillsId);
        }
        
        List<string> invitedFriendsIDs = friendsList.GetInvitedFriends();
        foreach (string ID in invitedFriendsIDs)
        {
            Debug.Log("invited friend ID: " + ID);
        }

        // A request is sent only with at least one hill and one invited friend; otherwise nothing
        // happens.
        if (selectedHillsIDs.Count > 0 && invitedFriendsIDs.Count > 0)
        {
            Debug.Log("start fbgame");
            networkController.CreateFriendsGameRequest(invitedFriendsIDs, selectedHillsIDs);
        }
    }

    public Button GetCancelButton()
    {
        return cancelButton;
    }

    public void EnableCreateButton()
    {

        if (!createGameButtonBlocked)
        {
            createButton.interactable = true;
        }
    }

    public void DisableCreateButton()
    {
        createButton.interactable = false;
    }

    public void EnableCancelButton()
    {
        // Registers for the back action again after GoBackToRivalryMenu unregistered it.
        Singleton<Globals>.instance.backManager.RegisterObject(this);
        cancelButton.interactable = true;
    }

    public void EnableCreateButtonComponent()
    {
        createButton.enabled = true;
    }
}
