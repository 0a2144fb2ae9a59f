/*
 * Runs the rivalry menu that starts hot-seat, quick, Facebook, tournament and ranking modes. Quick
 * and Facebook games pass a login chain: Google Play sign-in, then a game server login through
 * ServerCommunication whose result arrives in OnLoginResponse, and for Facebook a Facebook login
 * whose id is then bound to the user. Before a direct server login the pressed button goes into
 * pressedButtonType, so OnServerLoginSuccess can continue that action. FadeIn and PanelMotionTween
 * slide the top panel in from an offset start.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class RivalryController : MonoBehaviour, IServerResponse{
    public float TimeFadeIn;
    public float TimeFadeOut;

    private UserPreferences userPreferences;
    private Globals globals;
    private GameObject UI_FbGame;
    private GameObject rivarlyBackground;
    private Image blockInputPanel;
    private LoadingCanvasController loadingCanvasController;
	private ServerCommunication serverCommunication;
	private FacebookController facebookController;
	private MainMenuMapController mainMenuMapController;
	private Animator anim;
	/// <summary>
	/// Button whose action continues after server login; only the branches that start server login
	/// directly assign it.
	/// </summary>
	private RivalryButton pressedButtonType;
	private LootBoxesManager lootBoxesManager;
	private Transform panelTransform;
	/// <summary>
	/// Start and end anchored positions of the top panel: the end is its layout position read in
	/// Start, the start is that plus UnifiedPanelAnimation.GetMotionValues().
	/// </summary>
	private Vector3 initialPanelPosition;
	private Vector3 finalPanelPosition;
	/// <summary>
	/// False while a FadeIn slide runs; set true in Start, when PanelMotionTween reaches 1 and in
	/// FadeOut.
	/// </summary>
	private bool animationEnded;

    // Use this for initialization
    void Start () {
		this.UI_FbGame = GameObject.Find("UI_FbGame");
		this.anim = GameObject.Find("UI_Canvas_Overlay").GetComponent<Animator>();
		this.mainMenuMapController = FindObjectOfType<MainMenuMapController>();
		this.serverCommunication = GetComponent<ServerCommunication>();
        this.userPreferences = FindObjectOfType<UserPreferences>();
        this.globals = FindObjectOfType<Globals>();
        this.loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        this.rivarlyBackground = GameObject.Find("Rivalry_Background");
        this.blockInputPanel = GameObject.Find("Rivalry_BlockInputPanel").GetComponent<Image>();
        this.facebookController = FindObjectOfType<FacebookController>();
		this.lootBoxesManager = FindObjectOfType<LootBoxesManager>();
		this.panelTransform = transform.FindDeepChild("rivalry_top_panel");
		this.finalPanelPosition = this.panelTransform.GetComponent<RectTransform>().anchoredPosition;
		this.initialPanelPosition = this.finalPanelPosition + UnifiedPanelAnimation.GetMotionValues();
		this.animationEnded = true;
    }

    /// <summary>
    /// Disables the tournaments button and gives each child Image the grayscale material so the
    /// whole button looks inactive.
    /// </summary>
    private void BlockTournament() {
        Material grayscale = Resources.Load<Material>("Materials/UIGrayScale");
        Transform buttonTransform = transform.FindDeepChild("button_tournaments");
        buttonTransform.GetComponent<Button>().interactable = false;
        foreach(Image image in buttonTransform.GetComponentsInChildren<Image>()) {
            image.material = grayscale;
        }
    }

    private void BlockFacebookIfNotPolishLanguage() {
        // Same greying as BlockTournament, applied to the Facebook button unless the device
        // language is Polish.
        if (GameLanguage.GetSystemLanguageForDevice() != SystemLanguage.Polish) {
            Material grayscale = Resources.Load<Material>("Materials/UIGrayScale");
            Transform buttonTransform = transform.FindDeepChild("button_fb_game");
            buttonTransform.GetComponent<Button>().interactable = false;
            foreach(Image image in buttonTransform.GetComponentsInChildren<Image>()) {
                image.material = grayscale;
            }
        }
    }

    public void onClickHotSeat() {
		//open UI
        GameObject.FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
        Object obj = Instantiate(Resources.Load("UI/UI_HotSeat"));
        GameObject obj2 = obj as GameObject;
        // The hot-seat screen is initialised before its canvas is enabled and faded in; the map
        // top bar is hidden meanwhile.
        obj2.GetComponent<HotSeatController>().init();
        obj2.GetComponent<Canvas>().enabled = true;
        obj2.GetComponent<Animator>().SetTrigger("FadeIn");
        this.mainMenuMapController.HideTopBar();
        LastActiveMenu.Set(LastActiveMenu.Menu.HotSeat);
	}
    
    public void OnClickQuickGame() {
		GameObject.FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
        // Starts at once if a loot box slot is free or the no-free-slot warning was already shown;
        // otherwise opens that warning once, with QuickGameStart as its play action.
        if (lootBoxesManager.CanAddLootBoxToInventory() || userPreferences.playerData.noFreeLootBoxMessageShown) {
            QuickGameStart();
        } else if (FindObjectOfType<NoFreeLootBoxSlotsMessage>() == null) {
            userPreferences.playerData.noFreeLootBoxMessageShown = true;
            var prefab = Resources.Load<GameObject>("LootBoxes/PopUps/NoFreeLootBoxSlotsMessage");
            var instance = Instantiate(prefab);
            instance.GetComponent<NoFreeLootBoxSlotsMessage>().SetActionOnPlayButtonClick(QuickGameStart);
        }
    }

    private void QuickGameStart() {
        // Checks Google Play sign-in, then the server session, then opens the menu. After
        // Authenticate succeeds, SignInCallback starts server login with the pressedButtonType
        // already stored.
        if (!this.globals.googlePlayLoggedIn) {
            Debug.Log("NOT LOGGED IN GOOGLE PLAY"); 
            Social.localUser.Authenticate(SignInCallback);
        } else if (!this.globals.ServerLoggedIn) {
            this.pressedButtonType = RivalryButton.QuickGame; 
            // Reuses the Play Games success path to store the user id and start server login,
            // answered in OnLoginResponse.
            this.OnPlayGamesLoginSuccess();
        } else {
            ShowQuickGameMenu();
        }
    }

    public void OnClickFbGame() {
        // Four stages in order: Google Play sign-in, server session, Facebook login, then the
        // Facebook games menu.
        if (!this.globals.googlePlayLoggedIn) {
            Debug.Log("NOT LOGGED IN GOOGLE PLAY"); 
            Social.localUser.Authenticate(SignInCallback);
        } else if (!this.globals.ServerLoggedIn) {
            this.pressedButtonType = RivalryButton.FacebookGame;
            this.OnPlayGamesLoginSuccess();
        } else if (!this.facebookController.IsUserLoggedIn()) {
            LoginToFacebook();
        } else {
            ShowFacebookGamesMenu();
        }
    }

    public void OnOnlineTournamentsPressed() {
        Instantiate(Resources.Load("OnlineTournaments/OnlineTournamentCanvas"));
        Singleton<AudioController>.instance.Play("snd_button", null, false, false);
        LastActiveMenu.Set(LastActiveMenu.Menu.OnlineTournaments);
    }

    public void OnRankingPressed() {
        Instantiate(Resources.Load("BestPlayersRanking/BestPlayersRankingsPanel"));
        Singleton<AudioController>.instance.Play("snd_button", null, false, false);
        AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.RankingOpened);
    }

	public void OnClickOnePhoneGame(GameObject screenshotObject) {
		Singleton<AudioController>.instance.Play("snd_button", null, false, false);
	}

	protected void ShowFacebookGamesMenu() {
        // Requests the friend list and starts room data updates as the Facebook canvas is enabled
        // and faded in.
        facebookController.GetFriends();
        GameObject.FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
		this.UI_FbGame.GetComponent<Canvas>().enabled = true;
		this.UI_FbGame.GetComponent<Animator>().SetTrigger("FadeIn");
		this.UI_FbGame.GetComponent<FriendsGameControllerNetwork>().StartUpdateOfAllGameRoomsData();
		this.UI_FbGame.GetComponent<FbGameCanvasController>().EnableCancelButton();
        this.mainMenuMapController.HideTopBar();
        LastActiveMenu.Set(LastActiveMenu.Menu.Facebook);
	}

    protected void ShowQuickGameMenu() {
        // Each call spawns a new quick-game canvas, initialises its FastGameController and
        // immediately sends the find-game request.
        GameObject instantiatedObject = Instantiate(Resources.Load("QuickGame/QuickGameCanvas")) as GameObject;
        instantiatedObject.GetComponent<FastGameController>().InitializeScript();
        instantiatedObject.GetComponent<FastGameController>().SendFindGameRequest();
        this.mainMenuMapController.HideTopBar();
    }

	public void endAnimation()
	{
		this.GetComponent<Canvas>().enabled = false;
	}

	public void OnDisapearAnimation(){
		GameObject obj = GameObject.Find("UI_Canvas_Map");
		// Shows the map canvas again when this menu disappears; nothing happens if no
		// UI_Canvas_Map object exists.
		if (obj != null)
		{
			obj.GetComponent<Canvas>().enabled = true;
		}
	}

	public void OnApear(){
		GameObject obj = GameObject.Find("UI_Canvas_Map");

		if (obj != null)
		{
			obj.GetComponent<Canvas>().enabled = false;
		}
	}

	public void SignInCallback(bool success) {
		// A failed sign-in is dropped; the player can press the button again.
		if (success) OnPlayGamesLoginSuccess();
	}

    protected void OnPlayGamesLoginSuccess() {
        // Only an empty player name is replaced by the Google Play name; a chosen name stays.
        if (this.userPreferences.playerData.playerName == string.Empty) {
            this.userPreferences.playerData.playerName = Social.localUser.userName;
        }
        
        // The Google Play id is formatted into the stored user id and saved before server login
        // begins.
        this.userPreferences.playerData.userId = StringFormater.FormatStringToId(Social.localUser.id);
        this.userPreferences.Save(false);
        this.globals.googlePlayLoggedIn = true;
        // Makes this controller the receiver, so the login result reaches OnLoginResponse.
        this.serverCommunication.serverResponse = this;
        this.serverCommunication.LoginUser();
        // Blocks menu input by catching raycasts until OnLoginResponse clears it for whatever
        // result arrives.
        if (this.blockInputPanel != null) {
            this.blockInputPanel.raycastTarget = true;
        }
    }

    protected void LoginToFacebook() {
        this.facebookController.LogInUser(OnFacebookLoginResponse);
    }

    protected void OnFacebookLoginResponse(bool loginResult) {
        if (loginResult) {
            OnFacebookLoginSuccess();
        } else {
            OnFacebookLoginError();
        }
    }

    protected void OnFacebookLoginSuccess() {
        BindFacebookIdWithUser();
        ShowFacebookGamesMenu();
        this.serverCommunication.RegisterPushNotification();
    }

    protected void OnFacebookLoginError() {
        Debug.Log("On Facebook login error");
       
    }

    protected void BindFacebookIdWithUser() {
        NetworkSaveFacebookId networkSaveFacebookId = CreateSaveFacebookIdData();
        HttpRequest request =  CreateSaveFacebookIdRequest(networkSaveFacebookId);
        HttpNetworkManager.instance.HttpRequest(request);
    }

    protected NetworkSaveFacebookId CreateSaveFacebookIdData() {
        NetworkSaveFacebookId networkSaveFacebookId = new NetworkSaveFacebookId();
        // Payload combines the saved user id, the platform flag from Globals and the Facebook user
        // id.
        networkSaveFacebookId.user_id = userPreferences.playerData.userId;
        networkSaveFacebookId.ios = globals.ios;
        networkSaveFacebookId.facebook_id = facebookController.GetUserId();

        return networkSaveFacebookId;
    }

    protected HttpRequest CreateSaveFacebookIdRequest(NetworkSaveFacebookId saveFacebookIdData) {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.SetFacebookId;
        request.sender = null;
        request.data = JsonUtility.ToJson(saveFacebookIdData);

        return request;
    }

    public void OnLoginResponse(LOGIN_RESPONSE response) {
        // Unblocks input first, so error outcomes also leave the menu usable.
        if (this.blockInputPanel != null) {
            this.blockInputPanel.raycastTarget = false;
        }

        if (response == LOGIN_RESPONSE.USER_NOT_EXISTS) {
            // A player unknown to the server is sent through the loading screen to avatar and
            // nickname creation.
            this.loadingCanvasController.StartLoadingCanvasAnimation("SelectAvatarAndNicknameScene");
        } else if (response == LOGIN_RESPONSE.HTTP_ERROR) {
            GameObject instantiatedObject = Instantiate(Resources.Load("UI/UI_ServerProblemPanel")) as GameObject;
        } else if (response == LOGIN_RESPONSE.NETWORK_ERROR) {
            GameObject instantiatedObject = Instantiate(Resources.Load("UI/UI_NoInternetPanel")) as GameObject;
        } else if (response == LOGIN_RESPONSE.SUCCESS) {
            this.OnServerLoginSuccess();
        }
    }

    public void OnServerLoginSuccess() {
        // Only QuickGame and FacebookGame continue; any other stored value leaves the player on
        // this menu.
        switch (this.pressedButtonType) {
            case RivalryButton.QuickGame: {
                this.ShowQuickGameMenu();
                break;
            }
            case RivalryButton.FacebookGame: {
                this.LoginToFacebook();
                break;
            }
        }
    }

    public void OnRegisterResponse (REGISTER_RESPONSE response) {}
    public void OnUsernameChangeResponse (NEW_USERNAME_RESPONSE response) {}

	public void FadeIn(MainMenuOverlayController mainMenuOverlayController){
        // Shows the canvas fully transparent, places the panel, then starts the shared slide and
        // the panel-switching fade; animationRunning is cleared immediately, not when the slide
        // ends.
        this.animationEnded = false;
        GetComponent<Canvas>().enabled = true;
		GetComponent<CanvasGroup>().alpha = 0;
        PanelMotionTween(0);
        UnifiedPanelAnimation.StartMotion(this.gameObject);
		IEnumerator coroutine = GetComponentInChildren<RivalaryPanelSwitching>().FadeInAnimation(0);
		StartCoroutine(coroutine);
		mainMenuOverlayController.animationRunning = false;
	}

	public void FadeOut(){
        // Ends any running slide, so IsAnimationEnded reports true once the canvas is hidden.
        this.animationEnded = true;
		GetComponent<Canvas>().enabled = false;
	}
    
    private void PanelMotionTween(float value) {
        // value goes to CalculateMotion with the start and end positions, and FadeIn passes 0
        // before the motion starts. Any value above 0 makes the panel opaque, and 1 or more ends
        // the animation.
        this.panelTransform.GetComponent<RectTransform>().anchoredPosition = UnifiedPanelAnimation.CalculateMotion(
            this.initialPanelPosition,
            this.finalPanelPosition,
            value
        );
        if (value > 0) {
            GetComponent<CanvasGroup>().alpha = 1;
        }
        if (value >= 1) {
            this.animationEnded = true;
        }
    }

    public bool IsAnimationEnded() {
        return this.animationEnded;
    }
}
