/*
 * Shows one Facebook friends-game room as a list entry and keeps it in step with room data from
 * the network. Start finds the scene controllers and named child UI, and SetUpGameWithRoomData,
 * which needs those references, picks one of four looks (finished, waiting, your turn,
 * disqualified) and builds one avatar per room user. UpdateGameWithRoomData later re-picks the
 * look and recolors the avatars already built. A coroutine counts timeLeft down each second and
 * disqualifies the player locally if their move is due when it runs out. A click either forgets
 * the room and fades the entry away, or opens a summary that receives score pushes until it calls
 * StopUpdatingSummary back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FbGameElementController : MonoBehaviour
{
    private UserPreferences               userPreferences;
    private Globals                       globals;
    private LanguageController            languageController;
    private FacebookController            facebookController;
    private SummaryMainMenuController     summaryMainMenuController;
    /// <summary>
    /// Handle of the countdown coroutine, kept so the finished and disqualified looks can stop it;
    /// it stays null when the room was already finished or the player disqualified at setup.
    /// </summary>
    private Coroutine                     updateTimeLeftCoroutine;
    
    public  NetworkGameRoomData           room;
    public  NetworkUser                   localUserData;
    /// <summary>
    /// True while the local user still owes a move in the current round; the countdown only
    /// disqualifies in that case.
    /// </summary>
    public  bool                          isGameReadyToJump;

    /// <summary>
    /// Seconds left as counted locally; the coroutine decrements it each second, and updates only
    /// overwrite it when they disagree by more than two.
    /// </summary>
    private int                           timeLeft;
    /// <summary>
    /// Once set, nothing here clears it; it makes clicks forget the room and stops photo updates.
    /// </summary>
    private bool                          isPlayerDisqualified;
    /// <summary>
    /// True while a summary opened from this entry is showing, so room updates push new scores to
    /// it.
    /// </summary>
    private bool                          updateSummary;
    
    // UI Objects
    private Text                          hillsCounterText;
    private Text                          timeLeftText;
    private Text                          infoPanelText;
    private Image                         topPartImage;
    private Image                         middlePartImage;
    private Color                         middlePartNormalColor;
    private Color                         middlePartDarkColor;
    private Image                         timePanelImage;
    private Color                         timePanelDarkColor;
    private Color                         timePanelNormalColor;
    private Color                         timePanelHurryUpColor;
    private Color                         timePanelFinishedColor;
    private Image                         infoPanelImage;
    private Color                         infoPanelDarkColor;
    private Color                         infoPanelNormalColor;
    private Color                         infoPanelHurryUpColor;
    private Color                         infoPanelFinishedColor;
    private GameObject                    playerAvatar;
    private Transform                     playersList;
    /// <summary>
    /// Tint for the local user's avatar; friendActiveImage tints the others in the jump and
    /// finished looks, friendInactiveImage in the waiting look.
    /// </summary>
    private Color                         playerImage;
    private Color                         friendActiveImage;
    private Color                         friendInactiveImage;
    private GameObject                    disqualifiedPanel;
    private FbGameElementDisqualification disqualificationController;
    private Image                         jumpButton;
    private Image                         finishedButton;
    private Image                         jumpQuicklyButton;
    
    private void Start()
    {
        // DefineConnections has to run first because the photo subscription uses
        // facebookController.
        DefineConnections();
        SetPhotosDownloadCallback();
    }

    public void DefineConnections()
    {
        userPreferences             = FindObjectOfType<UserPreferences>();
        globals                     = FindObjectOfType<Globals>();
        languageController          = FindObjectOfType<LanguageController>();
        facebookController          = FindObjectOfType<FacebookController>();
        summaryMainMenuController   = FindObjectOfType<SummaryMainMenuController>();

        // Each lookup names a child in this entry's hierarchy, so renaming one in the prefab needs
        // the same change here.
        hillsCounterText            = transform.FindDeepChild("FbGameElement_CurrentHillText").GetComponent<Text>();
        topPartImage                = transform.FindDeepChild("FbGameElement_TopPart").GetComponent<Image>();
        middlePartImage             = transform.FindDeepChild("FbGameElement_MiddlePart").GetComponent<Image>();
        timeLeftText                = transform.FindDeepChild("FbGameElement_TimePanelText").GetComponent<Text>();
        timePanelImage              = transform.FindDeepChild("FbGameElement_TimePanel").GetComponent<Image>();
        infoPanelImage              = transform.FindDeepChild("FbGameElement_InfoPanel").GetComponent<Image>();
        infoPanelText               = transform.FindDeepChild("FbGameElement_InfoPanelText").GetComponent<Text>();
        playersList                 = transform.FindDeepChild("FbGameElement_Players").transform;
        disqualifiedPanel           = transform.FindDeepChild("FbGameElement_DisqualificationPanel").gameObject;
        jumpButton                  = transform.FindDeepChild("FbGameElement_JumpButton").GetComponent<Image>();
        finishedButton              = transform.FindDeepChild("FbGameElement_FinishedButton").GetComponent<Image>();
        jumpQuicklyButton           = transform.FindDeepChild("FbGameElement_JumpQuicklyButton").GetComponent<Image>();

        // Prefab instantiated once per room user by GenerateAvatars.
        playerAvatar                = Resources.Load<GameObject>("FbGame/FbGamePlayerImage");
    }
    
    protected void SetPhotosDownloadCallback()
    {
        // If the friends list is already there, SetUpGameWithRoomData applies photos directly;
        // otherwise they wait for this event, and UpdateFacebookPhotos unsubscribes itself when it
        // fires.
        if(!facebookController.IsFriendsListDownloaded())
        {
            facebookController.OnFriendsPhotosDownloaded += UpdateFacebookPhotos;
        }
    }

    /// <summary>
    /// Called at the start of SetUpGameWithRoomData; UpdateGameWithRoomData reuses these values, so
    /// setup must come first.
    /// </summary>
    private void PrepareColors()
    {
        middlePartNormalColor       = new Color(0.012f, 0.204f, 0.435f);
        middlePartDarkColor         = new Color(0.337f, 0.439f, 0.529f);

        timePanelDarkColor          = new Color(0.337f, 0.439f, 0.529f);
        timePanelNormalColor        = new Color(0.988f, 0.557f, 0.173f);
        timePanelHurryUpColor       = new Color(0.671f, 0.149f, 0.318f);
        timePanelFinishedColor      = new Color(0.478f, 0.718f, 0.125f);

        infoPanelDarkColor          = new Color(0.29f, 0.388f, 0.475f);
        infoPanelNormalColor        = new Color(0.988f, 0.702f, 0.196f);
        infoPanelHurryUpColor       = new Color(0.929f, 0.286f, 0.38f);
        infoPanelFinishedColor      = new Color(0.718f, 0.886f, 0.267f);
        
        playerImage                 = new Color(1f, 1f, 1f);
        // Color32 converts to Color by dividing each channel by 255, so 137 becomes about 0.537.
        friendActiveImage           = new Color32(028, 137, 211, 255);
        friendInactiveImage         = new Color32(064, 086, 102, 255);
    }
    
    /// <summary>
    /// Builds the entry from scratch: stores the room, seeds the countdown, picks a look and
    /// creates the avatars.
    /// </summary>
    public void SetUpGameWithRoomData(NetworkGameRoomData roomData)
    {
        PrepareColors();

        room                        = roomData;
        timeLeft                    = roomData.time_left;
        localUserData               = FindLocalUser(roomData);

        // A room without the local user's Facebook id destroys this entry and skips the rest.
        if (localUserData == null)
        {
            Destroy(gameObject);
            return;
        }
        
        // Any value other than 1 is treated as disqualified.
        if (localUserData.is_connected == 1)
        {
            if(room.finished == 1)
            {
                SetUpFinishedElement();
            }
            else
            {
                // Rounds count from zero, so holding current_round + 1 moves means this round's
                // move is already in: with current_round 2, three moves means waiting and two
                // means it is the player's turn.
                if (localUserData.moves.Count == roomData.current_round + 1)
                {
                    SetUpWaitingGameElement();
                    isGameReadyToJump = false;
                }
                else
                {
                    SetUpJumpGameElement();
                    isGameReadyToJump = true;
                }

                timeLeftText.text           = roomData.time_left.ToString();
                // The countdown runs only for unfinished rooms; StartCoroutine runs it up to its
                // first wait at once, so the raw number set just above is replaced straight away.
                updateTimeLeftCoroutine     = StartCoroutine(UpdateTimeLeft());
            }

            // The hill index counts from zero: index 0 of 5 hills shows "1 / 5".
            hillsCounterText.text = (roomData.current_hill_index + 1) + " / " + roomData.hills.Count;

            // Photos are applied now if the friends list is downloaded, otherwise by the event
            // subscribed in Start.
            if (facebookController.IsFriendsListDownloaded())
            {
                UpdateFacebookPhotos();
            }
        }
        else
        {
            // A disqualified entry gets no countdown, avatars or hill text.
            isPlayerDisqualified    = true;
            SetUpDisqualifiedElement();
        }
    }

    /// <summary>
    /// Hides all three buttons and shows both panels; each look then enables only what it needs.
    /// </summary>
    private void ResetImages()
    {
        jumpButton.enabled              = false;
        finishedButton.enabled          = false;
        jumpQuicklyButton.enabled       = false;
        timePanelImage.enabled          = true;
        infoPanelImage.enabled          = true;
    }
    
    private void SetUpWaitingGameElement(bool updating = false)
    {        
        ResetImages();

        // Comparing the sprite name avoids reloading it from Resources on every update.
        if(topPartImage.sprite.name != "facebook_list_top_dark")
        {
            topPartImage.sprite         = Resources.Load<Sprite>("facebook_list_top_dark");
        }

        middlePartImage.color           = middlePartDarkColor;
        timePanelImage.color            = timePanelDarkColor;
        infoPanelImage.color            = infoPanelDarkColor;
        
        infoPanelText.fontSize          = 19;
        infoPanelText.text              = languageController.GetLocalizedString("FbGame_WaitForOtherPlayersToJump");
        
        // First setup instantiates avatars; updates recolor the ones already under playersList.
        if (!updating)
        {
            GenerateAvatars(friendInactiveImage, room);
        }
        else
        {
            UpdateAvatars(friendInactiveImage, room);
        }
    }
    
    private void SetUpJumpGameElement(bool updating = false)
    {
        ResetImages();

        if(topPartImage.sprite.name != "facebook_list_top")
        {
            topPartImage.sprite         = Resources.Load<Sprite>("facebook_list_top");
        }
        
        middlePartImage.color           = middlePartNormalColor;
        
        infoPanelText.fontSize          = 30;
        infoPanelText.text              = languageController.GetLocalizedString("FbGame_PlayerTurn");

        // Uses the room's time_left, not the local countdown: under 1800 seconds (30 minutes) the
        // quick-jump button replaces the normal one, and both branches hide the panels so the
        // button takes their place.
        if (room.time_left < 1800)
        {
            jumpQuicklyButton.enabled   = true;
            timePanelImage.enabled      = false;
            infoPanelImage.enabled      = false;
        }
        else
        {
            jumpButton.enabled          = true;
            timePanelImage.enabled      = false;
            infoPanelImage.enabled      = false;
        }
        
        if (!updating)
        {
            GenerateAvatars(friendActiveImage, room);
        }
        else
        {
            UpdateAvatars(friendActiveImage, room);
        }
    }
    
    private void SetUpDisqualifiedElement()
    {
        // Stopping the countdown keeps it from running the time-out path again after
        // disqualification.
        if(updateTimeLeftCoroutine != null)
        {
            StopCoroutine(updateTimeLeftCoroutine);
        }

        // No photo updates are wanted for a disqualified entry.
        RemoveUpdateFbPhotosDelegate();
        
        // This runs on every disqualified update, so the check keeps the components from being
        // added twice; the CanvasGroup is what FbGameElementDisqualification fades, and
        // disqualificationController keeps the reference from the first call.
        if(gameObject.GetComponent<FbGameElementDisqualification>() == null)
        {
            disqualificationController          = gameObject.AddComponent<FbGameElementDisqualification>();
            gameObject.AddComponent<CanvasGroup>();
        }

        middlePartImage.gameObject.SetActive(false);
        topPartImage.gameObject.SetActive(false);
        timePanelImage.gameObject.SetActive(false);
        infoPanelImage.gameObject.SetActive(false);

        disqualifiedPanel.SetActive(true);
    }

    private void SetUpLocallyDisqualifiedElement()
    {
        // Changes only the current room object; the next UpdateGameWithRoomData replaces
        // localUserData with the user from the new room data.
        localUserData.is_connected = 0;
        SetUpDisqualifiedElement();
    }

    /// <summary>
    /// Stops the countdown, shows the finished button and reuses timeLeftText for the show-score
    /// prompt.
    /// </summary>
    private void SetUpFinishedElement(bool updating = false)
    {
        ResetImages();

        if(updateTimeLeftCoroutine != null)
        {
            StopCoroutine(updateTimeLeftCoroutine);
        }

        if(topPartImage.sprite.name != "facebook_list_top")
        {
            topPartImage.sprite         = Resources.Load<Sprite>("facebook_list_top");
        }
        
        middlePartImage.color           = middlePartNormalColor;
        
        infoPanelText.fontSize          = 30;
        infoPanelText.text              = languageController.GetLocalizedString("FbGame_FinishedGame_TheEnd");
        infoPanelImage.enabled          = false;
        
        timeLeftText.fontSize           = 20;
        timeLeftText.text               = languageController.GetLocalizedString("FbGame_FinishedGame_ShowScore");
        timePanelImage.enabled          = false;

        finishedButton.enabled          = true;
        
        if (!updating)
        {
            GenerateAvatars(friendActiveImage, room);
        }
        else
        {
            UpdateAvatars(friendActiveImage, room);
        }
    }
    
    /// <summary>
    /// Same decision as SetUpGameWithRoomData, but it recolors existing avatars, starts no
    /// countdown and expects the local user to be in roomData. Outside the finished look it also
    /// pushes scores to an open summary.
    /// </summary>
    public void UpdateGameWithRoomData(NetworkGameRoomData roomData)
    {
        // Small drift is ignored so the display does not jump: local 100 against server 99 keeps
        // 100, against server 96 it becomes 96.
        if (Mathf.Abs(timeLeft - roomData.time_left) > 2)
        {
            timeLeft                    = roomData.time_left;
        }
        
        room                            = roomData;
        localUserData                   = FindLocalUser(roomData);
        
        if (localUserData.is_connected == 1)
        {
            if (room.finished == 1)
            {
                SetUpFinishedElement(true);
            }
            else
            {
                if (localUserData.moves.Count == roomData.current_round + 1)
                {
                    SetUpWaitingGameElement(true);
                    isGameReadyToJump           = false;
                    UpdateSummary();
                }
                else
                {
                    SetUpJumpGameElement(true);
                    UpdateSummary();
                    isGameReadyToJump           = true;
                }
            }

            hillsCounterText.text               = (roomData.current_hill_index + 1) + " / " + roomData.hills.Count;
        }
        else
        {
            isPlayerDisqualified                = true;
            SetUpDisqualifiedElement();
            UpdateSummary();
        }
    }

    /// <summary>
    /// Runs until stopped. Above zero it shows the formatted time and decrements once a second. At
    /// zero, a player whose move is due is disqualified locally; otherwise the text holds at "1 s"
    /// and each pass waits two seconds, one here and one at the end.
    /// </summary>
    private IEnumerator UpdateTimeLeft()
    {
        while (true)
        {
            if (timeLeft < 1)
            {
                if(isGameReadyToJump)
                {
                    isPlayerDisqualified    = true;
                    SetUpLocallyDisqualifiedElement();
                    UpdateSummary();
                }
                else
                {
                    timeLeftText.text       = "1 s";
                    yield return  new WaitForSeconds(1);
                }
            }
            else
            {
                // Leading zero units are dropped: 3725 seconds shows 1:02:05, 125 shows 2:05 and
                // 45 shows "45 s".
                TimeSpan time               = TimeSpan.FromSeconds(timeLeft);
                var     timeInString        =  string.Empty;
                if(time.Hours > 0)
                {
                    timeInString            = string.Format("{0}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
                }
                else if(time.Minutes > 0)
                {
                    timeInString            = string.Format("{0}:{1:D2}", time.Minutes, time.Seconds);
                }
                else
                {
                    timeInString            = string.Format("{0}", time.Seconds) + " s";
                }
                timeLeftText.text           = timeInString;

                timeLeft--;
            }
            yield return new WaitForSeconds(1);
        }
    }
    
    /// <summary>
    /// Returns the first user whose Facebook id matches the logged-in user, or null when none does.
    /// </summary>
    private NetworkUser FindLocalUser(NetworkGameRoomData roomData)
    {
        for (var i = 0; i < roomData.users.Count; i++)
        {
            if (roomData.users[i].facebook_id == facebookController.GetUserId())
            {
                return roomData.users[i];
            }
        }

        return null;
    }

    public void OnPanelClick()
    {
        var friendsGameControllerNetwork = FindObjectOfType<FriendsGameControllerNetwork>();
        // isPlayerDisqualified is only set right before SetUpDisqualifiedElement, so
        // disqualificationController is assigned by then; the fade destroys this entry when it
        // ends.
        if (isPlayerDisqualified)
        {
            friendsGameControllerNetwork.ForgetFriendsRoom(room.room_id);
            disqualificationController.FadeOutPanel();
        }
        else
        {
            // Set before opening so room updates reach the summary until it calls
            // StopUpdatingSummary.
            updateSummary = true;
            summaryMainMenuController.showSummary(room, StopUpdatingSummary);
        }
    }
    
    private void UpdateSummary()
    {
        if (updateSummary)
        {
            summaryMainMenuController.UpdateScore(room);
        }
    }

    public void StopUpdatingSummary()
    {
        updateSummary = false;
    }

    /// <summary>
    /// Removing a handler that was never added leaves a C# event unchanged, so repeated calls
    /// change nothing.
    /// </summary>
    public void RemoveUpdateFbPhotosDelegate()
    {
        facebookController.OnFriendsPhotosDownloaded -= UpdateFacebookPhotos;
    }
    
    /// <summary>
    /// Adds one avatar per user in room.users order; UpdateAvatars and UpdateFacebookPhotos later
    /// find a user's avatar by that index, so the user list must keep its order and count between
    /// updates.
    /// </summary>
    private void GenerateAvatars(Color colorScheme, NetworkGameRoomData room)
    {
        foreach (var user in room.users)
        {
            if (user.facebook_id == facebookController.GetUserId())
            {
                var avatar = Instantiate(playerAvatar);
                // SetParent keeps the world transform by default, so the scale is reset to one
                // under the list.
                avatar.transform.SetParent(playersList);
                avatar.transform.localScale     = Vector3.one;
                // Colors
                var images = avatar.GetComponentsInChildren<Image>();
                // images[1] is the second Image found in the avatar and takes the tint, while
                // images[0] gets the photo in UpdateFacebookPhotos, so the prefab needs at least
                // two.
                images[1].color = playerImage;
            }
            else
            {
                var avatar = Instantiate(playerAvatar);
                avatar.transform.SetParent(playersList);
                avatar.transform.localScale       = Vector3.one;
                // Colors
                var images = avatar.GetComponentsInChildren<Image>();
                images[1].color = colorScheme;
            }
        }
    }
    
    /// <summary>
    /// Recolors in place: child i of playersList must belong to room.users[i].
    /// </summary>
    private void UpdateAvatars(Color colorScheme, NetworkGameRoomData room)
    {
        for (var i = 0; i < room.users.Count; i++)
        {
            var user = room.users[i];
            if (user.facebook_id == facebookController.GetUserId())
            {
                GameObject avat = playersList.GetChild(i).gameObject;
                var images      = avat.GetComponentsInChildren<Image>();
                images[1].color = playerImage;
            }
            else
            {
                GameObject avat = playersList.GetChild(i).gameObject;
                var images      = avat.GetComponentsInChildren<Image>();
                images[1].color = colorScheme;
            }
        }
    }

    private void UpdateFacebookPhotos()
    {
        // Unsubscribing first makes the event apply photos only once.
        RemoveUpdateFbPhotosDelegate();
        
        // Disqualified entries skip photos.
        if (!isPlayerDisqualified)
        {
            for (var i = 0; i < room.users.Count; i++)
            {
                var user = room.users[i];
                if (user.facebook_id == facebookController.GetUserId())
                {
                    var avat = playersList.GetChild(i).gameObject;
                    var images = avat.GetComponentsInChildren<Image>();
                    // The local user gets their own photo, everyone else the photo stored for
                    // their Facebook id.
                    images[0].sprite = facebookController.GetCurrentUserPhoto();
                }
                else
                {
                    var avat = playersList.GetChild(i).gameObject;
                    var images = avat.GetComponentsInChildren<Image>();
                    images[0].sprite = facebookController.GetFriendPhoto(user.facebook_id);
                }
            }
        }
    }
}
