/*
 * Drives the series-summary screen of a two-player friends game by polling room state over HTTP
 * and deciding, on each reply, which button the player gets. Each reply is parsed (with names
 * rewritten from the Facebook controller when the type is FRIENDS_GAME), matched to local
 * playersData by player name, and only acted on while the summary animator is in its FadeIn state.
 * From there it ends the game, waits for the other player, or offers the next round or hill. The
 * flags showedButtonNext and gameEndedEariler keep a decision from repeating across replies until
 * the summary closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameInfoMultiplayerFriends : GameInfoMultiplayer {

	private FacebookController facebookController;
	/// <summary>
	/// Set once a button has been offered for the current summary; it blocks further decisions
	/// until a reply arrives with the summary no longer in FadeIn.
	/// </summary>
	bool showedButtonNext = false;
    /// <summary>
    /// Latches the early-finish branch in onMessageOkGetRoomState so it runs at most once per
    /// instance.
    /// </summary>
    private bool gameEndedEariler = false;

    public GameInfoMultiplayerFriends(GameType gameType, List<string> hillsId, List<string> localHumanPlayerNames, NetworkGameRoomData gameRoom)
            : base(gameType, hillsId, localHumanPlayerNames, gameRoom)
	{

	}

	override protected void SetHttpRequestTypes()
	{
		// The base class uses these request types when polling the room and sending moves;
		// subclasses override this to target other endpoints.
		getRoomState = HttpRequestType.GetFacebookGameState;
		setNewData = HttpRequestType.SetFacebookNewMove;
	}
    override protected void Init(GameType gameType, List<string> hillsId, List<string> localHumanPlayerNames, NetworkGameRoomData gameRoom) 
	{
		// facebookController must be found before renaming, because ModifyNamesIfFacebookGame
		// reads it unconditionally.
		if(gameType == GameType.FRIENDS_GAME){
			facebookController = GameObject.FindObjectOfType<FacebookController>();
			ModifyNamesIfFacebookGame(gameRoom);
		}

        roundType = RoundType.SERIES1;
		// Parity of the server round picks the series: round 0 or 2 gives SERIES1, round 1 or 3
		// gives SERIES2.
		if(gameRoom.current_round % 2 != 0) roundType = RoundType.SERIES2;
		
		// roundType is set before base.Init runs, so the base initialisation sees the right
		// series.
		base.Init(gameType, hillsId, localHumanPlayerNames, gameRoom);
	}
	
	override protected NetworkGameRoomData createRoomDataFromResponse(HttpResponse response){
		NetworkGameRoomData gameRoom = JsonUtility.FromJson<NetworkGameRoomData>(response.data);

		// Renaming every reply keeps room names equal to the names in playersData, which later
		// matching depends on.
		if(gameType == GameType.FRIENDS_GAME){
			ModifyNamesIfFacebookGame(gameRoom);
		}

		return gameRoom;
	}
	/// <summary>
	/// Replaces server names with names from the Facebook controller: the local user gets their own
	/// name and others are looked up by facebook_id.
	/// </summary>
	public void ModifyNamesIfFacebookGame(NetworkGameRoomData gameRoom){
		string someStr = " ";
		for(int i = 0 ; i < gameRoom.users.Count ; ++i){
			if(gameRoom.users[i].facebook_id == facebookController.GetCurrentUser().userId){
				gameRoom.users[i].name = facebookController.GetCurrentUser().userName;
			}
			else{
				gameRoom.users[i].name = facebookController.GetUserNameFromFacebookId(gameRoom.users[i].facebook_id);
				// An unresolved user gets a run of spaces one longer than the previous one (" ",
				// then "  "), so two unknown users never share a name and name matching stays
				// one-to-one.
				if(gameRoom.users[i].name == string.Empty){
					gameRoom.users[i].name = facebookController.GetCurrentUser().userName;
					gameRoom.users[i].name = someStr;
					someStr = someStr + " ";
				}
			}
		}
	}
	override protected void onMessageOkGetRoomState(HttpResponse response)
	{
		// Also refreshes the wait times between rounds and series from the reply before any UI
		// work.
		NetworkGameRoomData gameRoom = createRoomDataFromResponse(response);
		
		time_between_rounds = gameRoom.time_between_rounds;
		time_between_series = gameRoom.time_between_series;
		
		bool isEndSeriesSummaryActive = false;
		bool isAnyDataChanged = false;
        // UI references are found lazily on the first reply that sees the summary clone, then
        // reused; the two texts are enabled once when first found.
        if (UI_SeriesSummary == null)
        {
            UI_SeriesSummary = GameObject.Find("UI_SeriesSummary(Clone)");
        }
		if(UI_SeriesSummary != null)
		{   
			
			if(UI_SeriesSummaryAnimator == null)
				UI_SeriesSummaryAnimator = UI_SeriesSummary.GetComponent<Animator>();
			if(summaryScreenInGameController == null)
                summaryScreenInGameController = GameObject.FindObjectOfType<SummaryScreenInGameControllerFastGame>();
			if(MultiPlayerText == null){
				MultiPlayerText = UI_SeriesSummary.transform.FindDeepChild("MultiPlayerText").GetComponent<UnityEngine.UI.Text>();
				MultiPlayerText.enabled = true;
			}
			if(MultiPlayerTimer == null)
			{
				MultiPlayerTimer = UI_SeriesSummary.transform.FindDeepChild("MultiPlayerTimer").GetComponent<UnityEngine.UI.Text>();
				MultiPlayerTimer.enabled = true;
			}
			if(UI_SeriesSummaryNextButton == null)
				UI_SeriesSummaryNextButton = UI_SeriesSummary.transform.FindDeepChild("Proceed").gameObject;
			if(backToMenu == null)
                backToMenu = UI_SeriesSummary.transform.FindDeepChild("BackToMenu").gameObject;
		}
		
		if(UI_SeriesSummaryAnimator != null && summaryScreenInGameController != null)
		{
			// Only layer 0's current state is checked; any other state counts as the summary being
			// hidden.
			if(UI_SeriesSummaryAnimator.GetCurrentAnimatorStateInfo(0).IsName("FadeIn"))
			{
				isEndSeriesSummaryActive = true;
			}
		}
		if(timerMultiplayer == null)
			timerMultiplayer = GameObject.FindObjectOfType<TimerMultiplayer>();
		if(lang == null)
			lang = GameObject.FindObjectOfType<LanguageController>();
		
		// Each room user updates at most one player with an equal name; the break stops after the
		// first match. isAnyDataChanged records whether any update reported a change.
		for (int i = 0; i < gameRoom.users.Count; i++)     
		{
			for (int j = 0; j < playersData.Count; j++)
			{
				if (gameRoom.users[i].name == playersData[j].playerName)
				{
					bool isDataChanged = UpdatePlayerData(gameRoom.users[i], playersData[j], gameRoom); 
					if(isDataChanged) 
						isAnyDataChanged = true;
					break;
				}
			}
		}


		if(isEndSeriesSummaryActive)
		{
			// Early finish: with 3 hills the limit is 3 * 2 - 2 = 4, so a finished room at
			// current_round 4 or lower ends the game here instead of going through the normal
			// checks.
			if(gameRoom.finished == 1 && gameRoom.current_round <= gameRoom.hills.Count * 2 - 2 && !gameEndedEariler)
			{
                gameEnd(gameRoom);
                showedButtonNext = true;
                gameEndedEariler = true;
            }
			
			if(!showedButtonNext) 
			{
				if(isGameEnded(gameRoom))
				{
                    gameEnd(gameRoom);
				}
				else if(!checkIfNextRoundOrHillBegin(gameRoom))
				{
					// The wait text and timer are set up only once; later replies just refresh the
					// standings when data changed.
					if(!showedMultiPlayerWaitForOthersText) 
					{
						disableButton();

                        showedMultiPlayerWaitForOthersText = true;
						// The countdown starts from the room's time_left and its handle is kept in
						// timerData.
						timerData = timerMultiplayer.addTextToUpdate(MultiPlayerText, MultiPlayerTimer, lang.GetLocalizedString("MultiPlayerWaitForOthers"), gameRoom.time_left, lang.GetLocalizedString("MultiPlayerSeconds"), 1f );
					}
					
					if(!showedGeneralClassification)
					{
						if(isAnyDataChanged)
						{
							UpdateSeriesSummaryRound(gameRoom);
						}
					}
				} 
				else
				{

					// Both players are ready: the wait countdown is cleared and one button is
					// offered.
					timerMultiplayer.stopTimer();
					MultiPlayerText.text = string.Empty;
					MultiPlayerTimer.text = string.Empty;
					
					showedButtonNext = true;
					// Odd current_round leads to the next round of the same hill, even
					// current_round to the next hill.
					if(isNextRound(gameRoom)){
						gameRoom.current_round = gameRoom.current_round - 1; //zabezpieczenie przez pozniejszym wyciaganiem
						UpdateSeriesSummaryRound(gameRoom);
						generateButton(lang.GetLocalizedString("FbGame_PlayerTurn"), delegate{ onNextRoundClick(); });	
						
					}
					else
					{
						gameRoom.current_round = gameRoom.current_round - 1; //zabezpieczenie przez pozniejszym wyciaganiem
						// round is the server's round value again, since current_round was just
						// lowered by one.
						int round = gameRoom.current_round + 1; 
						
						for (int i = 0; i < gameRoom.users.Count; i++)
						{
							// Only a single trailing entry is dropped per user: with round 4, a
							// user holding 6 moves keeps 5.
							if(gameRoom.users[i].moves.Count > round){
								//ponieważ odgadywanie czy dany gracz oddał już skok opiera się na ilości indexów w moves, a są sytuacje że na backendzie daje wszystkim 0 ruchom
								gameRoom.users[i].moves.RemoveAt(gameRoom.users[i].moves.Count - 1);
							}
						}
						
						// Players are re-matched after trimming so the standings use the shortened
						// move lists.
						for (int i = 0; i < gameRoom.users.Count; i++)
						{
							for (int j = 0; j < playersData.Count; j++)
							{
								if (gameRoom.users[i].name == playersData[j].playerName)
								{
									UpdatePlayerData(gameRoom.users[i], playersData[j], gameRoom); 
									break;
								}
							}
						}
						UpdateSeriesSummaryRound(gameRoom);
						generateButton(lang.GetLocalizedString("NextButton"), delegate{ onNextHillClick(gameRoom); });
					}

				}
			}
		}
		else
		{
			// Leaving FadeIn re-arms the decision logic for the next time the summary appears.
			showedButtonNext = false;
			
			if(UI_SeriesSummaryNextButton != null && UI_SeriesSummaryNextButton.GetComponent<Button>().enabled)
				disableButton();
		}
		// The stored copy includes any lowering of current_round done above; onNextRoundClick
		// reads its time_left.
		orginalgameRoomData = gameRoom;
	}

    /// <summary>
    /// Stops room polling, writes the final player data and standings, and wires the button to
    /// onEndGameClick.
    /// </summary>
    protected void gameEnd(NetworkGameRoomData gameRoom)
    {
        timerMultiplayer.stopTimer();
        MultiPlayerText.text = string.Empty;
        MultiPlayerTimer.text = string.Empty;

        showedButtonNext = true;
        StopCheckRoomState();

        for (int i = 0; i < gameRoom.users.Count; i++)
        {
            for (int j = 0; j < playersData.Count; j++)
            {
                if (gameRoom.users[i].name == playersData[j].playerName)
                {
                    UpdatePlayerData(gameRoom.users[i], playersData[j], gameRoom);
                    break;
                }
            }
        }
        UpdateSeriesSummaryRound(gameRoom);
        generateButton(lang.GetLocalizedString("NextButton"), delegate { onEndGameClick(gameRoom); });
    }
	/// <summary>
	/// Passes the room's remaining time to the friends room controller as its disqualification
	/// countdown, pauses it and starts that countdown before restarting the scene.
	/// </summary>
	protected void onNextRoundClick()
	{
		NetworkGameRoomFriendsController gameRoom = GameObject.FindObjectOfType<NetworkGameRoomFriendsController>();
        gameRoom.TimeToDisqualification = orginalgameRoomData.time_left;
        gameRoom.activatePause();
        gameRoom.StartCounterToDisqualification();
		summaryScreenInGameController.OnClickButtonRestartScene();
	}
    /// <summary>
    /// Order matters: standings first, then experience and money, podium, the rate and ads panel,
    /// and finally the button is rewired to NextButtonOnClickAction.
    /// </summary>
    protected void onEndGameClick(NetworkGameRoomData gameRoom)
    {
        showedGeneralClassification = true;
        UpdateSeriesSummaryGeneralClassification(gameRoom);
        addExpAndMoney();
        setPodiumData();
        summaryScreenInGameController.ShowRateAppPanelAndAds();
        generateButton(lang.GetLocalizedString("NextButton"), (NextButtonOnClickAction));
    }
	/// <summary>
	/// Shows the general classification and then detaches playersData by sending it through a JSON
	/// round trip inside a PlayersScore, so the next hill works on fresh instances.
	/// </summary>
	protected void onNextHillClick(NetworkGameRoomData gameRoom)
	{
		showedGeneralClassification = true;
		UpdateSeriesSummaryGeneralClassification(gameRoom);
		generateButton(lang.GetLocalizedString("FbGame_PlayerTurn"), summaryScreenInGameController.OnClickNextHill);
		
		PlayersScore NetworkGameRoom = new PlayersScore(playersData);
		playersData = DeepCopy(NetworkGameRoom).playersData;
	}
	
	/// <summary>
	/// Listeners are cleared before adding, so each click fires only the latest action even after
	/// repeated calls.
	/// </summary>
	protected void generateButton(string name, UnityAction action)
	{
		Button button = UI_SeriesSummaryNextButton.GetComponent<Button>();
		button.enabled = true;
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(action);
		
		Text buttonText = UI_SeriesSummaryNextButton.GetComponentInChildren<Text>();
		buttonText.text = name;
		buttonText.enabled = true;
		
		foreach (Image image in UI_SeriesSummaryNextButton.GetComponentsInChildren<Image>())
		{
			image.enabled = true;
		}
	}
	/// <summary>
	/// Hides the text and every child image as well, so the button disappears entirely rather than
	/// only stopping clicks.
	/// </summary>
	protected void disableButton()
	{
		Button button = UI_SeriesSummaryNextButton.GetComponent<Button>();
		button.enabled = false;
		button.onClick.RemoveAllListeners();
		
		Text buttonText = UI_SeriesSummaryNextButton.GetComponentInChildren<Text>();
		buttonText.enabled = false;
		
		foreach (Image image in UI_SeriesSummaryNextButton.GetComponentsInChildren<Image>())
		{
			image.enabled = false;
		}
	}
    #region CheckIfConditions
    /// <summary>
    /// True for odd current_round, meaning another round on the same hill follows.
    /// </summary>
    protected bool isNextRound(NetworkGameRoomData gameRoom)
	{
		if(gameRoom.current_round % 2 == 0) //koniec rundy
		{

		}
		else //koniec skoczni
		{
			Debug.Log("kolejna runda sie zaczeła");
			return true;
		}
		return false;
	}
	/// <summary>
	/// The reverse of isNextRound: true for even current_round.
	/// </summary>
	protected bool isNextHill(NetworkGameRoomData gameRoom)
	{
		if(gameRoom.current_round % 2 == 0) //koniec rundy
		{
			Debug.Log("Kolejna skocznia -> nastepna runda");
			return true;
		}
		else //koniec skoczni
		{

		}
		return false;
	}

    /// <summary>
    /// game_state 4 is the value this class treats as the game being over.
    /// </summary>
    protected bool isGameEnded(NetworkGameRoomData gameRoom)
    {
        if (gameRoom.game_state == 4)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// True when the local round_id has caught up with the server round and the game isn't in state
	/// 4; flags are reset as a side effect so the next round starts clean.
	/// </summary>
	protected override bool checkIfNextRoundOrHillBegin(NetworkGameRoomData gameRoom){
		if(round_id == gameRoom.current_round && gameRoom.game_state != 4){
			ResetFlags();
			return true;
		}
		return false;
	}
	#endregion

		/// <summary>
		/// Copies through JsonUtility, so only the fields that JsonUtility serializes survive into
		/// the copy.
		/// </summary>
		public T DeepCopy<T>(T value)
	{
		string str = JsonUtility.ToJson(value);
		return JsonUtility.FromJson<T>(str);
	}

	/// <summary>
	/// Same parity rule as Init, but read from currentRoomData so the series can be set again after
	/// the room updates.
	/// </summary>
	public void SetGameRound()
	{
		roundType = RoundType.SERIES1;
		if(currentRoomData.current_round % 2 != 0) roundType = RoundType.SERIES2;
	}
}
