/*
 * Drives a chest-shop popup that fades in on Start, fills a horizontal tile strip with either one
 * chest's item tiles or one tile per chest in a bundle, and spawns a button prefab under BgMain.
 * Each InitializePopUp overload takes the same content path (ShowChestContent or
 * ShowBundleContent, plus SetChestImageAndShadow) and differs only in the button prefab and the
 * values handed to it. Each InitializePopUp button and the SwitchButtonToOpen button also get
 * OnBackAction as a click listener, so a press runs the caller's action and then fades the popup
 * out. The fade tween is shared by opening and closing, and OnFadingAnimationCompleted uses the
 * final alpha to enable input or destroy the popup. The OnBuyButtonClick overloads charge or queue
 * loot boxes through LootBoxesManager and spawn the opening-crate transition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChestShopPopupController : MonoBehaviour, IBackAction
{
    /// <summary>
    /// Duration passed to iTween for both the fade-in and the fade-out.
    /// </summary>
    public float FadingAnimationTime;

    private CanvasGroup canvasGroup;

    public Image chestImage;
    public List<GameObject> chestShadows;
    public Text chestName1Text;
    public Text chestName2Text;
    public Text containsText;
    public RectTransform ContentRect;
    public RectTransform TilesPanelRect;
    public RectTransform BgMain;

    [Header("Prefabs")]
    public GameObject BuyNoTimeButton;
    public GameObject BuyTimeButton;
    public GameObject UnlockButton;
    public GameObject OpenButton;

    private LootBoxesManager lootBoxesManager;
    private ItemTypeTile itemTypeTile;
    private ChestTypeTile chestTypeTile;
    private UserPreferences userPreferences;

    /// <summary>
    /// Set by the first OnBackAction so repeated back presses or button clicks don't start a second
    /// fade-out or replay the sound.
    /// </summary>
    private bool backPressed;

    //tile data
    private readonly float tileStartOffsetX = 20f;
    /// <summary>
    /// tileOffsetX is the horizontal step between item tiles of a single chest; tileChestOffsetX is
    /// the step between chest tiles of a bundle.
    /// </summary>
    private readonly float tileOffsetX = 172f;
    private readonly float tileChestOffsetX = 200f;

    private void Awake()
    {
        // Requires a CanvasGroup on this object; starting at alpha 0 and non-interactable keeps
        // the popup invisible and unclickable until the fade-in completes.
        canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;

        lootBoxesManager = Singleton<LootBoxesManager>.instance;
        // ItemTypeTile and ChestTypeTile must sit on the same GameObject as this controller; they
        // build the tiles placed in TilesPanelRect.
        itemTypeTile = GetComponent<ItemTypeTile>();
        chestTypeTile = GetComponent<ChestTypeTile>();

        userPreferences = FindObjectOfType<UserPreferences>();

        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    /// <summary>
    /// Tweens alpha from 0 to 1; iTween calls OnFadingAnimationUpdate each step and
    /// OnFadingAnimationCompleted at the end, which turns interaction on.
    /// </summary>
    private void Start()
    {
        //fade animation
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
          "time", FadingAnimationTime, "onupdate", "OnFadingAnimationUpdate", "oncomplete", "OnFadingAnimationCompleted"));

        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    /// <summary>
    /// A list with exactly one type shows that chest's item tiles; any other count, including an
    /// empty list, takes the bundle path. This overload spawns the Open prefab.
    /// </summary>
    public void InitializePopUp(List<LootBoxType> lootBoxTypes, UnityAction buttonAction)
    {
        //2. create your content
        if (lootBoxTypes.Count == 1)
        {
            ShowChestContent(lootBoxesManager.GetLootBoxType(lootBoxTypes[0]));
            SetChestImageAndShadow(true, lootBoxTypes[0]);
        }
        else
        {
            SetChestImageAndShadow(false);
            ShowBundleContent(lootBoxTypes);
        }

        //3. create the main button
        GameObject btn = Instantiate<GameObject>(OpenButton, BgMain);
        btn.GetComponent<ChestPopupButton>().chestShopPopupController = this;

        btn.GetComponent<Button>().onClick.AddListener(buttonAction);
        // Added after buttonAction, so the caller's action runs before the fade-out starts.
        btn.GetComponent<Button>().onClick.AddListener(OnBackAction);
    }

    /// <summary>
    /// Initializes text of popup, what contains, tags, textures etc according to passed lootBoxTypes
    /// and adds functions to button for "action options"
    /// </summary>
    /// <param name="lootBoxTypes">Chest types shown in the popup.</param>
    public void InitializePopUp(List<LootBoxType> lootBoxTypes, UnityAction buttonAction, int openPrice)
    {
        //2. create your content
        if (lootBoxTypes.Count == 1)
        {
            ShowChestContent(lootBoxesManager.GetLootBoxType(lootBoxTypes[0]));
            SetChestImageAndShadow(true, lootBoxTypes[0]);
        }
        else
        {
            SetChestImageAndShadow(false);
            ShowBundleContent(lootBoxTypes);
        }

        //3. create the main button
        GameObject btn = Instantiate<GameObject>(BuyNoTimeButton, BgMain);
        // Same content path as the other overloads, but with the no-timer buy prefab, which
        // receives openPrice.
        btn.GetComponent<ChestPopupButton>().chestShopPopupController = this;
        btn.GetComponent<ChestPopupButton>().SetButtonValues(openPrice);

        btn.GetComponent<Button>().onClick.AddListener(buttonAction);
        btn.GetComponent<Button>().onClick.AddListener(OnBackAction);
    }

    /// <summary>
    /// Initializes text of popup, what contains, tags, textures etc according to passed lootBoxTypes
    /// and adds functions to the unlock button
    /// </summary>
    /// <param name="lootBoxTypes">Chest types shown in the popup.</param>
    /// <param name="buttonAction">Action invoked when the button is clicked.</param>
    /// <param name="unlockingTime">Unlocking time shown on the button.</param>
    public void InitializePopUp(List<LootBoxType> lootBoxTypes, UnityAction buttonAction, string unlockingTime)
    {
        //2. create your content
        if (lootBoxTypes.Count == 1)
        {
            ShowChestContent(lootBoxesManager.GetLootBoxType(lootBoxTypes[0]));
            SetChestImageAndShadow(true, lootBoxTypes[0]);
        }
        else
        {
            SetChestImageAndShadow(false);
            ShowBundleContent(lootBoxTypes);
        }

        //3. create the main button
        GameObject btn = Instantiate<GameObject>(UnlockButton, BgMain);
        btn.GetComponent<ChestPopupButton>().chestShopPopupController = this;
        // The unlock prefab receives the unlocking time string instead of a price.
        btn.GetComponent<ChestPopupButton>().SetButtonValues(unlockingTime);

        btn.GetComponent<Button>().onClick.AddListener(buttonAction);
        btn.GetComponent<Button>().onClick.AddListener(OnBackAction);
    }

    /// <summary>
    /// Initializes text of popup, what contains, tags, textures etc according to passed lootBoxTypes
    /// and adds functions to button for "action options"
    /// </summary>
    /// <param name="lootBoxTypes">Chest types shown in the popup.</param>
    public ChestPopupButton InitializePopUp(List<LootBoxType> lootBoxTypes, UnityAction buttonAction, int openPrice, string timeLeft)
    {
        //2. create your content
        if (lootBoxTypes.Count == 1)
        {
            ShowChestContent(lootBoxesManager.GetLootBoxType(lootBoxTypes[0]));
            SetChestImageAndShadow(true, lootBoxTypes[0]);
        }
        else
        {
            SetChestImageAndShadow(false);
            ShowBundleContent(lootBoxTypes);
        }

        //3. create the main button
        GameObject btn = Instantiate<GameObject>(BuyTimeButton, BgMain);
        btn.GetComponent<ChestPopupButton>().chestShopPopupController = this;
        btn.GetComponent<ChestPopupButton>().SetButtonValues(openPrice, timeLeft);

        btn.GetComponent<Button>().onClick.AddListener(buttonAction);
        btn.GetComponent<Button>().onClick.AddListener(OnBackAction);

        // Returned so the caller can keep a reference to the spawned timed-buy button.
        return btn.GetComponent<ChestPopupButton>();
    }

    /// <summary>
    /// Instantiates another Open prefab under BgMain with buttonAction followed by OnBackAction as
    /// click listeners.
    /// </summary>
    public void SwitchButtonToOpen(UnityAction buttonAction)
    {
        GameObject btn = Instantiate<GameObject>(OpenButton, BgMain);
        btn.GetComponent<Button>().onClick.AddListener(buttonAction);
        btn.GetComponent<Button>().onClick.AddListener(OnBackAction);
    }

    /// <summary>
    /// Chooses the sprite, name keys and contains key from the chest type, or the bundle set when
    /// singleChest is false, and activates the matching shadow: indices 0 to 2 for common, epic and
    /// legendary, 3 for bundles, so chestShadows needs at least four entries. The COMMON default
    /// only matters when singleChest is true; a type outside the three cases leaves the sprite null
    /// and the keys empty.
    /// </summary>
    private void SetChestImageAndShadow(bool singleChest, LootBoxType lootBoxType = LootBoxType.COMMON)
    {
        Sprite chestSprite = null;
        string chestNameKey = string.Empty;
        string chestName2Key = string.Empty;
        string containsTextKey = string.Empty;
        
        if (singleChest)
        {
            containsTextKey = "LootBoxPopUp_Contains1";
            switch (lootBoxType)
            {
                case LootBoxType.COMMON:
                    chestSprite = Resources.Load<Sprite>("chest_1");
                    chestNameKey = "ChestsShop_CommonChest";
                    chestName2Key = "LootBoxPopUp_Chest";
                    chestShadows[0].SetActive(true);
                    break;
                case LootBoxType.EPIC:
                    chestSprite = Resources.Load<Sprite>("chest_2");
                    chestNameKey = "ChestsShop_EpicChest";
                    chestName2Key = "LootBoxPopUp_Chest";
                    chestShadows[1].SetActive(true);
                    break;
                case LootBoxType.LEGENDARY:
                    chestSprite = Resources.Load<Sprite>("chest_3");
                    chestNameKey = "ChestsShop_LegendaryChest";
                    chestName2Key = "LootBoxPopUp_Chest";
                    chestShadows[2].SetActive(true);
                    break;
            }
        }
        else
        {
            chestSprite = Resources.Load<Sprite>("master_set_chests");
            chestNameKey = "ChestsShop_MasterSetChest1";
            chestName2Key = "ChestsShop_MasterSetChest2";
            containsTextKey = "LootBoxPopUp_Contains2";
            chestShadows[3].SetActive(true);
        }

        // Texts are localized only when a LanguageController exists in the scene; the sprite is
        // applied either way.
        LanguageController languageController = FindObjectOfType<LanguageController>();
        if (languageController != null)
        {
            chestName1Text.text = languageController.GetLocalizedString(chestNameKey);
            chestName2Text.text = languageController.GetLocalizedString(chestName2Key);
            containsText.text = languageController.GetLocalizedString(containsTextKey);
        }
        chestImage.sprite = chestSprite;
        // Resizes the image to the loaded sprite's pixel size so chest art of different sizes
        // keeps its proportions.
        chestImage.SetNativeSize();
    }

    /// <summary>
    /// Builds one tile per ItemInfo in list order; text tiles also receive itemInfo.value. Each
    /// tile is placed right after creation, because SetPositionOfTile reads its index from the
    /// panel's current child count.
    /// </summary>
    private void ShowChestContent(LootBoxInfo lootBoxInfo)
    {
        foreach (ItemInfo itemInfo in lootBoxInfo.itemsInfo)
        {
            //1. load tile based on informations
            bool textForTile = itemTypeTile.IsTileWithText(itemInfo.itemType);
            //2. create tile
            Sprite bgItem = itemTypeTile.GetTileSprite(itemInfo.itemType);
            Sprite cItem = itemTypeTile.GetItemSprite(itemInfo.itemType, itemInfo.value);

            //3. instantiate object
            if (textForTile)
            {
                GameObject ctw = itemTypeTile.CreateTileWithText(bgItem, cItem, itemInfo.value, itemInfo.itemType, TilesPanelRect);
                SetPositionOfTile(ctw);
            }
            else
            {
                GameObject ctnt = itemTypeTile.CreateTileNoText(bgItem, cItem, itemInfo.itemType, TilesPanelRect);
                SetPositionOfTile(ctnt);
            }
        }
    }

    /// <summary>
    /// Shifts the panel first, then adds one chest tile per type, each created with a count of 1.
    /// </summary>
    private void ShowBundleContent(List<LootBoxType> lootBoxTypes)
    {
        float tileOffset = chestTypeTile.GetChestTileSprite().rect.width;

        // Moves the panel left of 640 by one and a half tile widths plus the gap between
        // tileChestOffsetX and the tile width; for a 160-wide tile that is 640 - 240 - 40 = 360.
        // The y value comes from ContentRect, not from the panel.
        TilesPanelRect.anchoredPosition = new Vector2(640 - tileOffset * 1.5f - (tileChestOffsetX - tileOffset), ContentRect.anchoredPosition.y);

        foreach (LootBoxType lootBoxType in lootBoxTypes)
        {
            //1. load tile based on informations
            Sprite bgItem = chestTypeTile.GetChestTileSprite();
            Sprite cItem = chestTypeTile.GetChestTypeSprite(lootBoxType);

            //2. instantiate object
            GameObject ctw = itemTypeTile.CreateTileWithText(bgItem, cItem, 1, lootBoxType, TilesPanelRect);
            SetPositionOfTile(ctw, false);
        }
    }

    /// <summary>
    /// Treats the newest tile as the last child of TilesPanelRect and grows the panel and
    /// ContentRect to end just past it. For item tiles, x = 20 + 172 × index, so the third tile
    /// (index 2) lands at 364 and the widths become 364 + 172 + 20 = 556. For chest tiles, x = 200
    /// × index and the width is x + 200. Every child of the panel counts as a tile.
    /// </summary>
    private void SetPositionOfTile(GameObject tile, bool singleChest = true)
    {
        RectTransform rt = tile.GetComponent<RectTransform>();

        if (singleChest)
        {
            rt.anchoredPosition = new Vector2(tileStartOffsetX + tileOffsetX * (TilesPanelRect.transform.childCount - 1), rt.anchoredPosition.y);
            TilesPanelRect.sizeDelta = new Vector2(rt.anchoredPosition.x + tileOffsetX + tileStartOffsetX, TilesPanelRect.sizeDelta.y);
            // ContentRect takes its height from the panel, not from its own sizeDelta.
            ContentRect.sizeDelta = new Vector2(rt.anchoredPosition.x + tileOffsetX + tileStartOffsetX, TilesPanelRect.sizeDelta.y);
        }
        else
        {
            rt.anchoredPosition = new Vector2(tileChestOffsetX * (TilesPanelRect.transform.childCount - 1), rt.anchoredPosition.y);
            TilesPanelRect.sizeDelta = new Vector2(rt.anchoredPosition.x + tileChestOffsetX, TilesPanelRect.sizeDelta.y);
            ContentRect.sizeDelta = new Vector2(rt.anchoredPosition.x + tileChestOffsetX, TilesPanelRect.sizeDelta.y);
        }
    }

    /// <summary>
    /// Prices a partial open from the remaining timer, rounded up, and proceeds only when money is
    /// strictly greater than that price; otherwise it opens the coin IAP panel. The button sound
    /// plays in both branches.
    /// </summary>
    public void OnBuyButtonClick(LootBoxType lootBoxType, double timer, int slotId)
    {
        int openPrice = Mathf.CeilToInt((float)lootBoxesManager.GetMoneyOpenPriceBoxOfTypePortion(lootBoxType, timer));
        if (userPreferences.playerData.money > openPrice)
        {
            userPreferences.playerData.noFreeLootBoxMessageShown = false;
            LootBoxOpenStatus lootBoxOpenStatus = lootBoxesManager.ClickOnLootBoxToGetPrize(slotId, true, openPrice);
            // Cleared first so the transition opens only this box.
            lootBoxesManager.lootBoxToOpen.Clear();
            lootBoxesManager.lootBoxToOpen.Add(lootBoxOpenStatus);

            Instantiate(Resources.Load("LootBoxes/MainMenuToOpeningCrateFadeOut"));
        }
        else
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }

        Singleton<AudioController>.instance.Play("snd_button");
    }

    /// <summary>
    /// Same flow as the timer overload, but the full price is rounded to the nearest integer
    /// instead of up.
    /// </summary>
    public void OnBuyButtonClick(LootBoxType lootBoxType, int slotId)
    {
        //money lootboxes buy
        int openPrice = Mathf.RoundToInt(lootBoxesManager.GetMoneyOpenPriceBoxOfType(lootBoxType));
        if (userPreferences.playerData.money > openPrice)
        {
            userPreferences.playerData.noFreeLootBoxMessageShown = false;
            LootBoxOpenStatus lootBoxOpenStatus = lootBoxesManager.ClickOnLootBoxToGetPrize(slotId, true, openPrice);
            lootBoxesManager.lootBoxToOpen.Clear();
            lootBoxesManager.lootBoxToOpen.Add(lootBoxOpenStatus);

            Instantiate(Resources.Load("LootBoxes/MainMenuToOpeningCrateFadeOut"));
        }
        else
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }

        Singleton<AudioController>.instance.Play("snd_button");
    }

    /// <summary>
    /// A null list opens the coin IAP panel instead, and price is never read. Unlike the other
    /// overloads, this one appends to lootBoxToOpen without clearing it.
    /// </summary>
    public void OnBuyButtonClick(List<LootBoxOpenStatus> lootBoxesOpenStatus, int price)
    {
        if (lootBoxesOpenStatus != null)
        {
            foreach (var item in lootBoxesOpenStatus)
            {
                Singleton<LootBoxesManager>.instance.lootBoxToOpen.Add(item);
            }
            Instantiate(Resources.Load("LootBoxes/MainMenuToOpeningCrateFadeOut"));
        }
        else
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }

        Singleton<AudioController>.instance.Play("snd_button");
    }

    /// <summary>
    /// Alpha follows the tween value in both fade directions.
    /// </summary>
    private void OnFadingAnimationUpdate(float value)
    {
        canvasGroup.alpha = value;
    }

    /// <summary>
    /// The final alpha tells the directions apart: 1 ends the fade-in and enables input, and any
    /// other value ends the fade-out and destroys the popup.
    /// </summary>
    private void OnFadingAnimationCompleted()
    {
        if (canvasGroup.alpha == 1)
        {
            canvasGroup.interactable = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Serves both as the IBackAction handler and as a listener on the spawned buttons; the flag
    /// limits it to one fade-out and one sound. Interaction stays enabled while fading out.
    /// </summary>
    public void OnBackAction()
    {
        if (!backPressed)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0,
          "time", FadingAnimationTime, "onupdate", "OnFadingAnimationUpdate", "oncomplete", "OnFadingAnimationCompleted"));

            backPressed = true;
            Singleton<AudioController>.instance.Play("snd_button");
        }
    }
}
