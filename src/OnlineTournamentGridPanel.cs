/*
 * Drives one tournament tile in the online tournament lobby, choosing what its state button shows
 * from the tournament data, the local clock and, for registered players, the game-room data
 * fetched from the server. The canvas controller hands over data with SendTournamentData,
 * optionally calls SetUserAsParticipating, and then calls InitializePanel. InitializePanel either
 * settles the state locally or asks OnlineTournamentGridPanelNetworking for the game room, whose
 * reply comes back through InitializePanelWithTournamentGameData. Each settled state puts a
 * state-button prefab under stateButtonOrigin and is reported to the canvas controller with
 * IncrementNumberOfInitializedPanels. The component also deducts the entry price when registration
 * succeeds, refunds it when unregistration succeeds, and fills the tournament info popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentGridPanel : MonoBehaviour {

    /// <summary>
    /// Non is kept until a state is settled; WaitForPrize, GetPrize, NextRoundInfo and Jump are set
    /// only after the server's game-room reply.
    /// </summary>
    public enum State {
        Non,
        WrongRank,
        SignUp,
        StartInfo,
        WaitForPrize,
        GetPrize,
        Jump,
        NextRoundInfo
    }
    public State PanelState {
        get { return panelState; }
    }

    /// <summary>
    /// Seconds until the next deadline for the current state, with float.MaxValue when the data it
    /// needs has not arrived yet.
    /// </summary>
    public float TimeLeft {
        get {
            switch (PanelState) {
                case State.Jump:
                case State.NextRoundInfo: {
                        return gameRoomData == null ? float.MaxValue : gameRoomData.time_left;
                    }
                case State.SignUp: {
                        // Truncated to whole seconds: a registration end 29.6 s away gives 29, and
                        // the value goes negative once the deadline has passed.
                        float timeLeft = (tournamentData != null) ? (int)(Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end) - DateTime.Now).TotalSeconds : float.MaxValue;
                        return timeLeft;
                    }
                case State.StartInfo: {
                        // Seconds until begin_date, truncated like the SignUp case.
                        return tournamentData == null ? float.MaxValue : (int)(Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.begin_date) - DateTime.Now).TotalSeconds;
                    }
                // WrongRank, WaitForPrize, GetPrize and Non have no countdown here.
                default: {
                        return 0f;
                    }
            }
        }
    }

    /// <summary>
    /// Unlike TimeLeft, this keeps the fractional part and ignores the panel state.
    /// </summary>
    public float TimeLeftToRegistrationEnd {
        get {
            return tournamentData == null ? float.MaxValue : (float)(Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end) - DateTime.Now).TotalSeconds;
        }
    }

    [Header("Panel Sprites")]
    public Sprite inactivePanelSprite;

    [Header("Colors")]
    public Color inactiveTournamentNameColor;

    Transform rankingButtonPanel;
    Transform infoButtonPanel;
    TrophyImageController trophyImageController;
    Image panelImage;
    Text tournamentName;
    Transform stateButtonOrigin;
    /// <summary>
    /// The single state-button instance the panel tracks; most setups destroy it through
    /// ResetStateButton before instantiating a new prefab into this field.
    /// </summary>
    GameObject stateButton;
    OnlineTournamentRanking tournamentRanking;

    [HideInInspector]
    public OnlineTournamentCanvasController tournamentCanvasController;

    /// <summary>
    /// Stays Non while the server reply is pending, or when the panel is deleted during
    /// InitializePanel.
    /// </summary>
    State panelState = State.Non;
    OnlineTournamentGridPanelNetworking gridPanelNetworking;
    /// <summary>
    /// Must be set through SendTournamentData before InitializePanel, which dereferences it right
    /// away.
    /// </summary>
    NetworkOnlineTournament tournamentData;
    /// <summary>
    /// Null until the game-room reply arrives; TimeLeft returns float.MaxValue for Jump and
    /// NextRoundInfo until then.
    /// </summary>
    NetworkGameRoomData gameRoomData;
    /// <summary>
    /// Indexed by prize place minus one in SetPrizesOnInfoPanel, so place 1 reads entry 0.
    /// </summary>
    List<int> tournamentScores = new List<int>();
    /// <summary>
    /// Set only through SetUserAsParticipating, and read by every state check below.
    /// </summary>
    bool isUserParticipating = false;

    /// <summary>
    /// Caches child references in Awake so they exist before the canvas controller calls
    /// InitializePanel.
    /// </summary>
    void Awake() {
        DefineConnections();
    }

    void DefineConnections() {
        tournamentRanking = GetComponent<OnlineTournamentRanking>();
        rankingButtonPanel = transform.FindDeepChild("RankingButtonPanel");
        infoButtonPanel = transform.FindDeepChild("InfoButtonPanel");
        panelImage = GetComponent<Image>();
        tournamentName = transform.FindDeepChild("TournamentName").GetComponent<Text>();
        stateButtonOrigin = transform.FindDeepChild("StateButtonOrigin");
        trophyImageController = GetComponentInChildren<TrophyImageController>();
    }

    public void SetUserAsParticipating() {
        isUserParticipating = true;
    }

    /// <summary>
    /// Call this before InitializePanel; SetPrizesOnInfoPanel later reads the score list by prize
    /// place.
    /// </summary>
    public void SendTournamentData(NetworkOnlineTournament tournamentData, List<int> tournamentScores) {
        this.tournamentData = tournamentData;
        this.tournamentScores = tournamentScores;
    }

    public NetworkOnlineTournament GetTournamentData() {
        return tournamentData;
    }

    /// <summary>
    /// The checks run in this order and the first match wins. A deleted panel is not counted as
    /// initialized. The server branch counts the panel later, either in
    /// InitializePanelWithTournamentGameData or in the networking component's error handler.
    /// </summary>
    public void InitializePanel() {
        tournamentName.text = GetTranslatedTournamentName();
        trophyImageController.SetTrophyImage(tournamentData.client_data.tournament_prefab);

        if (IsStateRegistrationEndButNotParticipating()) {
            tournamentCanvasController.DeletePanel(gameObject);

        } else if (IsStateWrongRank()) {
            SetupStateWrongRank();
            panelState = State.WrongRank;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else if (IsStateSignUp()) {
            SetupStateSignUp();
            panelState = State.SignUp;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else if (IsStateStartInfo()) {
            SetupStateStartInfo();
            panelState = State.StartInfo;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else {
            GetTournamentGameFromServer();
        }
    }

    //-------------- check panel state
    bool IsStateRegistrationEndButNotParticipating() {
        // Uses a strict comparison, so at the exact registration end moment neither this check nor
        // IsStateSignUp matches.
        if (!isUserParticipating && DateTime.Now > Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end)) {
            return true;
        }
        return false;
    }
    bool IsStateWrongRank() {
        if (isUserParticipating) {
            return false;
        }

        RankedDataController rankingController = FindObjectOfType<RankedDataController>();
        // The allowed range includes both bounds: with minimal_rank 100 and maximal_rank 500, a
        // score of 100 passes and a score of 99 is treated as wrong rank.
        if (rankingController.PlayerRankedScore() < tournamentData.minimal_rank || rankingController.PlayerRankedScore() > tournamentData.maximal_rank) {
            return true;
        }
        return false;
    }
    bool IsStateSignUp() {
        if (!isUserParticipating && DateTime.Now < Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end)) {
            return true;
        }
        return false;
    }
    bool IsStateStartInfo() {
        // Needs at least one entry in series_times.
        DateTime startTournamentDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[0].startTime);
        if (isUserParticipating && DateTime.Now < startTournamentDate) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Compares the local user's move count with the number of series. With 3 series and 3 moves,
    /// the state is WaitForPrize until the end of series_times[2].
    /// </summary>
    bool IsStateWaitForPrize(int userMovesCount) {
        int indexOfLastSeries = tournamentData.series_times.Count - 1;
        if (isUserParticipating && userMovesCount == tournamentData.series_times.Count && (DateTime.Now < Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[indexOfLastSeries].endTime))) {
            return true;
        }
        return false;
    }
    bool IsStateGetPrize() {
        int indexOfLastSeries = tournamentData.series_times.Count - 1;
        // Ignores the move count, so a participant gets this state after the last series ends
        // however many rounds were jumped; that is why it is checked first.
        if (isUserParticipating && (DateTime.Now > Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[indexOfLastSeries].endTime))) {
            return true;
        }
        return false;
    }
    //-------------- setup state
    void SetupStateWrongRank() {
        // Greys the tile and hides both side panels, so SetupButtonsHotspot finds none of them
        // active and changes no layout.
        ResetStateButton();
        panelImage.sprite = inactivePanelSprite;
        tournamentName.color = inactiveTournamentNameColor;

        rankingButtonPanel.gameObject.SetActive(false);
        infoButtonPanel.gameObject.SetActive(false);

        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_WrongRank"), stateButtonOrigin) as GameObject;
        var minimalRankInfo = stateButton.GetComponent<OnlineTournamentWrongRankStateButton>();
        DateTime dateRegistrationEnd = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end);
        minimalRankInfo.SetupStateButton(tournamentData.minimal_rank, dateRegistrationEnd);

        trophyImageController.ChangeTrophyImageToGrayScale();
        SetupButtonsHotspot();
    }
    void SetupStateSignUp() {
        ResetStateButton();
        // With the ranking panel hidden, SetupButtonsHotspot centres the info button at 200 wide.
        rankingButtonPanel.gameObject.SetActive(false);

        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_SignUp"), stateButtonOrigin) as GameObject;
        var signUpStateButton = stateButton.GetComponent<OnlineTournamentSignUpStateButton>();
        DateTime dateRegistrationEnd = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.registration_end);
        signUpStateButton.SetupStateButton(dateRegistrationEnd, tournamentData.price);

        SetupButtonsHotspot();
    }
    void SetupStateStartInfo() {
        ResetStateButton();
        rankingButtonPanel.gameObject.SetActive(false);

        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_StartInfo"), stateButtonOrigin) as GameObject;
        var startInfoStateButton = stateButton.GetComponent<OnlineTournamentStartInfoStateButton>();
        var tournamentStartDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[0].startTime);
        startInfoStateButton.SetupStateButton(tournamentStartDate);

        // Series notifications and active-notification actions are set up each time the panel
        // enters StartInfo.
        var tournamentScheduler = new OnlineTournamentsNotificationsScheduler();
        tournamentScheduler.ScheduleSeriesNotifications(tournamentData.id, tournamentData.series_times);
        Singleton<Globals>.instance.onlineTournamentActiveNotifications.RegisterTournamentActions(tournamentData.id, tournamentData.series_times);

        SetupButtonsHotspot();
    }
    void SetupStateWaitForPrize() {
        // Unlike most setups, this does not destroy the previous button or lay out the hotspots.
        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_WaitForPrize"), stateButtonOrigin) as GameObject;
        var waitForPrizeStateButton = stateButton.GetComponent<OnlineTournamentWaitForPrizeStateButton>();
        waitForPrizeStateButton.SetupStateButton(gameRoomData.time_left);
    }
    void SetupStateGetPrize() {
        ResetStateButton();
        infoButtonPanel.gameObject.SetActive(false);

        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_GetPrize"), stateButtonOrigin) as GameObject;
        OnlineTournamentGetPrizeStateButton getPrizeStateButton = stateButton.GetComponent<OnlineTournamentGetPrizeStateButton>();
        getPrizeStateButton.SetOnButtonPressedAction(OnPrizeButtonAction);

        SetupButtonsHotspot();
    }
    void SetupStateNextRoundInfo() {
        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_NextRoundInfo"), stateButtonOrigin) as GameObject;
        // Only when a later series exists: with current_round 1 and 3 series, it shows the start
        // of series_times[2]; in the last round the prefab gets no date.
        if (gameRoomData.current_round + 1 < tournamentData.series_times.Count) {
            DateTime nextRoundStartDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[gameRoomData.current_round + 1].startTime);
            stateButton.GetComponent<OnlineTournamentNextRoundInfoStateButton>().SetupStateButton(nextRoundStartDate);
        }
    }
    void SetupStateJump() {
        ResetStateButton();
        stateButton = Instantiate(Resources.Load("OnlineTournaments/StateButtons/OnlineTournamentStateButton_Jump"), stateButtonOrigin) as GameObject;
        OnlineTournamentJumpStateButton jumpStateButton = stateButton.GetComponent<OnlineTournamentJumpStateButton>();
        jumpStateButton.SetupStateButton(gameRoomData.time_left);
        jumpStateButton.SetOnButtonPressedAction(OnJumpButtonAction);

        SetupButtonsHotspot();
    }

    /// <summary>
    /// Unity destroys the object at the end of the frame, and the field keeps pointing at it until
    /// the next setup assigns a new button.
    /// </summary>
    void ResetStateButton() {
        if (stateButton != null) {
            Destroy(stateButton);
        }
    }

    /// <summary>
    /// Both panels active puts ranking at the right edge and info at the left, each 120 by 95. A
    /// single active panel is centred at 200 by 95, and with none active nothing changes.
    /// </summary>
    void SetupButtonsHotspot() {
        // The true argument includes inactive children, so the lookup works even when a panel has
        // been hidden.
        RectTransform rankingButtonRectTransform = rankingButtonPanel.GetComponentInChildren<Button>(true).gameObject.GetComponent<RectTransform>();
        RectTransform infoButtonRectTransform = infoButtonPanel.GetComponentInChildren<Button>(true).gameObject.GetComponent<RectTransform>();
        bool isRankingButtonActive = rankingButtonPanel.gameObject.activeSelf;
        bool isInfoButtonActive = infoButtonPanel.gameObject.activeSelf;

        if (isRankingButtonActive && isInfoButtonActive) {
            SetupRectAnchorsAndDimensions(rankingButtonRectTransform, 1, 1, 120, 95);
            SetupRectAnchorsAndDimensions(infoButtonRectTransform, 0, 1, 120, 95);
        } else if (isRankingButtonActive && !isInfoButtonActive) {
            SetupRectAnchorsAndDimensions(rankingButtonRectTransform, 0.5f, 1, 200, 95);
        } else if (!isRankingButtonActive && isInfoButtonActive) {
            SetupRectAnchorsAndDimensions(infoButtonRectTransform, 0.5f, 1, 200, 95);
        }
    }
    /// <summary>
    /// Setting anchors and pivot to the same point makes sizeDelta the absolute size, growing from
    /// that point.
    /// </summary>
    void SetupRectAnchorsAndDimensions(RectTransform rect, float anchorsAndPivotX, float anchorsAndPivotY, float width, float height) {
        rect.anchorMin = new Vector2(anchorsAndPivotX, anchorsAndPivotY);
        rect.anchorMax = new Vector2(anchorsAndPivotX, anchorsAndPivotY);
        rect.pivot = new Vector2(anchorsAndPivotX, anchorsAndPivotY);
        rect.sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Adding the component runs its Awake at once, which caches this panel before the request is
    /// sent.
    /// </summary>
    void GetTournamentGameFromServer() {
        if (gridPanelNetworking == null) {
            gridPanelNetworking = gameObject.AddComponent<OnlineTournamentGridPanelNetworking>();
        }
        if (gridPanelNetworking != null) {
            gridPanelNetworking.GetTournamentGame(tournamentData.id);
        }
    }

    public void InitializePanelWithTournamentGameData(NetworkGameRoomData data) {
        gameRoomData = data;
        // Assumes the local player is listed in data.users, because FindLocalUser returns null
        // when no name matches.
        int userMovesCount = FindLocalUser(data.users).moves.Count;

        if (IsStateGetPrize()) {
            SetupStateGetPrize();
            panelState = State.GetPrize;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else if (IsStateWaitForPrize(userMovesCount)) {
            SetupStateWaitForPrize();
            panelState = State.WaitForPrize;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else if (userMovesCount == data.current_round + 1) {
            SetupStateNextRoundInfo();
            panelState = State.NextRoundInfo;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();

        } else {
            SetupStateJump();
            panelState = State.Jump;
            tournamentCanvasController.IncrementNumberOfInitializedPanels();
        }
        // The ranking receives the room data whatever state was chosen.
        tournamentCanvasController.onlineTournamentRanking.TournamentRoomDataUpdate(data, tournamentData.id);
    }

    /// <summary>
    /// Points are charged only after the server confirms registration, not when the player presses
    /// the button.
    /// </summary>
    public void OnRegisterToTournamentSuccess() {
        //payment
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        userPreferences.playerData.jumperData.unusedPoints -= tournamentData.price;
        userPreferences.Save(false);
        FindObjectOfType<MoneyAndPointsUpdater>().updatePoints();

        tournamentCanvasController.GetActiveTournaments();

        DateTime timeOfTournamentEnd = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[tournamentData.series_times.Count - 1].endTime);
        // Seconds until the last series ends: if it ends at 20:00 and it is 19:00 now, the reward
        // notification is set 3600 s ahead.
        int secondsLeftUntilTournamentEnd = (int)(timeOfTournamentEnd - DateTime.Now).TotalSeconds;
        Singleton<Globals>.instance.localPushNotificationsController.SetTournamentRewardWhenFinished(secondsLeftUntilTournamentEnd, tournamentData.id);
    }

    public void OnTryingToRegisterToTournament() {

        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        if (userPreferences == null)
            return;

        // The check uses >=, so a price of 50 with exactly 50 unused points is allowed. The points
        // are not deducted here.
        if (userPreferences.playerData.jumperData.unusedPoints >= tournamentData.price) {
            OnlineTournamentGridPanelNetworking panelNetworking = GetPanelNetworkingComponent();
            panelNetworking.RegisterUserToTournament(tournamentData.id);

            tournamentCanvasController.ResetUpdatingTournamentsData();

            //change regsiter button present with 'loading' animation
            GameObject loadingIndicator = Instantiate(Resources.Load("LoadingIndicator"), stateButtonOrigin) as GameObject;
            loadingIndicator.GetComponent<LoadingIndicatorController>().SetIndicatorAppearance(true, 0.5f);
            Destroy(stateButton);
        } else {
            //Show the shop window
            IAPPanelController.CrateIAPPanel(IAPPanel.SKILL);
        }
    }

    /// <summary>
    /// Refunds the same price that OnRegisterToTournamentSuccess deducted and cancels the reward
    /// notification set there.
    /// </summary>
    public void OnUnregisterFromTournamentSuccess() {
        //return funds
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        userPreferences.playerData.jumperData.unusedPoints += tournamentData.price;
        userPreferences.Save(false);
        FindObjectOfType<MoneyAndPointsUpdater>().updatePoints();

        tournamentCanvasController.GetActiveTournaments();

        Singleton<Globals>.instance.localPushNotificationsController.RemoveTournamentRewardWhenFinished(tournamentData.id);
    }

    /// <summary>
    /// Reuses an existing networking component before adding one, then stores it in the shared
    /// field.
    /// </summary>
    OnlineTournamentGridPanelNetworking GetPanelNetworkingComponent() {
        gridPanelNetworking = GetComponent<OnlineTournamentGridPanelNetworking>();
        if (gridPanelNetworking == null) {
            gridPanelNetworking = gameObject.AddComponent<OnlineTournamentGridPanelNetworking>();
        }
        return gridPanelNetworking;
    }

    /// <summary>
    /// Matches by player name, looking up UserPreferences again on every iteration.
    /// </summary>
    NetworkUser FindLocalUser(List<NetworkUser> users) {
        foreach (NetworkUser user in users) {
            if (user.name == FindObjectOfType<UserPreferences>().playerData.playerName) {
                return user;
            }
        }
        return null;
    }

    /// <summary>
    /// Compares each entry's Lang with the device language name; the last match wins, and the
    /// result is an empty string when no entry matches.
    /// </summary>
    string GetTranslatedTournamentName() {
        string nameTranslated = string.Empty;
        foreach (var item in tournamentData.client_data.tournament_names) {
            if (item.Lang == GameLanguage.GetSystemLanguageForDevice().ToString()) {
                nameTranslated = item.Name;
            }
        }
        return nameTranslated;
    }

    /// <summary>
    /// The button is disabled for 0.5 s so a quick second tap does not open another info panel.
    /// </summary>
    public void OnInfoButtonPressed() {
        infoButtonPanel.GetComponentInChildren<Button>().interactable = false;
        StartCoroutine(UnlockButtonInteraction(infoButtonPanel.GetComponentInChildren<Button>(), 0.5f));

        GameObject tournamentInfoPanel = TournamentInfoPanelController.CreateTournamentInfoPanel();
        TournamentInfoPanelController tournamentInfoPanelController = tournamentInfoPanel.GetComponent<TournamentInfoPanelController>();
        HillsManager hillsManager = new HillsManager();

        SetTournamentDataOnInfoPanel(tournamentInfoPanelController, hillsManager);
        SetRequiredRankInfoOnInfoPanel(tournamentInfoPanelController);
        SetPrizesOnInfoPanel(tournamentInfoPanelController);
        CreateComingTournamentsScheduleOnInfoPanel(tournamentInfoPanelController, hillsManager);
    }

    void SetTournamentDataOnInfoPanel(TournamentInfoPanelController tournamentInfoPanelController, HillsManager hillsManager) {
        DateTime dateTournamentStart = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.begin_date);
        DateTime dateRoundOneStart = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(tournamentData.series_times[0].startTime);
        string tournamentDate = dateTournamentStart.ToString("dd.MM.yyyy");
        string roundOneStartTime = dateRoundOneStart.ToString("HH:mm");
        // Builds the hill label from the first hill, e.g. a construction point of 120 gives the
        // name followed by " K120".
        string resultHill = hillsManager.GetHill(tournamentData.hills[0]).name + " K" + hillsManager.GetHill(tournamentData.hills[0]).constructionPoint;
        tournamentInfoPanelController.SetTournamentData(tournamentName.text, tournamentDate, roundOneStartTime, resultHill);
    }

    void SetRequiredRankInfoOnInfoPanel(TournamentInfoPanelController tournamentInfoPanelController) {
        RankedDataController rankedDataController = FindObjectOfType<RankedDataController>();
        string rankRequired = rankedDataController.GetRankNameByPoints(tournamentData.minimal_rank);
        Sprite rankIcon = rankedDataController.GetRankIcon(false, tournamentData.minimal_rank);
        tournamentInfoPanelController.SetRequiredRankInfo(rankRequired, rankIcon);
    }

    void SetPrizesOnInfoPanel(TournamentInfoPanelController tournamentInfoPanelController) {
        ItemTypeTile itemTypeTileComponent = tournamentInfoPanelController.GetComponent<ItemTypeTile>();
        ChestTypeTile chestTypeTileComponent = tournamentInfoPanelController.GetComponent<ChestTypeTile>();

        foreach (NetworkOnlineTournamentPrize prize in tournamentData.client_data.tournament_prizes) {
            // Counts only non-chest rewards, and slotId numbers only those. With two items and one
            // chest, the count is 2 and the items get slots 0 and 1.
            int numberOfRewardsToDisplay = prize.Rewards.Count;
            int slotId = 0;

            foreach (NetworkOnlineTournamentReward reward in prize.Rewards) {
                if (reward.Type.Equals("CHEST", StringComparison.OrdinalIgnoreCase)) {
                    numberOfRewardsToDisplay--; //we need to decrement it because chest is probably beyond the rest of the items and doesn't matter
                }
            }

            foreach (NetworkOnlineTournamentReward reward in prize.Rewards) {
                if (reward.Type.Equals("CHEST", StringComparison.OrdinalIgnoreCase)) {
                    Sprite chestSprite = chestTypeTileComponent.GetChestTypeSprite((LootBoxType)reward.Value);
                    tournamentInfoPanelController.CreateChestSlot(prize.Place, chestSprite);
                } else {
                    // The type string is matched to ItemType ignoring case; Enum.Parse throws
                    // ArgumentException for a name that ItemType does not contain.
                    var convertedItemType = (ItemType)Enum.Parse(typeof(ItemType), reward.Type, true);
                    Sprite rewardSprite = itemTypeTileComponent.GetItemSprite(convertedItemType, reward.Value);

                    if (itemTypeTileComponent.IsTileWithText(convertedItemType)) {
                        GameObject textAndImageSlot = tournamentInfoPanelController.CreateSmallImageAndTextSlot(prize.Place, rewardSprite, reward.Value.ToString(), slotId, numberOfRewardsToDisplay);
                        itemTypeTileComponent.AdjustSpriteToTile(convertedItemType, textAndImageSlot);
                    } else {
                        GameObject onlyImageSlot = tournamentInfoPanelController.CreateSmallOnlyImageSlot(prize.Place, rewardSprite, slotId, numberOfRewardsToDisplay);
                        itemTypeTileComponent.AdjustSpriteToTile(convertedItemType, onlyImageSlot);
                    }
                    slotId++;
                }
            }
            // Needs a score entry for every prize place, read at Place minus one.
            tournamentInfoPanelController.CreateSmallSlotExp(prize.Place, tournamentScores[prize.Place - 1]);
        }
    }

    /// <summary>
    /// Groups series in pairs into one tile each. Even-indexed series start a tile with the date
    /// and the hill hills[index / 2], and odd-indexed series fill secondRoundDate. Five series
    /// therefore give three tiles using hills 0, 1 and 2.
    /// </summary>
    void CreateComingTournamentsScheduleOnInfoPanel(TournamentInfoPanelController tournamentInfoPanelController, HillsManager hillsManager) {
        var resultQueue = new List<TournamentInfoSchedule>();
        var scheduleTile = new TournamentInfoSchedule();
        int index = 0;

        foreach (NetworkOnlineTournamentsSeriesTimes series in tournamentData.series_times) {
            if (index % 2 == 0) {
                scheduleTile = new TournamentInfoSchedule();
                DateTime roundStartDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(series.startTime);
                DateTime roundEndDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(series.endTime);
                scheduleTile.firstRoundDate = roundStartDate.ToString("HH:mm") + " - " + roundEndDate.ToString("HH:mm");
                Hill hill = hillsManager.GetHill(tournamentData.hills[index / 2]);
                scheduleTile.dateAndHill = roundStartDate.ToString("dd.MM.yyyy") + "\t\t\t" + hill.name + " K" + hill.constructionPoint;
            } else {
                DateTime roundStartDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(series.startTime);
                DateTime roundEndDate = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(series.endTime);
                scheduleTile.secondRoundDate = roundStartDate.ToString("HH:mm") + " - " + roundEndDate.ToString("HH:mm");
            }

            index++;
            // Index has just been incremented, so this adds the tile right after its even-indexed
            // series; the following odd series then writes its times into scheduleTile.
            if (index % 2 == 1) {
                resultQueue.Add(scheduleTile);
            }
        }
        tournamentInfoPanelController.CreateComingTournamentsSchedule(resultQueue);
    }

    /// <summary>
    /// Opens the ranking and locks its button for 0.5 s against repeated taps.
    /// </summary>
    public void OnRankingButtonPressed() {
        tournamentCanvasController.onlineTournamentRanking.OnRankingButton(tournamentData.id);
        rankingButtonPanel.GetComponentInChildren<Button>().interactable = false;
        StartCoroutine(UnlockButtonInteraction(rankingButtonPanel.GetComponentInChildren<Button>(), 0.5f));
    }
    public void OnJumpButtonAction() {
        var jumpStateButton = stateButton.GetComponent<OnlineTournamentJumpStateButton>();
        // Floors the jump button's countdown, so 0.7 s becomes 0 and the press is ignored.
        int timeLeft = Mathf.FloorToInt((float)jumpStateButton.GetTimeLeft());
        if (timeLeft > 0) {
            OnPrizeButtonAction();
        }
    }
    /// <summary>
    /// Shared by the prize button and the jump button; both send the tournament id to the ranking's
    /// OnJumpButton.
    /// </summary>
    public void OnPrizeButtonAction() {
        tournamentCanvasController.onlineTournamentRanking.OnJumpButton(tournamentData.id);
        stateButton.GetComponentInChildren<Button>().interactable = false;
        StartCoroutine(UnlockButtonInteraction(stateButton.GetComponentInChildren<Button>(), 0.5f));
    }
    /// <summary>
    /// Runs as a coroutine on this component, so Unity stops it if the panel is deactivated or
    /// destroyed first.
    /// </summary>
    IEnumerator UnlockButtonInteraction(Button button, float time) {
        yield return new WaitForSeconds(time);
        button.interactable = true;
    }
}
