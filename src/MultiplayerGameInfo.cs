/*
 * Runs the client side of a networked room game. It seeds the player list from the room data,
 * reports each local jump to the server and polls the room state every two seconds, then copies
 * remote players' moves into playersData and drives the between-round summary screen. round_id
 * counts the local player's jumps, and when the server's current_round reaches it, the next series
 * or next hill is started. Round parity matters throughout: an even current_round is the first
 * jump on a hill, and an odd one is the second, whose scores are summed. The showed* flags let
 * each summary step run once until ResetFlags clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


/// <summary>
/// Local players are the playersData entries with a unique_id of zero or more; addOtherPlayers
/// gives remote players -1, -2 and so on, and several methods tell them apart by that sign alone.
/// </summary>
public class GameInfoMultiplayer : GameInfo, INetworkReciver
{
    /// <summary>
    /// round_id starts at the room's current_round and goes up after each jump result is sent, so
    /// it names the round the local player will jump next.
    /// </summary>
    protected int room_id;
    protected int round_id;
    /// <summary>
    /// Holds the last move sent, so a resend can repeat exactly the same payload.
    /// </summary>
    protected NetworkSetNewMove cachedMove;
    protected GameObject UI_SeriesSummary;
    protected GameObject UI_SeriesSummaryNextButton;
    protected GameObject backToMenu;
    protected Animator UI_SeriesSummaryAnimator;
    protected SummaryScreenInGameControllerFastGame summaryScreenInGameController;
    protected Text MultiPlayerText;
    protected Text MultiPlayerTimer;
    protected TimerMultiplayer timerMultiplayer;
    protected LanguageController lang;
    /// <summary>
    /// Each showed* flag lets one step of the summary flow run once; ResetFlags clears all of them
    /// when a new round or hill begins.
    /// </summary>
    protected bool showedGeneralClassification;
    protected bool showedMultiPlayerWaitForOthersText;
    protected bool showedMultiPlayerNextRoundText;
    protected bool showedMultiPlayerGeneralClassificationText;
    protected bool showedMultiPlayerNextHillText;
    /// <summary>
    /// Holds the timer entry from the latest addTextToUpdate call; UpdateTextUI reads its
    /// actualTime and corrects it against the server's time_left.
    /// </summary>
    protected TimerMultiplayerData timerData;
    /// <summary>
    /// Keeps the room data as passed in; currentRoomData below is replaced by every successful
    /// poll.
    /// </summary>
    public NetworkGameRoomData orginalgameRoomData;
	protected NetworkGameRoomData currentRoomData;
	/// <summary>
	/// Sets the seconds that CheckRoomState waits between room-state requests.
	/// </summary>
	private float checkRoomDataInterval=2f;
	protected float time_between_rounds;
	protected float time_between_series;
    /// <summary>
    /// Set by the first failed room-state response; after that OnMessageReceived drops every
    /// response.
    /// </summary>
    private bool isNetworkProblem;
	protected HttpRequestType getRoomState;
	protected HttpRequestType setNewData;

	/// <summary>
	/// Meant for subclasses, which must call Init themselves, since only the request types are set
	/// here.
	/// </summary>
	protected GameInfoMultiplayer()
    {
        SetHttpRequestTypes();
    }

    public GameInfoMultiplayer(GameType gameType,List<string> hillsId, List<string> localHumanPlayerNames, NetworkGameRoomData gameRoom)
    {
        SetHttpRequestTypes();
        Init(gameType, hillsId, localHumanPlayerNames, gameRoom);

    }

    /// <summary>
    /// Both constructors call this before Init. As a virtual call made inside a constructor, a
    /// subclass override runs before that subclass's own constructor body.
    /// </summary>
    protected virtual void SetHttpRequestTypes()
    {
        getRoomState = HttpRequestType.GetRoomState;
        setNewData = HttpRequestType.SetNewData;
    }


    /// <summary>
    /// Order matters here. currentHill is set before loadHillData, and local players are added
    /// before addOtherPlayers, which skips any room user whose name is already in playersData, so
    /// local users are not listed twice.
    /// </summary>
    protected virtual void Init(GameType gameType, List<string> hillsId, List<string> localHumanPlayerNames, NetworkGameRoomData gameRoom)
    {
		room_id = gameRoom.room_id;
		round_id=gameRoom.current_round;
        this.gameType = gameType;
        orginalgameRoomData = gameRoom;
		this.time_between_rounds = gameRoom.time_between_rounds;
		this.time_between_series = gameRoom.time_between_series;

		currentRoomData = gameRoom;
		recordsManager = Singleton<RecordsManagerNew>.instance;
        // roundType is set here only for FAST_GAME; other game types keep whatever value it
        // already had.
        if (this.gameType == GameType.FAST_GAME)
        {
            roundType = RoundType.SERIES1;
        }
        this.hillsId = hillsId;
        globals = GameObject.FindObjectOfType<Globals>();
        userPreferences = GameObject.FindObjectOfType<UserPreferences>();
        currentHill = gameRoom.current_hill_index;
        loadHillData();
		humanPlayerNames = localHumanPlayerNames;
        addHumanPlayers();
		addOtherPlayers(gameRoom);
    }

    /// <summary>
    /// Zeroes both distances and the score of every player, local and remote.
    /// </summary>
    public void clearScoreAndDistance()
    {
        for (int i = 0; i < playersData.Count; i++)
        {
            playersData[i].dist1 = 0;
            playersData[i].dist2 = 0;
            playersData[i].score = 0;
        }
    }

	/// <summary>
	/// Adds one PlayerScore per room user not yet present by name. The search also covers entries
	/// added earlier in this loop, so a name repeated in users is added only once. For example, two
	/// new users get unique_id -1 and -2.
	/// </summary>
	protected void addOtherPlayers(NetworkGameRoomData gameRoom)
    {
		int unique_id = -1;
		for (int i = 0; i < gameRoom.users.Count; i++)
        {
	        int index = -1;
			for (int j = 0; j < playersData.Count; j++)
			{
				if (gameRoom.users[i].name == playersData[j].playerName)
				{
					index = j;
					break;
				}
			}
            if (index == -1)
            {
				NetworkUser u = gameRoom.users[i];
                float dist1 = 0;
                float dist2 = 0;
                float score = 0;
                string path = string.Empty;
                Globals.GENDER gender = Globals.GENDER.MALE;
				// gender 0 picks the male helmet sprite and any other value picks the female one,
				// so head 3 with gender 1 gives "shop_helmet_3_female".
				if (u.gender == 0)
                {
					path = "shop_helmet_" + u.avatar.head + "_male";
                }
                else
                {
					path = "shop_helmet_" + u.avatar.head + "_female";
                    gender = Globals.GENDER.FEMALE;
                }
                // The constructor is always given MALE; the real gender is assigned a few lines
                // below.
                PlayerScore playerScore = new PlayerScore(
                    u.name, path, dist1, dist2, score, 0, 0, 0, 0,Globals.GENDER.MALE);
                playerScore.unique_id = unique_id;
				playerScore.gender = gender;
				playerScore.helmetID = u.avatar.head;
				playerScore.suitID = u.avatar.torso;
				playerScore.skisID = u.avatar.foot;
                unique_id--;
                playersData.Add(playerScore);
            }
        }
    }


	/// <summary>
	/// Asks the server for the room's state. The reply comes back through OnMessageReceived because
	/// sender is this object.
	/// </summary>
	public virtual void SendGetRoomStateRequest()
    {
        HttpRequest httpRequest = new HttpRequest();
		httpRequest.requestType = this.getRoomState;
        httpRequest.sender = this;
        NetworkGetRoomData someData = new NetworkGetRoomData();
        someData.room_id = room_id;
        someData.user_id = userPreferences.playerData.userId;
        someData.ios = globals.ios;
        httpRequest.data = JsonUtility.ToJson(someData);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }
	/// <summary>
	/// The move is built with the current round_id before round_id goes up. A jump sent in round 2
	/// reports roundId 2 and leaves round_id at 3, which checkIfNextRoundOrHillBegin later compares
	/// with the server's current_round.
	/// </summary>
	public void SendJumpResultRequest(float distance,float score)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = setNewData;
        httpRequest.sender = this;
        CreateCachedMove(distance,score);
        httpRequest.data = JsonUtility.ToJson(cachedMove);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
		round_id++;
        if(jumperController == null)
        {
            Debug.Log("In Set Human Score Jumper Controller null");
            jumperController = GameObject.FindObjectOfType<JumperController>();
        }
        // A fall never counts as a local record; preferences are saved only when setNewLocalRecord
        // reports a new record.
        if (jumperController.landType != LandType.FallDown && recordsManager.setNewLocalRecord(hillId, distance))
        {
            userPreferences.Save();
        }

    }

    /// <summary>
    /// int.Parse throws a FormatException if hillId is not an integer string. CreateSecureString is
    /// called last so that it sees every field already set.
    /// </summary>
    protected virtual void CreateCachedMove(float distance, float score)
    {
	    cachedMove = new NetworkSetNewMove();
	    cachedMove.move.distance=distance;
		cachedMove.move.Score=score;
		cachedMove.move.roundId=round_id;
		cachedMove.move.hillId=int.Parse(hillId);
		cachedMove.room_id=room_id;
		cachedMove.user_id=userPreferences.playerData.userId;
		cachedMove.ios=globals.ios;
		cachedMove.CreateSecureString();
    }

	/// <summary>
	/// Has no exit of its own: it sends a request and waits checkRoomDataInterval seconds, over and
	/// over, until whoever started the coroutine stops it.
	/// </summary>
	public IEnumerator CheckRoomState()
    {
        while (true)
        {
            SendGetRoomStateRequest();
			yield return new WaitForSeconds(checkRoomDataInterval);
        }
    }

	/// <summary>
	/// Only room-state responses are handled here. The first error shows the connection pop-up and
	/// sets isNetworkProblem, which mutes all later responses, so this path shows the pop-up at
	/// most once.
	/// </summary>
	public void OnMessageReceived(HttpResponse response)
    {
        if (!isNetworkProblem)
        {
            if (response.requestType== getRoomState )
            {
                if (response.IsError())
                {
                    onMessageError(response);
                    isNetworkProblem = true;
                }
                else
                {
                    onMessageOk(response);
                }
            }
        }
    }

    private void onMessageOk(HttpResponse response)
    {
		if(response.requestType == getRoomState)
			{
				
				onMessageOkGetRoomState(response);
			}
        if (response.requestType ==setNewData )
        {
            onMessageOkSendJumpResult(response);
        }
    }

    private void onMessageError(HttpResponse response)
    {
		
        if (response.IsError())
        {
            GameObject.FindObjectOfType<NetworkGameRoomController>().GenerateConnectionErrorPopUp(response.result);
        }
    }

    /// <summary>
    /// Resends cachedMove unchanged, so the retry carries the same roundId, distance and secure
    /// string as the first attempt.
    /// </summary>
    private void onMessageErrorSendJumpResult(HttpResponse response)
    {

        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = setNewData ;
        httpRequest.sender = this;
        httpRequest.data = JsonUtility.ToJson(cachedMove);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }

    private void onMessageErrorGetRoomState(HttpResponse response)
    {
        
    }

    private void onMessageOkSendJumpResult(HttpResponse response)
    {
        Debug.Log("Serwer otrzymal poprawnie wysłany ruch");
    }

    /// <summary>
    /// Virtual so that subclasses can parse a different response shape.
    /// </summary>
    protected virtual NetworkGameRoomData createRoomDataFromResponse(HttpResponse response)
    {
        return JsonUtility.FromJson<NetworkGameRoomData>(response.data);
    }

	/// <summary>
	/// Handles each poll: it stores the new room data, finds the summary screen's parts lazily and
	/// copies the remote players' moves. Only while the summary screen is showing does it update
	/// texts and move on to a new round, the general classification or a round summary.
	/// </summary>
	protected virtual void onMessageOkGetRoomState(HttpResponse response)
    {
		NetworkGameRoomData newGameRoom = createRoomDataFromResponse(response);
        currentRoomData = newGameRoom;

        this.time_between_rounds = newGameRoom.time_between_rounds;
        this.time_between_series = newGameRoom.time_between_series;

        bool isShowed = false;
		bool data_changed=false;


        if (UI_SeriesSummary == null)
        {
            UI_SeriesSummary = GameObject.Find("UI_SeriesSummary(Clone)");
        }
        if (UI_SeriesSummary != null)
        {
            if (UI_SeriesSummaryAnimator == null)
            {
                UI_SeriesSummaryAnimator = UI_SeriesSummary.GetComponent<Animator>();
            }
            if (summaryScreenInGameController == null)
            {
                summaryScreenInGameController = GameObject.FindObjectOfType<SummaryScreenInGameControllerFastGame>();
            }
            if (MultiPlayerText == null)
            {
                MultiPlayerText = UI_SeriesSummary.transform.FindDeepChild("MultiPlayerText").GetComponent<Text>();
                MultiPlayerText.enabled = true;
            }
            if (MultiPlayerTimer == null)
            {
                MultiPlayerTimer = UI_SeriesSummary.transform.FindDeepChild("MultiPlayerTimer").GetComponent<Text>();
                MultiPlayerTimer.enabled = true;
            }
            if (UI_SeriesSummaryNextButton == null)
            {
                UI_SeriesSummaryNextButton = UI_SeriesSummary.transform.FindDeepChild("Proceed").gameObject;
            }
            if (backToMenu == null) {
                backToMenu = UI_SeriesSummary.transform.FindDeepChild("BackToMenu").gameObject;
            }
            // On the last hill during an odd round, the BackToMenu button is disabled and its
            // images and text are hidden.
            if ((newGameRoom.current_round % 2 != 0) && getCurrentMap() == getMaxMaps() && backToMenu!=null){
                backToMenu.GetComponent<Button>().enabled = false;
                var children = backToMenu.GetComponentsInChildren<Image>();
                foreach(Image im in children)
                {
                    im.enabled = false;
                }
                backToMenu.GetComponentInChildren<Text>().enabled = false;
            }

        }

        if (UI_SeriesSummaryAnimator != null && summaryScreenInGameController != null)
        {
            // The summary counts as shown only while layer 0 of its Animator is in the FadeIn
            // state; otherwise no text, timer or round change is handled in this poll.
            if (UI_SeriesSummaryAnimator.GetCurrentAnimatorStateInfo(0).IsName("FadeIn"))
            {
                isShowed = true;
            }
        }
        // Only remote entries (negative unique_id) are refreshed from the server; data_changed
        // becomes true if any of their distances moved.
        for (int i = 0; i < newGameRoom.users.Count; i++)
        {
            for (int j = 0; j < playersData.Count; j++)
            {
                if (newGameRoom.users[i].name == playersData[j].playerName && playersData[j].unique_id<0)
                {
                    bool tmp = UpdatePlayerData(newGameRoom.users[i], playersData[j] , newGameRoom);
                    if (tmp)
                    {
                        data_changed = true;
                    }
                    break;
                }
            }
        }
        if (isShowed)
        {
            UpdateTextUI(newGameRoom);

            // newGameRoom is the same object as currentRoomData, so this write changes both. With
            // time_between_series 20, time_left becomes actualTime + 10 (truncated to int), so the
            // test below against 20/2+1 = 11 passes only once the local timer is at 1 or less.
            if (newGameRoom.game_state ==4 && showedMultiPlayerGeneralClassificationText)
            {
                newGameRoom.time_left = (int)(timerData.actualTime + time_between_series / 2);
            }

            // If a new round or hill has begun, nothing else in this poll runs.
            if (!checkIfNextRoundOrHillBegin(newGameRoom))
            {
                if (newGameRoom.game_state == 2|| newGameRoom.game_state == 4)
                {
                    // Otherwise the general classification opens on an odd round once time_left
                    // falls to half the series pause plus one second, for example 11 s or less for
                    // a 20 s pause.
                    if (newGameRoom.time_left <= time_between_series / 2+1 && (newGameRoom.current_round % 2 != 0) && !showedGeneralClassification)
                    {
                        showedGeneralClassification = true;
                        UpdateSeriesSummaryGeneralClassification(newGameRoom);
                    }
                }
                // The round summary is redrawn only when a remote distance changed and the general
                // classification has not already replaced it.
                if (!showedGeneralClassification)
                {
                    if ( data_changed)
                    {
						UpdateSeriesSummaryRound(newGameRoom);
                    }
                }
            }

        }
		Debug.Log("current_round="+newGameRoom.current_round+" game_state="+newGameRoom.game_state+" time_left="+newGameRoom.time_left);
    }

	/// <summary>
	/// round_id equals the server's current_round once the server moves past the round the local
	/// player jumped. After jumping round 2, round_id is 3: when the server reports round 3, the
	/// second jump on the same hill starts, while round 4 moves on to the next hill. State 4 never
	/// starts a new round.
	/// </summary>
	protected virtual bool checkIfNextRoundOrHillBegin(NetworkGameRoomData gameRoom)
    {
		if(round_id == gameRoom.current_round && gameRoom.game_state !=4)
        {
            ResetFlags();
			if (gameRoom.current_round % 2 == 0)
            {
                Debug.Log("Kolejna skocznia -> nastepna runda");
                summaryScreenInGameController.OnClickNextHill();
            }
            else
            {
                Debug.Log("kolejna runda sie zaczeła");
                summaryScreenInGameController.OnClickButtonRestartScene();
                GameObject.FindObjectOfType<NetworkGameRoomController>().StartCounterToDisqualification();
            }
			return true;
        }
		return false;
    }

    /// <summary>
    /// This also blanks both texts, so MultiPlayerText and MultiPlayerTimer must already have been
    /// found.
    /// </summary>
    protected void ResetFlags()
    {
        showedMultiPlayerWaitForOthersText = false;
        showedMultiPlayerNextRoundText = false;
        showedMultiPlayerGeneralClassificationText = false;
        showedMultiPlayerNextHillText = false;
        MultiPlayerText.text = string.Empty;
        MultiPlayerTimer.text = string.Empty;
        showedGeneralClassification = false;
    }

	/// <summary>
	/// Adds at most one new timed text per stage, keeps the timer close to the server's time_left,
	/// and finally prepares the end-of-game button.
	/// </summary>
	protected virtual void UpdateTextUI(NetworkGameRoomData gameRoom)
    {
        if (timerMultiplayer == null)
        {
            timerMultiplayer = GameObject.FindObjectOfType<TimerMultiplayer>();
        }
        if (lang == null)
        {
            lang = GameObject.FindObjectOfType<LanguageController>();
        }

        
		if (gameRoom.game_state == 3 && !showedMultiPlayerWaitForOthersText)
        {
            showedMultiPlayerWaitForOthersText = true;
			timerData = timerMultiplayer.addTextToUpdate(MultiPlayerText, MultiPlayerTimer, lang.GetLocalizedString("MultiPlayerWaitForOthers"), gameRoom.time_left, lang.GetLocalizedString("MultiPlayerSeconds"));
            
        }
        // In state 2, an even current_round shows the next-round countdown; odd rounds take the
        // general classification branch below.
        if (gameRoom.game_state == 2 && gameRoom.current_round % 2 == 0 && !showedMultiPlayerNextRoundText)
        {
            showedMultiPlayerNextRoundText = true;
			timerData = timerMultiplayer.addTextToUpdate(MultiPlayerText, MultiPlayerTimer, lang.GetLocalizedString("MultiPlayerNextRound") + " ", gameRoom.time_left, lang.GetLocalizedString("MultiPlayerSeconds"));
        }
		if (gameRoom.game_state == 2 || gameRoom.game_state == 4)
        {
			if ((gameRoom.current_round % 2 != 0) && !showedMultiPlayerGeneralClassificationText)
            {
                // The classification countdown leaves out the pause between rounds: time_left 25
                // with time_between_rounds 10 shows 15 seconds. In state 4 both are forced to 0,
                // which also writes into gameRoom. Negative results are clamped to 0.
                float timeBeetweenRound = time_between_rounds;
                if (gameRoom.game_state == 4)
                {
                    gameRoom.time_left = 0;
                    timeBeetweenRound = 0;
                }
                showedMultiPlayerGeneralClassificationText = true;
                float timeLeft = gameRoom.time_left - timeBeetweenRound;
                if (timeLeft <= 0.0f)
                {
                    timeLeft = 0.0f;
                }
                timerData = timerMultiplayer.addTextToUpdate(MultiPlayerText, MultiPlayerTimer, lang.GetLocalizedString("MultiPlayerGeneralClassification"), timeLeft, lang.GetLocalizedString("MultiPlayerSeconds"));
                
            }
        }
		if (gameRoom.game_state == 2 || gameRoom.game_state == 4)
        {
			// Once the classification countdown reaches 1 second or less, the flag is set either
			// way. The next-hill countdown and the classification screen appear only when hills
			// remain.
			if ((gameRoom.current_round % 2 != 0) && showedMultiPlayerGeneralClassificationText && !showedMultiPlayerNextHillText && timerData.actualTime <= 1)
            {

                showedMultiPlayerNextHillText = true;
                if (getCurrentMap() != getMaxMaps())
                {
					timerData = timerMultiplayer.addTextToUpdate(MultiPlayerText, MultiPlayerTimer, lang.GetLocalizedString("MultiPlayerNextHill"), gameRoom.time_left, lang.GetLocalizedString("MultiPlayerSeconds"));
                    if (!showedGeneralClassification)
                    {
                        showedGeneralClassification = true;
                        UpdateSeriesSummaryGeneralClassification(gameRoom);
                    }
                }
            }
        }
		
		// In state 4, when the classification countdown ends, polling stops and the Proceed button
		// is re-enabled and wired to EndGame, replacing earlier listeners.
		if (gameRoom.game_state==4 && showedMultiPlayerGeneralClassificationText && !showedGeneralClassification && timerData.actualTime <= 1)
        {
            showedGeneralClassification = true;
            MultiPlayerText.text = string.Empty;
            MultiPlayerTimer.text = string.Empty;
            StopCheckRoomState();
		    Button button=UI_SeriesSummaryNextButton.GetComponent<Button>();
            button.enabled =true;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
			{
				EndGame(gameRoom);
			});
            Text tmpText = UI_SeriesSummaryNextButton.GetComponentInChildren<Text>();
            tmpText.text = lang.GetLocalizedString("NextButton");

            tmpText.enabled = true;
		    var children=UI_SeriesSummaryNextButton.GetComponentsInChildren<Image>();
            foreach(Image im in children)
            {
               im.enabled = true;
            }
           

        }
        // The timer is compared with time_left except while the classification countdown alone is
        // running, or after the classification has been shown with its text. A gap of 2 s or more
        // snaps the timer to time_left but never below 1: time_left 10 with a timer at 13 gives
        // 10, and time_left 0 gives 1.
        if (timerData != null)
        {
            float differenceBetweenRead=0;
            if(showedMultiPlayerGeneralClassificationText && !showedMultiPlayerNextHillText)
            {
                
            }
            else{
                if(showedGeneralClassification==true && showedMultiPlayerGeneralClassificationText == true)
                {
                    
                }
                else{
                    differenceBetweenRead = Mathf.Abs(gameRoom.time_left - timerData.actualTime);
                }
            }
            
            if (differenceBetweenRead >= 2)
            {
                timerData.actualTime = gameRoom.time_left;
                if (timerData.actualTime <= 1)
                {
                    timerData.actualTime = 1;
                }
            }
        }
    }
    /// <summary>
    /// This is the first Proceed click at game end. It shows the final classification, updates rank
    /// points and experience and fills the podium, then rewires the button so the next click opens
    /// the prizes menu.
    /// </summary>
    private void EndGame(NetworkGameRoomData gameRoom)
    {
        UpdateSeriesSummaryGeneralClassification(gameRoom);
        Singleton<Globals>.instance.rankedDataController.UpdateRankPoints();

        addExpAndMoney();
        setPodiumData();
        Button button = UI_SeriesSummaryNextButton.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(NextButtonOnClickAction);
        Text tmpText = UI_SeriesSummaryNextButton.GetComponentInChildren<Text>();
        tmpText.text = lang.GetLocalizedString("NextButton");
    }


    /// <summary>
    /// Fills the podium in getScore order with every player placed 1 to 3, plus the local player if
    /// placed lower; the loop stops at the first such local entry.
    /// </summary>
    public void setPodiumData()
    {

        List<PlayerScore> list = getScore();
        summaryScreenInGameController.podium.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].position <= 3)
            {
                summaryScreenInGameController.podium.Add(list[i]);
            }
            if (list[i].unique_id >= 0 && list[i].position > 3)
            {
                summaryScreenInGameController.podium.Add(list[i]);
                break;
            }
        }
    }

	protected void StopCheckRoomState()
    {
        GameObject.FindObjectOfType<NetworkGameRoomController>().StopCheckRoomState();
    }


    /// <summary>
    /// Records the local player's name and current position for the hill through the base
    /// AddPlayerWinHill.
    /// </summary>
    private void AddPlayerWinHill()
    {
        PlayerWinHill playerWinHill = new PlayerWinHill();
        playerWinHill.name = getHumanData().playerName;
        playerWinHill.place = getHumanData().position;
        AddPlayerWinHill(playerWinHill);
    }

	/// <summary>
	/// Replaces each matched player's score with the server's user score and zeroes both distances,
	/// so the screen shows totals only. humanPlayerData ends up as the last local entry in
	/// playersData.
	/// </summary>
	public virtual void UpdateSeriesSummaryGeneralClassification(NetworkGameRoomData gameRoom)
    {
        AddPlayerWinHill();
        PlayerScore humanPlayerData = null;
        for (int i = 0; i < playersData.Count; i++)
        {
            if (playersData[i].unique_id >= 0)
            {
                humanPlayerData = playersData[i];
            }
            for (int j = 0; j < gameRoom.users.Count; j++)
            {
                if (playersData[i].playerName == gameRoom.users[j].name)
                {
                    playersData[i].dist1 = 0;
                    playersData[i].dist2 = 0;
                    playersData[i].score = gameRoom.users[j].score;
                }
            }
        }

        if (lang == null)
        {
            lang = GameObject.FindObjectOfType<LanguageController>();
        }
        if (summaryScreenInGameController == null)
        {
            summaryScreenInGameController = GameObject.FindObjectOfType<SummaryScreenInGameControllerFastGame>();
        }
        summaryScreenInGameController.SetTranslatedText(summaryScreenInGameController.title,"GeneralClassification");
        summaryScreenInGameController.subTitle.text=string.Empty;
        summaryScreenInGameController.Show(getScore(), humanPlayerData.playerName, 999, RoundType.SHOW_GLOBAL_DATA, humanPlayerData.position);

    }

    /// <summary>
    /// Takes the first local entry. An odd current_round shows the second series and an even one
    /// shows the first.
    /// </summary>
    public void UpdateSeriesSummaryRound(NetworkGameRoomData gameRoom)
    {

        PlayerScore humanPlayerData = null;
        for (int i = 0; i < playersData.Count; i++)
        {
            if (playersData[i].unique_id >= 0)
            {
                humanPlayerData = playersData[i];
                break;
            }
        }
        RoundType rType = RoundType.SERIES1;
        if (gameRoom.current_round % 2 != 0)
        {
            rType = RoundType.SERIES2;
        }
        
        summaryScreenInGameController.Show(getScore(), humanPlayerData.playerName, 999, rType, humanPlayerData.position);
    }

	/// <summary>
	/// Copies one user's moves into a PlayerScore and reports whether a shown distance changed.
	/// Even round r reads moves[r] into dist1 and score. The branches for missing data write -1
	/// markers and never set changed.
	/// </summary>
	public bool UpdatePlayerData(NetworkUser u, PlayerScore p, NetworkGameRoomData gameRoom)
    {
        bool changed = false;
		if(gameRoom.current_round % 2 == 0)
			{
				int index =gameRoom.current_round;
				if(index >=0 && index <u.moves.Count)
				{
					NetworkMove move = u.moves[index] ;	
					if (p.dist1 != move.distance)
					{
						changed = true;

					}
					p.score = move.Score;
					p.dist1 = move.distance;
				}
				else
				{
					p.dist1 =-1;
					p.score =-1;

				}

			}
			else
			{
				// Odd round r needs indexes r-1 and r in range, then takes the last two moves and
				// sums their scores. Round 3 with 4 moves uses moves[2] and moves[3]. With 3 moves
				// it falls to the else branch: dist1 and score come from the last move, and dist2
				// is -1.
				int index = gameRoom.current_round-1;
				
				int index2 = gameRoom.current_round;
				if(index >=0 && index2>=0 && index <u.moves.Count && index2 <u.moves.Count)
				{
					NetworkMove move = u.moves[u.moves.Count - 2];
					NetworkMove move2 = u.moves[u.moves.Count - 1];
					if (p.dist1 != move.distance || p.dist2 != move2.distance)
					{
						changed = true;

					}
					p.score = move.Score + move2.Score;
					p.dist1 = move.distance;
					p.dist2 = move2.distance;
				}
				else
				{
					if (u.moves.Count > 0)
					{
						p.score = (u.moves[u.moves.Count - 1].Score);
						p.dist1 = (u.moves[u.moves.Count - 1].distance);
					}
					else
					{
						p.dist1 =-1;
						p.score =-1;
					}
					p.dist2 =-1;
				}
			}
        return changed;
    }

    /// <summary>
    /// Adds only experience, based on the first local player's position in getScore order; -1 is
    /// passed if there is no local player.
    /// </summary>
    public override void addExpAndMoney()
    {
        List<PlayerScore> list = getScore();
        int humanWinPosition = -1;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].unique_id >= 0)
            {
                humanWinPosition = list[i].position;
                break;
            }
        }
        globals.playerExpInfo.addExp(humanWinPosition);
    }
    /// <summary>
    /// EndGame sets this as the second-stage Proceed action.
    /// </summary>
    protected void NextButtonOnClickAction()
    {
        summaryScreenInGameController.CreatePrizesMenu();
        summaryScreenInGameController.ShowRateAppPanelAndAds();
    }


    /// <summary>
    /// Uses int.MaxValue as the limit, so no finishing position is above it.
    /// </summary>
    public override int getMaxWiningPosition()
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Reads the local player's gain from the latest polled room data; int.MaxValue means no local
    /// player, or no room user of that name, was found.
    /// </summary>
    public int GetUserGainedRanking()
    {
        PlayerScore playerScore = null;
        for (int i = 0; i < playersData.Count; i++)
        {
            if (playersData[i].unique_id >= 0)
            {
                playerScore = playersData[i];
                break;
            }
        }
        int gain = int.MaxValue;
        if (playerScore == null)
        {
            return gain;
        }

        for (int i = 0; i < currentRoomData.users.Count; i++)
        {
            if (currentRoomData.users[i].name == playerScore.playerName)
            {
                gain = currentRoomData.users[i].gain;
                break;
            }
        }

        return gain;
    }
}

/// <summary>
/// A serializable wrapper that keeps the list reference it is given rather than a copy.
/// </summary>
[System.Serializable]
public class PlayersScore
{
    public List<PlayerScore> playersData;

    public PlayersScore(List<PlayerScore> playersData)
    {
        this.playersData = playersData;
    }
}
