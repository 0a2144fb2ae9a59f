/*
 * Shows one loot-box prize per scene load. On Awake it caches UI references, tier colours and
 * background sprites, takes the first entry off the LootBoxesManager queue, and restyles the panel
 * for that prize's item type. Each item-type branch sets the stripe colours, the background
 * sprite, the texts and the item image, then spawns one sparkle, one static shine and one dynamic
 * shine prefab of the matching colour. OnClickOK then either reloads the current scene, which runs
 * Awake again for the next queued prize, or starts the loading canvas toward the main menu once
 * the queue is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LotteryEndController : MonoBehaviour
{
    /// <summary>
    /// Panel backgrounds are loaded by name in LoadSpritesFromResources, one each for money,
    /// diamonds, common items, and elite items and cards.
    /// </summary>
    private Sprite moneySprite;
    private Sprite gemsSprite;
    private Sprite normalItemSprite;
    private Sprite legendaryItemSprite;

    /// <summary>
    /// There is one prefab per colour, and the item-type branch picks among them: gold for money,
    /// green for diamonds, blue for common items and violet for elite items and cards.
    /// </summary>
    [Header("Sparkles Particles Prefabs")]
    public GameObject goldSparkles;
    public GameObject greenSparkles;
    public GameObject blueSparkles;
    public GameObject violetSparkles;

    [Header("Static Shine Prefabs")]
    public GameObject goldShine;
    public GameObject greenShine;
    public GameObject blueShine;
    public GameObject violetShine;
    /// <summary>
    /// Holds the static shine instance spawned under ShineParticlesOrigin so that
    /// StartShineParticles can activate it later. It stays null until a prize branch runs.
    /// </summary>
    private GameObject shineParticlesSystem;

    [Header("Dynamis Shine Prefabs")]
    public GameObject goldDynamicShine;
    public GameObject greenDynamicShine;
    public GameObject blueDynamicShine;
    public GameObject violetDynamicShine;
    /// <summary>
    /// Holds the dynamic shine instance so that StartDynamicParticles can switch it on. It stays
    /// null until a prize branch runs.
    /// </summary>
    private GameObject dynamicShineParticlesSystem;

    /// <summary>
    /// Each tier has a bar colour and a stripes colour, parsed from hex strings in
    /// InitializeColors. They hold default values until then, so InitializeColors must run before
    /// any prize branch.
    /// </summary>
    private Color orangeColor;
    private Color stripesOrangeColor;
    private Color blueColor;
    private Color stripesBlueColor;
    private Color greenColor;
    private Color stripesGreenColor;
    private Color purpleColor;
    private Color stripesPurpleColor;

    /// <summary>
    /// These are resolved by child name in DefineConnections, so renaming those children in the
    /// hierarchy breaks the lookups.
    /// </summary>
    private Image stripeBarImage;
    private Image stripesImage;

    private Image itemBackground;
    private Image itemImage;
    private Text itemText;
    private Text itemSecondText;

    private LootBoxesManager lootBoxesManager;
    private LoadingCanvasController loadingCanvasController;

    /// <summary>
    /// Start runs after this object's Awake, so the end-of-lottery sound plays once the panel has
    /// already been filled in.
    /// </summary>
    private void Start()
    {
        FindObjectOfType<AudioController>().Play("chest_end_lottery");
    }

    /// <summary>
    /// The order matters. GetPrize reads lootBoxesManager and the UI references set by
    /// DefineConnections, and the colours and sprites set by the two loaders, so it has to come
    /// last. The Globals flag is set on every scene load, after the prize has been taken.
    /// </summary>
    void Awake()
    {
        DefineConnections();
        InitializeColors();

        LoadSpritesFromResources();
        GetPrize();
        Singleton<Globals>.instance.returnedFromOpeningChest = true;
    }

    /// <summary>
    /// Takes the head of the queue before styling, so each scene load consumes exactly one prize.
    /// OnClickOK later decides from the remaining count. Precondition: the queue holds at least one
    /// entry when the scene loads.
    /// </summary>
    void GetPrize()
    {
        LootBoxOpenStatus lootBoxOpenStatus = lootBoxesManager.lootBoxToOpen[0];
        lootBoxesManager.lootBoxToOpen.RemoveAt(0); //Remove the prize from the queue
        AdjustPanelToItemType(lootBoxOpenStatus);
    }

    void DefineConnections()
    {
        lootBoxesManager = Singleton<LootBoxesManager>.instance;
        // OnClickOK uses this controller to leave for the main menu once the queue runs out.
        loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        stripeBarImage = transform.FindDeepChild("Stripe").GetComponent<Image>();
        stripesImage = transform.FindDeepChild("LighterStripes").GetComponent<Image>();
        itemBackground = transform.FindDeepChild("ItemBackground").GetComponent<Image>();
        itemText = transform.FindDeepChild("Item_Text").GetComponent<Text>();
        itemSecondText = transform.FindDeepChild("Item_SecondText").GetComponent<Text>();
        itemImage = transform.FindDeepChild("ItemImage").GetComponent<Image>();

    }

    /// <summary>
    /// Styles the panel for one prize. When grantItem is false, an alternative-prize animation is
    /// attached first and the normal type branch still runs afterwards, so the item is shown along
    /// with its alternative prize. Branch selection relies on enum order: each category spans a
    /// contiguous range of ItemType values, so any value from CONST_FOOT to CONST_SET counts as a
    /// common item. A type outside every range leaves the panel as authored, apart from the final
    /// SetNativeSize.
    /// </summary>
    public void AdjustPanelToItemType(LootBoxOpenStatus lootBoxOpenStatus)
    {
        ItemType itemType = lootBoxOpenStatus.item.itemType;
        int value = lootBoxOpenStatus.item.value;

        if (lootBoxOpenStatus.grantItem == false)
        {
            // The component returned here is not kept. The calls below look it up again with
            // FindObjectOfType, which returns the first active instance found in the scene.
            gameObject.AddComponent<LotteryEndAlternativePrizeAnimation>();

            //if the item is an elite item, need to change the color of the duplicate text
            if (itemType >= ItemType.RANDOM_ELITE_FOOT && itemType <= ItemType.RANDOM_ELITE_SET)
            {
                // Only elite item types make this call; every other type leaves the duplicate text
                // colour as the component sets it.
                FindObjectOfType<LotteryEndAlternativePrizeAnimation>().SetDuplicateTextColor(false);
            }

            FindObjectOfType<LotteryEndAlternativePrizeAnimation>().SetAlternativePrizeValue(lootBoxOpenStatus.item.alternativePrize);
        }

        if (itemType == ItemType.MONEY)
        {
            SetItemTypeMoney(value);
        }
        else if (itemType == ItemType.DIAMONDS)
        {
            SetItemTypeDiamonds(value);
        }
        else if (itemType >= ItemType.CONST_FOOT && itemType <= ItemType.CONST_SET)
        {
            SetItemTypeCommonItem(lootBoxOpenStatus);
        }
        else if (itemType >= ItemType.RANDOM_ELITE_FOOT && itemType <= ItemType.RANDOM_ELITE_SET)
        {
            SetItemTypeEliteItem(lootBoxOpenStatus);
        }
        else if (itemType >= ItemType.CARD_FOOT && itemType <= ItemType.CARD_SET)
        {
            SetItemTypeEliteCard(lootBoxOpenStatus);
        }

        // Runs for every branch and resizes the background to the sprite just assigned, or to the
        // existing sprite when no branch matched.
        itemBackground.SetNativeSize();
    }

    void SetItemTypeMoney(int value)
    {
        stripeBarImage.color = orangeColor;
        stripesImage.color = stripesOrangeColor;
        itemBackground.sprite = moneySprite;
        // Example: 250 gives "250 " followed by the Many suffix, while 3 gives "3 " followed by
        // the Few suffix.
        itemText.text = value + " " + GetMoneySuffix(value);
        LoadSparklesParticles(goldSparkles);
        LoadStaticShineParticles(goldShine);
        LoadDynamicShineParticles(goldDynamicShine);
    }

    /// <summary>
    /// Same layout as money, but with the green tier and the diamond plural suffixes.
    /// </summary>
    void SetItemTypeDiamonds(int value)
    {
        stripeBarImage.color = greenColor;
        stripesImage.color = stripesGreenColor;
        itemBackground.sprite = gemsSprite;
        itemText.text = value + " " + GetDiamondsSuffix(value);
        LoadSparklesParticles(greenSparkles);
        LoadStaticShineParticles(greenShine);
        LoadDynamicShineParticles(greenDynamicShine);
    }

    /// <summary>
    /// Common items show their own sprite over the blue background. The item image object is
    /// activated here because only the item and card branches use it. The sprite is sized natively
    /// before the per-type scale and the set offset are applied.
    /// </summary>
    void SetItemTypeCommonItem(LootBoxOpenStatus lootBoxOpenStatus)
    {
        stripeBarImage.color = blueColor;
        stripesImage.color = stripesBlueColor;
        itemBackground.sprite = normalItemSprite;
        itemText.text = GetCommonItemText(lootBoxOpenStatus.item.itemType);
        itemImage.gameObject.SetActive(true);
        itemImage.sprite = GetCommonItemSprite(lootBoxOpenStatus.item);
        itemImage.SetNativeSize();
        // SetNativeSize sets the rect size from the sprite, and this scale then enlarges or
        // mirrors the image on top of that size.
        itemImage.transform.localScale = GetItemSpriteScale(lootBoxOpenStatus.item.itemType);
        CheckIfSpriteNeedsToAdjust(lootBoxOpenStatus.item.itemType, itemImage);
        LoadSparklesParticles(blueSparkles);
        LoadStaticShineParticles(blueShine);
        LoadDynamicShineParticles(blueDynamicShine);
    }
    /// <summary>
    /// Elite items use the purple tier and a two-row layout. SetItemTextInTwoRows moves the main
    /// text up so that itemSecondText can show the set name below it. Both the sprite and the set
    /// name are looked up by skinId rather than item.value, so skinId must hold a value for this
    /// branch.
    /// </summary>
    void SetItemTypeEliteItem(LootBoxOpenStatus lootBoxOpenStatus)
    {
        stripeBarImage.color = purpleColor;
        stripesImage.color = stripesPurpleColor;
        itemBackground.sprite = legendaryItemSprite;

        SetItemTextInTwoRows();

        itemText.text = GetEliteItemText(lootBoxOpenStatus.item.itemType);
        itemImage.gameObject.SetActive(true);
        itemImage.sprite = GetEliteItemSprite(lootBoxOpenStatus);
        itemImage.SetNativeSize();
        itemImage.transform.localScale = GetItemSpriteScale(lootBoxOpenStatus.item.itemType);
        CheckIfSpriteNeedsToAdjust(lootBoxOpenStatus.item.itemType, itemImage);
        Debug.Log(lootBoxOpenStatus.skinId.Value);
        //Trail can do the SkinsManager has the exact skin id in the INT value.
        if (lootBoxOpenStatus.item.itemType == ItemType.RANDOM_ELITE_TRAIL)
        {
            // For trails, the set is found through the trail part matching the skin id. Every
            // other part passes the skin id straight to GetSetSkin.
            itemSecondText.text = Singleton<SkinsManager>.instance.GetSetForSkinPart(lootBoxOpenStatus.skinId.Value, SkinParts.TRAIL).setNameTranslated;
        }
        else
        {
            itemSecondText.text = Singleton<SkinsManager>.instance.GetSetSkin(lootBoxOpenStatus.skinId.Value).setNameTranslated;
        }
        LoadSparklesParticles(violetSparkles);
        LoadStaticShineParticles(violetShine);
        LoadDynamicShineParticles(violetDynamicShine);
    }
    /// <summary>
    /// Cards reuse the purple elite tier but show a fixed card image and a count-based text. No
    /// scale or set offset is applied here, so the card keeps its native size.
    /// </summary>
    void SetItemTypeEliteCard(LootBoxOpenStatus lootBoxOpenStatus)
    {
        stripeBarImage.color = purpleColor;
        stripesImage.color = stripesPurpleColor;
        itemBackground.sprite = legendaryItemSprite;
        itemText.text = GetEliteCardText(lootBoxOpenStatus.item);
        itemImage.gameObject.SetActive(true);
        itemImage.sprite = GetEliteCardSprite(lootBoxOpenStatus.item.itemType);
        itemImage.SetNativeSize();
        LoadSparklesParticles(violetSparkles);
        LoadStaticShineParticles(violetShine);
        LoadDynamicShineParticles(violetDynamicShine);
    }

    /// <summary>
    /// Builds a Resources path from the skin that SkinsManager returns for item.value. Helmets pick
    /// a gender-specific image from the player's data. Types outside the common range leave the
    /// path empty.
    /// </summary>
    Sprite GetCommonItemSprite(ItemInfo itemInfo)
    {
        string resourcePath = string.Empty;

        switch (itemInfo.itemType)
        {
            case ItemType.CONST_FOOT:
                resourcePath += Singleton<SkinsManager>.instance.GetFootSkin(itemInfo.value).shopImage;
                break;

            case ItemType.CONST_HELMET:
                resourcePath += Singleton<SkinsManager>.instance.GetHelmetSkin(itemInfo.value).GetShopImage(FindObjectOfType<UserPreferences>().playerData.playerGender);
                break;

            case ItemType.CONST_TORSO:
                resourcePath += Singleton<SkinsManager>.instance.GetTorsoSkin(itemInfo.value).shopImage;
                break;

            case ItemType.CONST_TRAIL:
                resourcePath += Singleton<SkinsManager>.instance.GetTrailSkin(itemInfo.value).shopImage;
                break;

            case ItemType.CONST_SET:
                resourcePath += Singleton<SkinsManager>.instance.GetSetSkin(itemInfo.value).shopImage;
                break;

            default:
                break;
        }

        return Resources.Load<Sprite>(resourcePath);
    }

    /// <summary>
    /// Works like GetCommonItemSprite, except that every lookup is keyed by skinId instead of
    /// item.value.
    /// </summary>
    Sprite GetEliteItemSprite(LootBoxOpenStatus lootBoxOpenStatus)
    {
        string resourcePath = string.Empty;
        SetSkin setSkin = Singleton<SkinsManager>.instance.GetSetSkin(lootBoxOpenStatus.skinId.Value);

        switch (lootBoxOpenStatus.item.itemType)
        {
            case ItemType.RANDOM_ELITE_FOOT:
                resourcePath += Singleton<SkinsManager>.instance.GetFootSkin(lootBoxOpenStatus.skinId.Value).shopImage;
                break;

            case ItemType.RANDOM_ELITE_HELMET:
                resourcePath += Singleton<SkinsManager>.instance.GetHelmetSkin(lootBoxOpenStatus.skinId.Value).GetShopImage(FindObjectOfType<UserPreferences>().playerData.playerGender);
                break;

            case ItemType.RANDOM_ELITE_TORSO:
                resourcePath += Singleton<SkinsManager>.instance.GetTorsoSkin(lootBoxOpenStatus.skinId.Value).shopImage;
                break;

            case ItemType.RANDOM_ELITE_TRAIL:
                resourcePath += Singleton<SkinsManager>.instance.GetTrailSkin(lootBoxOpenStatus.skinId.Value).shopImage;
                break;

            case ItemType.RANDOM_ELITE_SET:
                resourcePath += Singleton<SkinsManager>.instance.GetSetSkin(lootBoxOpenStatus.skinId.Value).shopImage;
                break;

            default:
                break;
        }

        return Resources.Load<Sprite>(resourcePath);
    }

    /// <summary>
    /// Card images live under Cards/ with one fixed name per part; for example, CARD_HELMET loads
    /// "Cards/card_helmet". A type outside the card range keeps just the "Cards/" prefix.
    /// </summary>
    Sprite GetEliteCardSprite(ItemType itemType)
    {
        string resourcePath = "Cards/";
        switch (itemType)
        {
            case ItemType.CARD_FOOT:
                resourcePath += "card_skis";
                break;

            case ItemType.CARD_HELMET:
                resourcePath += "card_helmet";
                break;

            case ItemType.CARD_SET:
                resourcePath += "card_set";
                break;

            case ItemType.CARD_TORSO:
                resourcePath += "card_overalls";
                break;

            case ItemType.CARD_TRAIL:
                resourcePath += "card_tracer";
                break;

            default:
                break;
        }

        return Resources.Load<Sprite>(resourcePath);
    }

    /// <summary>
    /// Joins the count, a plural word and the part name with spaces. Example: value 3 with
    /// CARD_TORSO gives "3 " + Card_Few + " " + Card_SkiSuit. Exactly 1 picks One; anything up to
    /// 4, including 0 and negative values, picks Few; anything above 4 picks Many.
    /// </summary>
    string GetEliteCardText(ItemInfo itemInfo)
    {
        string itemText = itemInfo.value + " ";

        if (itemInfo.value == 1)
        {
            itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_One");
        }
        else if (itemInfo.value <= 4)
        {
            itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Few");
        }
        else
        {
            itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Many");
        }

        itemText += " ";

        switch (itemInfo.itemType)
        {
            case ItemType.CARD_FOOT:
                itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Skis");
                break;

            case ItemType.CARD_HELMET:
                itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Helmet");
                break;

            case ItemType.CARD_SET:
                itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Set");
                break;

            case ItemType.CARD_TORSO:
                itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_SkiSuit");
                break;

            case ItemType.CARD_TRAIL:
                itemText += Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Card_Trail");
                break;

            default:
                break;
        }

        return itemText;
    }

    /// <summary>
    /// Returns the localized name of a common part, or an empty string for types outside CONST_FOOT
    /// to CONST_SET.
    /// </summary>
    string GetCommonItemText(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.CONST_FOOT:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_CommonSkis");

            case ItemType.CONST_HELMET:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_CommonHelmet");

            case ItemType.CONST_TORSO:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_CommonSkiSuit");

            case ItemType.CONST_TRAIL:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_CommonTrail");

            case ItemType.CONST_SET:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_CommonSet");

            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the localized name of an elite part, or an empty string for types outside
    /// RANDOM_ELITE_FOOT to RANDOM_ELITE_SET.
    /// </summary>
    string GetEliteItemText(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.RANDOM_ELITE_FOOT:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_EliteSkis");

            case ItemType.RANDOM_ELITE_HELMET:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_EliteHelmet");

            case ItemType.RANDOM_ELITE_TORSO:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_EliteSkiSuit");

            case ItemType.RANDOM_ELITE_TRAIL:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_EliteTrail");

            case ItemType.RANDOM_ELITE_SET:
                return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_EliteSet");

            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Uses the same plural split as the card text: 1 gives One, 2 to 4 (and also 0 or below) give
    /// Few, and 5 and above give Many.
    /// </summary>
    string GetMoneySuffix(int money)
    {
        if (money == 1)
        {
            return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Money_One");
        }
        else if (money <= 4)
        {
            return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Money_Few");
        }

        return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Money_Many");
    }

    string GetDiamondsSuffix(int diamonds)
    {
        if (diamonds == 1)
        {
            return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Diamonds_One");
        }
        else if (diamonds <= 4)
        {
            return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Diamonds_Few");
        }

        return Singleton<LanguageController>.instance.GetLocalizedString("LootBoxDrop_Diamonds_Many");
    }

    /// <summary>
    /// The default is a uniform 1.81 scale. Foot items are mirrored horizontally, so x becomes
    /// -1.81, and helmets use 1.61 instead. The helmet check replaces the whole vector, but a type
    /// is never both foot and helmet, so the two adjustments never meet.
    /// </summary>
    Vector3 GetItemSpriteScale(ItemType itemType)
    {
        Vector3 baseScale = new Vector3(1.81f, 1.81f, 1.0f);

        if (itemType == ItemType.CONST_FOOT || itemType == ItemType.RANDOM_ELITE_FOOT)
        {
            baseScale = new Vector3(baseScale.x * -1.0f, baseScale.y, baseScale.z);
        }

        if (itemType == ItemType.CONST_HELMET || itemType == ItemType.RANDOM_ELITE_HELMET)
        {
            baseScale = new Vector3(1.61f, 1.61f, 1.0f);
        }

        return baseScale;
    }

    /// <summary>
    /// Set sprites are moved 16 units up. The offset is added to the current anchored position, so
    /// each call moves the image again; one prize per scene load means it runs once.
    /// </summary>
    void CheckIfSpriteNeedsToAdjust(ItemType itemType, Image image)
    {
        if (itemType == ItemType.CONST_SET || itemType == ItemType.RANDOM_ELITE_SET)
        {
            image.GetComponent<RectTransform>().anchoredPosition += Vector2.up * 16.0f;
        }
    }

    /// <summary>
    /// Moves the main item text up by 23 units from its current position to leave room for
    /// itemSecondText. Only the elite item branch calls it.
    /// </summary>
    void SetItemTextInTwoRows()
    {
        itemText.GetComponent<RectTransform>().anchoredPosition += Vector2.up * 23.0f;
    }

    /// <summary>
    /// The strings are RRGGBBAA hex values, and the bool results of TryParseHtmlString are not
    /// checked.
    /// </summary>
    void InitializeColors()
    {
        ColorUtility.TryParseHtmlString("#DB6106FF", out orangeColor);
        ColorUtility.TryParseHtmlString("#E17202FF", out stripesOrangeColor);
        ColorUtility.TryParseHtmlString("#0036ACFF", out blueColor);
        ColorUtility.TryParseHtmlString("#0146BBFF", out stripesBlueColor);
        ColorUtility.TryParseHtmlString("#009241FF", out greenColor);
        ColorUtility.TryParseHtmlString("#029F42FF", out stripesGreenColor);
        ColorUtility.TryParseHtmlString("#8B13C7FF", out purpleColor);
        ColorUtility.TryParseHtmlString("#9B19CEFF", out stripesPurpleColor);
    }

    /// <summary>
    /// Paths are relative to a Resources folder, and Resources.Load returns null when no Sprite
    /// matches a path.
    /// </summary>
    void LoadSpritesFromResources()
    {
        moneySprite = Resources.Load<Sprite>("artwork_chest_lottery_end_coins");
        gemsSprite = Resources.Load<Sprite>("artwork_chest_lottery_end_gems");
        normalItemSprite = Resources.Load<Sprite>("artwork_chest_lottery_end_common");
        legendaryItemSprite = Resources.Load<Sprite>("artwork_chest_lottery_end_elite");
    }

    /// <summary>
    /// Called from the OK button. With prizes left, reloading the active scene replaces this panel
    /// and runs Awake again, which takes the next prize. With none left, the loading canvas is
    /// enabled and its animation is started toward the MainMenu scene instead.
    /// </summary>
    public void OnClickOK()
    {
        //If there's no more items to show 
        if (lootBoxesManager.lootBoxToOpen.Count <= 0)
        {
            loadingCanvasController.GetComponent<Canvas>().enabled = true;
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
            return;
        }
        
        //Reload scene
         SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void LoadSparklesParticles(GameObject particlesPrefab)
    {
        // The sparkles are parented to this panel and left as the prefab spawns them, and no
        // reference is kept.
        GameObject particlesSystem = Instantiate(particlesPrefab, transform);
    }

    void LoadStaticShineParticles(GameObject staticShinePrefab)
    {
        Transform shineParticleOrigin = transform.FindDeepChild("ShineParticlesOrigin");
        shineParticlesSystem = Instantiate(staticShinePrefab, shineParticleOrigin);
        // Zeroing the local position after parenting places the shine exactly on the origin child.
        shineParticlesSystem.transform.localPosition = Vector3.zero;
    }

    public void StartShineParticles()
    {
        // Does nothing when no prize branch has run and the field is still null.
        if (shineParticlesSystem != null) //If there is a prefab to show, show it 
        {
            shineParticlesSystem.SetActive(true);
        }
    }

    public void StartDynamicParticles()
    {
        if (dynamicShineParticlesSystem != null) //If there is a prefab to show, show it
        {
            dynamicShineParticlesSystem.SetActive(true);
        }
    }

    void LoadDynamicShineParticles(GameObject dynamicShinePrefab)
    {
        Transform dynamicShineOrigin = transform.FindDeepChild("DynamicShineOrigin");
        dynamicShineParticlesSystem = Instantiate(dynamicShinePrefab, dynamicShineOrigin);
        dynamicShineParticlesSystem.transform.localPosition = Vector3.zero;
        // Spawned inactive so that the dynamic shine stays hidden until StartDynamicParticles is
        // called.
        dynamicShineParticlesSystem.SetActive(false);
    }
}
