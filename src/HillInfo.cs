/*
 * Drives the hill info panel. ShowInfo fills the name, K point, local record, photo and medal from
 * hill data. It also asks the server for the world record and starts a coroutine that waits for
 * the friends' record. The server answer arrives in OnMessageReceived, which stores it in the
 * records manager, uploads the local record when it is higher and updates the world record labels.
 * The play buttons build a single-player GameInfo for the chosen hill and start the loading
 * animation into the game scene. They do this unless the loot box inventory is full and the
 * warning has not yet been shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Zawiera metody obsługujące panel skoczni
/// </summary>
public class HillInfo : MonoBehaviour, INetworkReciver
{
    [Header("Sprites")]
    public Sprite redPanelSprite;
    public Sprite redPhotoFrame;

    [Header("Components")]
    public Transform friendsRecordDots;

    /// <summary>
    /// Id wybranej skoczni
    /// </summary>
    private string hill = string.Empty;
    /// <summary>
    /// Unit suffix for distances, set in Awake from the device system language.
    /// </summary>
    private string distanceOffset = string.Empty;
    private bool isBossLevel;

    /// <summary>
    /// Obiekt zarządzający kontrolerem rozgrywki
    /// </summary>
    private Globals globals;

    /// <summary>
    /// Obiekt zarządzający ustawieniami użytkownika
    /// </summary>
    private UserPreferences userPreferences;

    /// <summary>
    /// słownik przechowujący etykiety zawierające informcje na temat skoczni
    /// </summary>
    private Dictionary<string, Text> labels;
    private RecordsManagerNew recordsManager;
    private Animator worldRecordDotAnimation;
    private Animator friendsRecordDotAnimation;

    private LootBoxesManager lootBoxesManager;
    private Image hillBg;
    /// <summary>
    /// Text color for the name and K point; white unless the background sprite selects another.
    /// </summary>
    private Color hillInfoColor = Color.white;

    void Awake()
    {
        recordsManager = Singleton<RecordsManagerNew>.instance;
        lootBoxesManager = FindObjectOfType<LootBoxesManager>();

        SetDistanceOffset();
        hillBg = transform.FindDeepChild("HillBg").GetComponent<Image>();
    }

    private void SetDistanceOffset()
    {
        if (GameLanguage.GetSystemLanguageForDevice() == SystemLanguage.Russian)
        {
            distanceOffset = " м";
        }
        else
        {
            distanceOffset = " m";
        }
    }

    void Update()
    {
        // Escape, which Unity also reports for the Android back key, plays the panel's disappear
        // animation, but only on Android and in the Windows editor.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.platform == RuntimePlatform.Android
                    || Application.platform == RuntimePlatform.WindowsEditor)
            {
                GetComponent<Animator>().SetTrigger("Disapear");
            }
        }
    }

    /// <summary>
    /// Wyświetla informacje zawarte w panelu skoczni
    /// </summary>
    /// <param name="hill">Lp skoczni</param>
    /// <param name="medalType">określa czy gracz zdobył medal</param>
    public void ShowInfo(string hill, bool isBossLevel, MEDAL_TYPE medalType)
    {
        // hill is the hill id as a numeric string; int.Parse here and in the record requests
        // rejects anything else.
        this.hill = hill;
        this.isBossLevel = isBossLevel;

        if (globals == null)
        {
            globals = FindObjectOfType<Globals>();
        }

        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }

        // The dot animators are looked up by name across the scene before the request, since the
        // response handler and the friend coroutine end their animations.
        worldRecordDotAnimation = GameObject.Find("GlobalRecord").GetComponent<Animator>();
        friendsRecordDotAnimation = GameObject.Find("FriendsRecord").GetComponent<Animator>();
        RequestWorldRecord();

        labels = new Dictionary<string, Text>();

        // Labels are keyed by the name of each child Text, and the code below reads Name,
        // ConstructionPoint, LocalValue, WorldValue, WorldPlayerName and FriendRecordDistance.
        // Names must be unique, because Dictionary.Add throws on a duplicate key.
        Text[] texts = GetComponentsInChildren<Text>();
        for (int index = 0; index < texts.Length; index++)
        {
            labels.Add(texts[index].name, texts[index]);
        }

        HillsManager hillsManager = new HillsManager();
        Hill hillData = hillsManager.GetHill(int.Parse(hill));

        // The background is set first because it chooses the hillInfoColor that the name and K
        // point labels take.
        SetHillBackgroundInfo(hillData);
        labels["Name"].text = hillData.name;
        labels["Name"].color = hillInfoColor;
        labels["ConstructionPoint"].text = "K " + hillData.constructionPoint.ToString();
        labels["ConstructionPoint"].color = hillInfoColor;

        RecordNew localRecordData = recordsManager.getRecord(this.hill);
        labels["LocalValue"].text = localRecordData.localRecord.ToString() + distanceOffset;

        Image skiPhoto = GameObject.Find("SkiImage").GetComponent<Image>();
        skiPhoto.sprite = Resources.Load<Sprite>("HillsMiniature/" + hillData.sprite);

		Image medalPhoto = GameObject.Find("MedalImage").GetComponent<Image>();

		// NONE hides the medal image; the other types show it with the matching sprite.
		switch(medalType)
		{
			case MEDAL_TYPE.NONE:
				medalPhoto.enabled = false;
			break;
			case MEDAL_TYPE.BRONZE:
				medalPhoto.enabled = true;
				medalPhoto.sprite = Resources.Load<Sprite>("medal_bronze_hill");
			break;
			case MEDAL_TYPE.SILVER:
				medalPhoto.enabled = true;
				medalPhoto.sprite = Resources.Load<Sprite>("medal_silver_hill");
			break;
			case MEDAL_TYPE.GOLD:
				medalPhoto.enabled = true;
				medalPhoto.sprite = Resources.Load<Sprite>("medal_gold_hill");
			break;
		}

        StartCoroutine(GetDataToInitializeFriendRecordLabel());
    }

    private void SetHillBackgroundInfo(Hill hill)
    {
        string bgSpriteName = hill.backgroundSprite;

        // An empty background name falls back to the first menu background, which also gives white
        // text. A name not in the switch below keeps the color from the previous call.
        if(bgSpriteName == string.Empty)
        {
            bgSpriteName = "MainMenuBackgrounds/ui_bg_1@0,5x";
        }

        hillBg.sprite = Resources.Load<Sprite>(bgSpriteName);

        switch (bgSpriteName)
        {
            case "MainMenuBackgrounds/ui_bg_1@0,5x": ColorUtility.TryParseHtmlString("#FFFFFF", out hillInfoColor); break;
            case "MainMenuBackgrounds/ui_bg_2@0,5x": ColorUtility.TryParseHtmlString("#0E709B", out hillInfoColor); break;
            case "MainMenuBackgrounds/ui_bg_3@0,5x": ColorUtility.TryParseHtmlString("#D87249", out hillInfoColor); break;
            case "MainMenuBackgrounds/ui_bg_4@0,5x": ColorUtility.TryParseHtmlString("#836599", out hillInfoColor); break;
        }
    }

    /// <summary>
    /// Ustawia dane potrzebne do rozpoczęcia rozgrywki
    /// </summary>
    public void setGameData()
    {
        //tworzenie listy graczy
        List<string> players = new List<string>();

        LanguageController lang = FindObjectOfType<LanguageController>();
        string defaultName = lang.GetLocalizedString("PlayerName");

        // The localized default name is used only when the stored player name is empty.
        if (userPreferences.playerData.playerName != string.Empty)
        {
            defaultName = userPreferences.playerData.playerName;
        }

        players.Add(defaultName);

        //tworzenie listy skoczni
        List<string> hills = new List<string>();
        hills.Add(hill);

        // Builds one player and one hill in single-player mode, with the boss flag taken from
        // ShowInfo.
        globals.gameInfo = new GameInfo(GameType.SINGLEPLAYER, hills, players, isBossLevel, 0);
    }

    /// <summary>
    /// Odtwarza dźwięk
    /// </summary>
    public void playSound()
    {
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }


    public void OnPlayButtonClick()
    {
        // Play proceeds when a loot box slot is free, or when the no-free-slot message has already
        // been shown once. Otherwise the message is shown and the flag is set, so the next press
        // goes straight to the game.
        if (lootBoxesManager.CanAddLootBoxToInventory() || userPreferences.playerData.noFreeLootBoxMessageShown)
        {
            setGameData();
            changeSceneGameRoom();
        }
        else
        {
            // Only one message instance exists at a time. Its play button gets the same two steps
            // as the direct path, in the same order.
            bool canShowError = FindObjectOfType<NoFreeLootBoxSlotsMessage>() == null;
            if (canShowError)
            {
                userPreferences.playerData.noFreeLootBoxMessageShown = true;
                GameObject prefab = Resources.Load<GameObject>("LootBoxes/PopUps/NoFreeLootBoxSlotsMessage");
                GameObject obj = Instantiate(prefab);
                obj.GetComponent<NoFreeLootBoxSlotsMessage>().SetActionOnPlayButtonClick(setGameData);
                obj.GetComponent<NoFreeLootBoxSlotsMessage>().SetActionOnPlayButtonClick(changeSceneGameRoom);
            }
        }
    }

    /// <summary>
    /// Przenosi do sceny GameRoom
    /// </summary>
    public void changeSceneGameRoom()
    {
        FindObjectOfType<AudioController>().MuteBackgroundMusic();
        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("GameRoom");
    }

    /// <summary>
    /// Przenosi do sceny TrainingScene
    /// </summary>
    public void changeSceneTrainingRoom()
    {
        FindObjectOfType<AudioController>().MuteBackgroundMusic();
        LoadingCanvasController loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        loadingCanvasController.StartLoadingCanvasAnimation("TrainingScene");
    }

    public void RequestWorldRecord()
    {
        // The request carries the hill id as JSON and names this object as sender; the reply is
        // handled in OnMessageReceived.
        HttpRequest worldRecordRequest = new HttpRequest();
        worldRecordRequest.requestType = HttpRequestType.GetHillRecord;
        worldRecordRequest.sender = this;

        NetworkGetHillRecord networkGetHillRecord = new NetworkGetHillRecord();
        networkGetHillRecord.hill_id = int.Parse(hill);
        worldRecordRequest.data = JsonUtility.ToJson(networkGetHillRecord);

        HttpNetworkManager.instance.HttpRequest(worldRecordRequest);
    }

    /// <summary>
    /// metoda obsługuje odpowiedź z serwera
    /// </summary>
    /// <param name="response">odpowiedź z serwera</param>
    public void OnMessageReceived(HttpResponse response)
    {
        // Replies of other types are ignored. On an error the labels still show whatever the
        // records manager already holds for this hill.
        if (response.requestType == HttpRequestType.GetHillRecord)
        {
            if (!response.IsError())
            {
                NetworkHill networkHill = JsonDecoder.FromJson<NetworkHill>(response.data);

                recordsManager.setNewWorldRecord(
                    networkHill.hill_id.ToString(),
                    networkHill.name,
                    networkHill.distance,
                    networkHill.profile,
                    true);

                // Runs after the server record is stored and compares it with the local record.
                CompareLocalAndGlobalRecordActualizeIfGreater(networkHill);
            }

            RecordNew record = recordsManager.getRecord(hill);

            if (labels["WorldValue"] != null)
            {
                labels["WorldValue"].text = record.worldRecord.ToString() + distanceOffset;
            }

            if (labels["WorldPlayerName"] != null)
            {
                labels["WorldPlayerName"].text = record.worldRecordName + " - ";
            }

            if (worldRecordDotAnimation != null)
            {
                worldRecordDotAnimation.SetTrigger("EndAnimation");
            }
        }
    }

    protected void CompareLocalAndGlobalRecordActualizeIfGreater(NetworkHill networkHillData)
    {
        RecordNew localRecordData = recordsManager.getRecord(networkHillData.hill_id.ToString());
        // Example: a local 135 against a server 130 sends the local record for upload; an equal or
        // lower local record does nothing.
        if (localRecordData.localRecord > networkHillData.distance)
        {
            NetworkHillsRecordsController.instance.SaveRecordForHill(networkHillData.hill_id);
        }
    }

    protected IEnumerator GetDataToInitializeFriendRecordLabel()
    {
        FacebookController facebookController = FindObjectOfType<FacebookController>();
        // Stays true only if the friends list is ready as soon as the record is available. In that
        // case the dots vanish at once instead of playing their end animation.
        bool hideDotsImmediately = true;

        FriendHillRecord hillRecord = Globals.instance.friendsRecordsController.GetFriendHillRecord(int.Parse(hill));
        if(hillRecord == null)
        {            
            // Without a cached friend record, one request is sent and the cache is polled every
            // 0.1 s until the record appears.
            Globals.instance.friendsRecordsController.GetHillsRecordsFromServer(new List<int>() { int.Parse(hill) });
            while (true)
            {                
                hillRecord = Globals.instance.friendsRecordsController.GetFriendHillRecord(int.Parse(hill));
                if (hillRecord != null)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        // Then waits in one-second steps until the friends list is downloaded.
        while (hillRecord == null || !facebookController.IsFriendsListDownloaded())
        {
            yield return new WaitForSeconds(1);            
            hideDotsImmediately = false;
        }

        if (hideDotsImmediately)
        {
            friendsRecordDots.gameObject.SetActive(false);
            friendsRecordDotAnimation.enabled = false;
            labels["FriendRecordDistance"].color = Color.white;
        }
        else if (friendsRecordDotAnimation != null)
        {
            friendsRecordDotAnimation.SetTrigger("EndAnimation");
        }

        InitializeFriendRecordLabel(hillRecord);
    }

    protected void InitializeFriendRecordLabel(FriendHillRecord hillRecordData)
    {
        Transform photoElements = transform.FindDeepChild("Photo");
        photoElements.gameObject.SetActive(true);

        FacebookController facebookController = FindObjectOfType<FacebookController>();
        Sprite photoSprite;
        string playerName;

        // When the record holder is the current user, their own photo and name are used. A
        // friend's record also swaps in the red frame and panel sprites. Only the first word of
        // the name is shown in either case.
        if (facebookController.GetUserId() == hillRecordData.facebook_id)
        {
            photoSprite = facebookController.GetCurrentUserPhoto();
            playerName = facebookController.GetCurrentUser().userName.Split(' ')[0];
        }
        else
        {
            photoSprite = facebookController.GetFriendPhoto(hillRecordData.facebook_id);
            playerName = facebookController.GetUserNameFromFacebookId(hillRecordData.facebook_id).Split(' ')[0];
            photoElements.FindDeepChild("PhotoBackground").GetComponent<Image>().sprite = redPhotoFrame;           
            transform.FindDeepChild("FriendsRecord").GetComponent<Image>().sprite = redPanelSprite;
        }

        photoElements.FindDeepChild("FbPhoto").GetComponent<Image>().sprite = photoSprite;

        if (labels["FriendRecordDistance"] != null)
        {
            // The text is the first name followed by " - 132.5 m" for a 132.5 record; the unit
            // here is the literal " m", not distanceOffset.
            labels["FriendRecordDistance"].text = playerName + " - " + hillRecordData.distance + " m";
        }
    }
}
