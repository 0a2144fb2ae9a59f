/*
 * Runs the end-of-match prize screen from Globals.prizeDataDTO. Awake resolves references and fits
 * the backgrounds and podium to the camera aspect. It also turns on podium figures for the
 * players, which needs the DTO already set. Start then fills in names, place, ranking bar, prize
 * tiles and victory sound, sends room and notification cleanup, and counts chest notifications.
 * Last, it nulls the DTO, so the data is used once. ShowPrizes reveals the slots SetAllPrizes
 * built one by one, then the Next button; OnClickNext loads the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrizeSceneController : MonoBehaviour
{
    private Globals globals;

    private Camera camera;
    /// <summary>
    /// Reference aspect, 16/9, against which object scales are authored.
    /// </summary>
    private float defaultScreenRatio = 1.77777778f;
    private float currentScreenRatio;

    private SpriteRenderer backgroundBot;
    private SpriteRenderer backgroundTop;
    private SpriteRenderer bgPodium;
    private Transform podium;

    private AudioController audioController;
    private ItemTypeTile itemTypeTile;
    private ChestTypeTile chestTypeTile;
    public Material grayScaleMaterial;

    public Color rankPositiveColor;
    public Color rankNegativeColor;
    private RankedDataController rankedController;
    private UserPreferences userPreferences;

    private Image rankBg;
    private Image rankImage;
    private Text rankText;

    /// <summary>
    /// Prize slots in reveal order; SetAllPrizes replaces this list and ShowPrizes empties it from
    /// the front.
    /// </summary>
    private List<GameObject> objectsToAnimate = new List<GameObject>();

    void Awake()
    {
        DefineConnections();

        // Must run after DefineConnections assigns camera and before any SetTransformScale call,
        // which reads this ratio.
        currentScreenRatio = camera.aspect;

        SetTransformScale(backgroundBot.transform, true);
        // Offsets by half the sprite's rendered bounds from the base point SetPosition computes;
        // the bounds are read after rescaling.
        SetPosition(backgroundBot.transform, backgroundBot.bounds.size.x / 2, backgroundBot.bounds.size.y / 2);

        SetTransformScale(backgroundTop.transform, true);
        // aspect * orthographicSize is half the visible world width, and 2 * orthographicSize is
        // the full height. With size 5 and aspect 1.78, x is 8.9 and y is 10 minus half the sprite
        // height.
        SetPosition(backgroundTop.transform, camera.aspect * camera.orthographicSize, 2f * camera.orthographicSize - backgroundTop.bounds.size.y / 2);

        SetPosition(bgPodium.transform, bgPodium.bounds.size.x / 2, 2f * camera.orthographicSize - bgPodium.bounds.size.y / 2);
        SetPositionForPodium();
        SetSkinsOnPodium(Singleton<Globals>.instance.prizeDataDTO.players);
    }

    void Start()
    {
        SetData();
    }

    /// <summary>
    /// Rescales the podium, then divides its old position by the new scale. With position (2, 1)
    /// and a new scale of 0.84, it moves to about (2.38, 1.19). If the scale is left unchanged, the
    /// division uses the old scale.
    /// </summary>
    private void SetPositionForPodium()
    {
        Vector3 position = podium.transform.position;
        SetTransformScale(podium.transform, false);
        float posx = position.x / podium.transform.localScale.x;
        float posy = position.y / podium.transform.localScale.y;
        podium.transform.position = new Vector3(posx, posy, podium.transform.position.z);
    }

    private void DefineConnections()
    {
        globals = Singleton<Globals>.instance;
        camera = FindObjectOfType<Camera>();
        audioController = FindObjectOfType<AudioController>();

        backgroundBot = TransformDeepChildExtension.FindDeepChild(transform, "Background_Bot").GetComponent<SpriteRenderer>();
        backgroundTop = TransformDeepChildExtension.FindDeepChild(transform, "Background_Top").GetComponent<SpriteRenderer>();
        bgPodium = TransformDeepChildExtension.FindDeepChild(transform, "BG_Podium").GetComponent<SpriteRenderer>();
        podium = TransformDeepChildExtension.FindDeepChild(transform, "Podium");

        rankBg = TransformDeepChildExtension.FindDeepChild(transform, "RankInfoBar_Image").GetComponent<Image>();
        rankImage = TransformDeepChildExtension.FindDeepChild(rankBg.transform, "RankImage").GetComponent<Image>();
        rankText = TransformDeepChildExtension.FindDeepChild(rankBg.transform, "RankText").GetComponent<Text>();

        rankedController = FindObjectOfType<RankedDataController>();
        userPreferences = FindObjectOfType<UserPreferences>();

        itemTypeTile = GetComponent<ItemTypeTile>();
        chestTypeTile = GetComponent<ChestTypeTile>();
    }

    private void SetTransformScale(Transform transform, bool canBeMoreThan1scale)
    {
        // Multiplies the scale by current/default aspect: scale 1 at aspect 2.0 becomes 1.125, and
        // at 4:3 it becomes 0.75. Only x is checked against 1, and a refused scale leaves the
        // transform untouched.
        Vector3 scale = (transform.localScale * currentScreenRatio) / defaultScreenRatio;
        if (scale.x <= 1 || canBeMoreThan1scale)
        {
            transform.localScale = scale;
        }
    }

    private void SetPosition(Transform transform, float x, float y)
    {
        // The parameter hides Component.transform, so this.transform is the controller. Its world
        // position is read as viewport coordinates; at x and y 0 the base is the view's
        // bottom-left.
        Vector3 position = camera.ViewportToWorldPoint(this.transform.position);
        // Keeps the target's own depth instead of the depth from the viewport conversion.
        position.z = transform.position.z;

        position.x = position.x + x;
        position.y = position.y + y;

        transform.position = position;
    }

    public void OnClickNext()
    {
        if (audioController != null)
        {
            audioController.Play("snd_button", null, true, false);
        }

        // Made with new, so its Start is called here by hand before ChangeScene.
        ChangeSceneScript changeSceneScript = new ChangeSceneScript();
        changeSceneScript.Start();
        changeSceneScript.ChangeScene("MainMenu");
    }

    private void SetData()
    {
        // With no globals or DTO, the scene keeps only what Awake set up.
        if (globals == null)
        {
            return;
        }

        if (globals.prizeDataDTO == null)
        {
            return;
        }

        PrizeDataDTO dto = globals.prizeDataDTO;

        Sprite sprite = Resources.Load<Sprite>(dto.backgroundImage);
        if (sprite != null)
        {
            backgroundTop.sprite = sprite;
        }

        // The sound is delayed one second in a coroutine, so the rest of SetData runs at once.
        StartCoroutine(PlaySoundOnPosition(dto.localPlayerPosition));

        Text playerNameText = TransformDeepChildExtension.FindDeepChild(this.transform, "PlayerName_Text").GetComponent<Text>();
        playerNameText.text = dto.localPlayerName;

        Text playerPlaceText = TransformDeepChildExtension.FindDeepChild(transform, "PlayerPlace_Text").GetComponent<Text>();
        // The place number is joined to a localized suffix, for example 3 followed by the
        // "PrizeScene_Place" string.
        playerPlaceText.text = dto.localPlayerPosition + Singleton<LanguageController>.instance.GetStringWithNewLinesAndSpaces("PrizeScene_Place");

        if (dto.localPlayerPosition == 1)
        {
            TransformDeepChildExtension.FindDeepChild(transform, "other_place").gameObject.SetActive(false);
        }

        if (dto.ShowRankingPoints())
        {
            // The authored rankText content is kept as the label. Gaining 25 gives "+25 <label>".
            // Losing 10 gives "-10 <label>", since ToString adds the minus. Zero takes the
            // negative colour and shows "0 <label>".
            string rankingPointsText = rankText.text;
            rankText.text = string.Empty;

            rankBg.transform.parent.gameObject.SetActive(true);
            if (dto.gainedRankingPoints > 0)
            {
                rankBg.color = rankPositiveColor;
                rankText.text = "+";
            } else
            {
                rankBg.color = rankNegativeColor;
            }
            rankText.text += dto.gainedRankingPoints.ToString() + " " + rankingPointsText;

            // The icon comes from the stored total of ranked points, not from the points gained
            // this match.
            int rank = rankedController.GetCurrentRank(userPreferences.playerData.rankedPoints);
            rankImage.sprite = rankedController.GetRankIconForRank(true, rank);
        } else
        {
            rankBg.transform.parent.gameObject.SetActive(false);
        }

        // All cleanup happens before the DTO is cleared; clearing it makes any later SetData call
        // return early.
        SetAllPrizes(dto);
        SendForgetAboutRoom();
        DeleteLocalNotifications();

        SetLootBoxesNotifications(dto);

        globals.prizeDataDTO = null;
    }

    /// <summary>
    /// Depends on PrizeTypeItem and PrizeTypeLootBox
    /// </summary>
    private void SetAllPrizes(PrizeDataDTO dto)
    {
        // When the total is zero, the whole prize panel is hidden and no slots are made.
        int countOfAllPrizes = dto.prizesItems.Count + dto.prizesLootBoxes.Count;
        if (countOfAllPrizes == 0)
        {
            TransformDeepChildExtension.FindDeepChild(transform, "Panel_Prizes_Image").gameObject.SetActive(false);
        } else
        {
            Transform grid = TransformDeepChildExtension.FindDeepChild(transform, "Grid");
            UIBiasGrid uiBiasGrid = grid.GetComponent<UIBiasGrid>();
            // More than 4 prizes gives 3 columns, a right offset and 0.85 scale; exactly 1 gives a
            // single column. 2 to 4 keep the grid's authored layout.
            if (countOfAllPrizes > 4)
            {
                uiBiasGrid.horizontalCells = 3;
                uiBiasGrid.rightOffset = 35;
                grid.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            }
            if (countOfAllPrizes == 1)
            {
                uiBiasGrid.horizontalCells = 1;
            }

            //Create all the prizes slots
            GameObject slot = TransformDeepChildExtension.FindDeepChild(transform, "slot_1").gameObject;
            // The scene's slot_1 is the first slot and the template for the rest. With 3 prizes,
            // clones slot_2 and slot_3 are added under the grid.
            List<GameObject> slots = new List<GameObject>();
            slots.Add(slot);
            for (int i = 1; i < countOfAllPrizes; i++)
            {
                GameObject newSlot = Instantiate(slot, grid);
                newSlot.name = "slot_" + (i + 1);
                slots.Add(newSlot);
            }

            // Shares this list object with ShowPrizes, which removes entries as it reveals them.
            objectsToAnimate = slots;
            // Items fill slots 0 to lastId, and loot boxes continue from lastId + 1. With 2 items
            // and 1 box, the box goes in slot 2; with no items lastId is -1, so boxes start at
            // slot 0.
            int lastId = SetDataPrizesItems(dto, slots);
            SetDataPrizesLootBoxes(dto, slots, lastId);
            StartCoroutine(DisableUIBiasGrid(uiBiasGrid));
        }
    }

    /// <summary>
    /// Each slot costs 0.8 s: a 0.3 s fade, a shine prefab under its first child, then 0.5 s. Three
    /// slots take 2.4 s, plus 0.2 s, before the Next button animates. The tween calls
    /// OnAnimationStart and OnAnimationUpdate by name on the target. With no prizes the list starts
    /// empty, so only the button animates.
    /// </summary>
    public IEnumerator ShowPrizes()
    {
        float animatingTime = 0.3f;
        while (objectsToAnimate.Count > 0)
        {
            // Stops any earlier tween on the same slot, so two fades never run on it at once.
            iTween.Stop(objectsToAnimate[0]);
            iTween.ValueTo(objectsToAnimate[0], iTween.Hash(
                "from", 0,
                "to", 1,
                "time", animatingTime,
                "onstart", "OnAnimationStart",
                "onupdate", "OnAnimationUpdate"
                ));

            yield return new WaitForSeconds(animatingTime);
            Instantiate(Resources.Load<GameObject>("Podium/BarShineMask"), objectsToAnimate[0].transform.GetChild(0));
            yield return new WaitForSeconds(0.5f);

            objectsToAnimate.RemoveAt(0);
        }

        yield return new WaitForSeconds(0.2f);
        GameObject nextButton = TransformDeepChildExtension.FindDeepChild(transform, "Next_Button").gameObject;
        iTween.Stop(nextButton);
        iTween.ValueTo(nextButton, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", animatingTime,
            "onstart", "OnAnimationStart",
            "onupdate", "OnAnimationUpdate"
            ));
        
    }

    /// <summary>
    /// Returns -1 if there is no PrizeTypeItem
    /// Returns the last element of slots used by PrizeTypeItem
    /// </summary>
    private int SetDataPrizesItems(PrizeDataDTO dto, List<GameObject> slots)
    {
        // Item i goes into slot i; SetAllPrizes always makes at least as many slots as items.
        int lastId = -1;
        for (int i = 0; i < dto.prizesItems.Count; i++)
        {
            bool tileHasText = itemTypeTile.IsTileWithText(dto.prizesItems[i].itemType);
            Sprite tileSprite = itemTypeTile.GetTileSprite(dto.prizesItems[i].itemType);
            Sprite itemSprite = itemTypeTile.GetItemSprite(dto.prizesItems[i].itemType, dto.prizesItems[i].value);

            GameObject createdTile = null;
            if (tileHasText)
            {
                createdTile = itemTypeTile.CreateTileWithText(tileSprite, itemSprite, dto.prizesItems[i].value, dto.prizesItems[i].itemType, slots[i].transform);
            } else
            {
                createdTile = itemTypeTile.CreateTileNoText(tileSprite, itemSprite, dto.prizesItems[i].itemType, slots[i].transform);
            }

            // A null tile gets no placement and no duplicate label, but still counts toward
            // lastId.
            if (createdTile != null)
            {
                // A top-left pivot at local position zero puts the tile's top-left corner on the
                // slot's origin.
                createdTile.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
                createdTile.transform.localPosition = new Vector2(0f, 0f);

                // Items not granted get a label that swaps between "Duplicate" and their
                // alternativePrize amount.
                if (!dto.prizesItems[i].grantItem)
                {
                    PlayAnimationAlternativePrize(createdTile, dto.prizesItems[i].alternativePrize);
                }
            }

            lastId = i;

            Debug.LogWarning("==================================");
            Debug.LogWarning("Item type: " + dto.prizesItems[i].itemType);
            Debug.LogWarning("Created tile: " + (createdTile != null ? createdTile.name : "null"));
            Debug.LogWarning("Tile sprite name: " + tileSprite.name);
            Debug.LogWarning("Item sprite name: " + itemSprite.name);
        }

        return lastId;
    }

    private void SetDataPrizesLootBoxes(PrizeDataDTO dto, List<GameObject> slots, int lastId)
    {
        for (int i = 0; i < dto.prizesLootBoxes.Count; i++)
        {
            Sprite chestTileSprite = this.chestTypeTile.GetChestTileSprite();
            Sprite chestTypeSprite = this.chestTypeTile.GetChestTypeSprite(dto.prizesLootBoxes[i].lootBoxType);

            // Loot box tiles use the item tile builder with a count of 1 and the loot box type.
            GameObject createdTile = itemTypeTile.CreateTileWithText(chestTileSprite, chestTypeSprite, 1, dto.prizesLootBoxes[i].lootBoxType, slots[i + lastId + 1].transform);

            if (createdTile != null)
            {
                createdTile.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
                createdTile.transform.localPosition = new Vector2(0f, 0f);
            }

            // A box not granted gets the grayscale material and its image centered. COMMON and
            // EPIC grow by 0.1; other types keep their scale. The count is hidden and a
            // no_slots_bar overlay is added.
            if (createdTile != null && !dto.prizesLootBoxes[i].granted)
            {
                Image image = TransformDeepChildExtension.FindDeepChild(createdTile.transform, "ItemImage").GetComponent<Image>();

                image.material = grayScaleMaterial;
                RectTransform rt = image.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.anchoredPosition = new Vector2(0f, 0f);

                switch(dto.prizesLootBoxes[i].lootBoxType)
                {
                    case LootBoxType.COMMON:
                        rt.localScale += new Vector3(0.1f, 0.1f);
                        break;
                    case LootBoxType.EPIC:
                        rt.localScale += new Vector3(0.1f, 0.1f);
                        break;
                }

                TransformDeepChildExtension.FindDeepChild(createdTile.transform, "ItemCount").gameObject.SetActive(false);

                GameObject slotBar = Resources.Load<GameObject>("Podium/no_slots_bar");
                Instantiate(slotBar, createdTile.transform);
            }
        }
    }

    private IEnumerator PlaySoundOnPosition(int localPlayerPosition)
    {
        yield return new WaitForSeconds(1f);
        // Places 1 to 3 have their own clip. Every other place below 30 plays victory_4th,
        // including 0, which is the DTO default when the local name matches no player. Place 30
        // and above plays victory_30th.
        if (localPlayerPosition == 1)
        {
            audioController.Play("victory_1st", null, false, false);
        } else if (localPlayerPosition == 2)
        {
            audioController.Play("victory_2nd", null, false, false);
        } else if (localPlayerPosition == 3)
        {
            audioController.Play("victory_3rd", null, false, false);
        } else if (localPlayerPosition < 30)
        {
            audioController.Play("victory_4th", null, false, false);
        } else
        {
            audioController.Play("victory_30th", null, false, false);
        }
    }

    private void SetLootBoxesNotifications(PrizeDataDTO dto)
    {
        // Looked up again here instead of using the field; with none found, nothing is counted or
        // saved.
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        if (userPreferences == null)
        {
            return;
        }

        foreach (var prizeLootBox in dto.prizesLootBoxes)
        {
            if (prizeLootBox.granted)
            {
                userPreferences.playerData.chestsButtonNotifications++;
            }
        }
        // Saves even when no loot box was granted.
        userPreferences.Save(false);
    }

    private IEnumerator DisableUIBiasGrid(UIBiasGrid uiBiasGrid)
    {
        // Leaves the grid enabled for the rest of this frame. After that it is disabled, given a
        // centered pivot and moved to local zero.
        yield return new WaitForEndOfFrame();
        uiBiasGrid.enabled = false;

        RectTransform rt = uiBiasGrid.GetComponent<RectTransform>();
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.transform.localPosition = new Vector2(0f, 0f);
    }

    private void PlayAnimationAlternativePrize(GameObject createdTile, int money)
    {
        // The label is parented to the tile, and its animator begins its text cycle on its own
        // Start.
        GameObject prize = Instantiate(Resources.Load("Podium/DuplicateLabel"), createdTile.transform) as GameObject;
        PrizeDuplicateAnimator animator = prize.GetComponent<PrizeDuplicateAnimator>();
        animator.SetMoney(money);
    }

    private void SetSkinsOnPodium(List<PlayerScore> players)
    {
        if (players == null)
        {
            return;
        }

        bool usedP1 = false;
        bool usedP1x2 = false;
        bool usedP2 = false;
        bool usedP2x2 = false;
        bool usedP3 = false;
        bool usedP3x2 = false;

        //disable all first
        PrizeSpine[] allPrizeSpine = FindObjectsOfType<PrizeSpine>();
        // FindObjectsOfType returns only active objects, so figures that are already inactive stay
        // off.
        foreach (var prize in allPrizeSpine)
        {
            prize.gameObject.SetActive(false);
        }

        // Places 1 to 3 each have two figures, for ties: the first player fills "PlayerN" and the
        // second "PlayerN (1)", and a third is skipped. Every place above 3 shares PlayerLooser,
        // so the last such player's attachments remain. Places of 0 or below show nothing.
        for (int i = 0; i < players.Count; i++)
        {
            //Podium ids start at 1
            if (players[i].position == 1)
            {
                if (!usedP1)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player1").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP1 = true;
                } else if (!usedP1x2)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player1 (1)").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP1x2 = true;
                }
            }

            if (players[i].position == 2)
            {
                if (!usedP2)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player2").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP2 = true;
                } else if (!usedP2x2)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player2 (1)").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP2x2 = true;
                }
            }

            if (players[i].position == 3)
            {
                if (!usedP3)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player3").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP3 = true;
                }  else if (!usedP3x2)
                {
                    PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "Player3 (1)").GetComponent<PrizeSpine>();
                    spine.gameObject.SetActive(true);
                    spine.setAttachments(players[i]);
                    usedP3x2 = true;
                }
            }

            if (players[i].position > 3)
            {
                PrizeSpine spine = TransformDeepChildExtension.FindDeepChild(transform, "PlayerLooser").GetComponent<PrizeSpine>();
                spine.gameObject.SetActive(true);
                spine.setAttachments(players[i]);
            }
        }
    }

    private void SendForgetAboutRoom()
    {
        // Only friends games and online tournaments have a room to forget; other game types send
        // nothing.
        if (globals != null && globals.gameInfo != null)
        {
            if (globals.gameInfo.gameType == GameType.FRIENDS_GAME)
            {
                SendForgetFriendsRoom();
            }

            if (globals.gameInfo.gameType == GameType.ONLINE_TOURNAMENT)
            {
                SendForgetTournamentRoom();
            }
        }
    }

    private void DeleteLocalNotifications()
    {
        if (globals == null)
        {
            return;
        }

        if (globals.gameInfo == null)
        {
            return;
        }

        if (globals.gameInfo.gameType == GameType.ONLINE_TOURNAMENT)
        {
            // The cast relies on gameType ONLINE_TOURNAMENT meaning the object is a
            // GameInfoMultiplayerOnlineTournament; otherwise it throws InvalidCastException.
            GameInfoMultiplayerOnlineTournament gameinfo = (GameInfoMultiplayerOnlineTournament)globals.gameInfo;
            globals.localPushNotificationsController.RemoveTournamentRewardWhenFinished(gameinfo.tournamentData.id);
        }
    }

    private void SendForgetFriendsRoom()
    {
        GameInfoMultiplayerFriends gameInfo = (GameInfoMultiplayerFriends)globals.gameInfo;

        int roomId = gameInfo.orginalgameRoomData.room_id;

        // Adds a new network component to this object for each call.
        FriendsGameControllerNetwork networkController = gameObject.AddComponent<FriendsGameControllerNetwork>();
        networkController.ForgetFriendsRoom(roomId);
    }

    private void SendForgetTournamentRoom()
    {
        GameInfoMultiplayerOnlineTournament gameInfo = (GameInfoMultiplayerOnlineTournament)globals.gameInfo;

        // The request body is the JSON of user id, ios flag and tournament id, sent as a
        // ForgetOnlineTournament request.
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.ForgetOnlineTournament;
        NetworkForgetTournamentOnline networkManager = new NetworkForgetTournamentOnline();
        networkManager.user_id = FindObjectOfType<UserPreferences>().playerData.userId;
        networkManager.ios = globals.ios;
        networkManager.tournament = gameInfo.tournamentData.id;

        httpRequest.data = JsonUtility.ToJson(networkManager);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }
}

/// <summary>
/// Carries one match's results into the prize scene; the constructor also works out the local
/// player's place from the player list.
/// </summary>
public class PrizeDataDTO // ugly class
{
    /// <summary>
    /// Stays 0 when no player's name equals localPlayerName.
    /// </summary>
    public readonly int localPlayerPosition = 0;

    public readonly List<PlayerScore> players = new List<PlayerScore>();
    public readonly string localPlayerName = string.Empty;
    public readonly string backgroundImage = string.Empty;
    public readonly List<PrizeTypeItem> prizesItems = new List<PrizeTypeItem>();
    public readonly List<PrizeTypeLootBox> prizesLootBoxes = new List<PrizeTypeLootBox>();

    /// <summary>
    /// int.MaxValue means no ranking points were set; ShowRankingPoints checks for it.
    /// </summary>
    public int gainedRankingPoints = int.MaxValue;

    public PrizeDataDTO(List<PlayerScore> players, string localPlayerName, string backgroundImage, List<PrizeTypeItem> prizesItems, List<PrizeTypeLootBox> prizesLootBoxes)
    {
        this.players = players;
        this.localPlayerName = localPlayerName;
        this.backgroundImage = backgroundImage;
        this.prizesItems = prizesItems;
        // A null loot box list keeps the empty default, while prizesItems is stored as passed.
        if (prizesLootBoxes != null)
        {
            this.prizesLootBoxes = prizesLootBoxes;
        }

        // players must not be null, because Count is read here. If names repeat, the last match
        // sets the place.
        for (int i = 0; i < this.players.Count; i++)
        {
            if (this.players[i].playerName == localPlayerName)
            {
                localPlayerPosition = this.players[i].position;
            }
        }
    }

    public bool ShowRankingPoints()
    {
        if (gainedRankingPoints == int.MaxValue)
        {
            return false;
        }
        return true;
    }
}

/// <summary>
/// One item prize; when grantItem is false, alternativePrize is the money amount shown on the
/// duplicate label.
/// </summary>
public class PrizeTypeItem
{
    public readonly ItemType itemType = default(ItemType);
    public readonly int value = 0;
    public readonly bool grantItem = false;
    public readonly int alternativePrize = 0;

    public PrizeTypeItem(ItemType itemType, int value, bool grantItem, int alternativePrize = 0)
    {
        this.itemType = itemType;
        this.value = value;
        this.grantItem = grantItem;
        this.alternativePrize = alternativePrize;
    }
}

/// <summary>
/// One chest prize; granted chests add to chest notifications, and the rest are drawn grayed with a
/// no-slots bar.
/// </summary>
public class PrizeTypeLootBox
{
    public readonly LootBoxType lootBoxType = default(LootBoxType);
    public readonly bool granted = false;

    public PrizeTypeLootBox(LootBoxType lootBoxType, bool granted)
    {
        this.lootBoxType = lootBoxType;
        this.granted = granted;
    }
}
