/*
 * Builds the helmet, suit and ski shop grids from INI text assets, and handles what happens when
 * the player highlights, equips or buys an item. Start defers setup by two frames, looks up the
 * scene's character controllers and saved player data, and only then fills each grid, so every
 * later handler depends on those lookups. Highlighting previews an item on the main character and
 * shows the buy button. Buying checks and deducts money, records the item, marks it in use and
 * saves preferences. The highlighted item, its part, and the three in-use item fields are the
 * state these handlers share.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SkinsMenuController : MonoBehaviour
{
    /// <summary>
    /// Drives the full-body character in the scene; both previews and equips go through it.
    /// </summary>
    private SpineAttachmentController spineAttachmentController = null;
    /// <summary>
    /// Second character, looked up by a head-only name; equipping updates it for helmet and torso
    /// but not for feet, and previews never touch it.
    /// </summary>
    private SpineAttachmentController avatarHeadSpineAttachmentController = null;
    private UserItemsNew userItems = null;
    private UserPreferences userPreferences = null;
    private MoneyAndPointsUpdater moneyAndPointsUpdater = null;
    /// <summary>
    /// The highlighted item and the part it belongs to. The highlight handlers set them,
    /// ResetHighlight clears activeSkin, and the buy path reads them to get the matching Pick
    /// component.
    /// </summary>
    private SkinParts activeSkinPart;
    private GameObject activeSkin = null;
    /// <summary>
    /// Grid items equipped for each part. When another item of that part is equipped, the old one
    /// is switched back to unlocked.
    /// </summary>
    private GameObject helmetInUse = null;
    private GameObject suitInUse = null;
    private GameObject skisInUse = null;
    /// <summary>
    /// Shared buy button; the second Text found under it shows the highlighted item's price.
    /// </summary>
    public GameObject buySkinButton = null;

    private void Start()
    {
        StartCoroutine(DelayedStart());
    }

    private IEnumerator DelayedStart()
    {
        // Waits for the end of two frames, so the Find lookups below run only after that point.
        // The grids need those connections, so they are built afterwards.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        DefineConnections();
        InitializeHelmetsGrid();
        InitializeSuitsGrid();
        InitializeSkisGrid();
    }

    private void DefineConnections()
    {
        spineAttachmentController = GameObject.Find("SpineCharacter").GetComponent<SpineAttachmentController>();
        avatarHeadSpineAttachmentController = GameObject.Find("SpineCharacterHead").GetComponent<SpineAttachmentController>();
        userPreferences = GameObject.Find("Utilities").GetComponent<UserPreferences>();
        // Purchase records are read from the loaded player data.
        userItems = userPreferences.playerData.purchaseItemsData;
        // May be null here; UpdateMoneyAndPoints repeats the lookup before using it.
        moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
    }

    /// <summary>
    /// Initialize helmets grid by instantiating helmet items with sprites,prices from ini file,which represents body helmet attachment.
    /// </summary>
    public void InitializeHelmetsGrid()
    {
        Transform parent = GameObject.Find("HelmetsGrid").GetComponent<Transform>();
        INIParser parser = new INIParser();
        TextAsset source = Resources.Load("Skins/Helmets") as TextAsset;
        parser.Open(source);
        // Reads the item count N from the General section, then sections helmet_1 to helmet_N. A
        // missing key gives 0 and an empty grid.
        int helmetsCount = parser.ReadValue("General", "helmets_number", 0);
        for (int i = 1; i <= helmetsCount; i++)
        {
            string helmetProperties = "helmet_" + i;
            // Each item is a new instance of the prefab appended under the grid, with its scale
            // reset to one after reparenting.
            var helmet = Instantiate(Resources.Load("SkinsMenu/Helmet")) as GameObject;
            helmet.transform.SetParent(parent);
            helmet.transform.localScale = Vector3.one;
            // Missing keys fall back to a price of 100 and an id of 0.
            int skinPrice = parser.ReadValue(helmetProperties, "price", 100);
            helmet.GetComponent<HelmetPick>().skinPrice = skinPrice;
            var pick = helmet.GetComponent<HelmetPick>();
            pick.skinId = parser.ReadValue(helmetProperties, "id", 0);
            pick.skinPrice = skinPrice;
            // Show [In use] status if this helmet is in use
            if (userItems.IsSkinPartPurchased(pick.skinId, SkinParts.HELMET))
            {
                // A purchased helmet shows as in use only when its id matches the saved head id.
                // That item is also remembered in helmetInUse for later swaps.
                if (userPreferences.playerData.jumperData.head == pick.skinId)
                {
                    pick.SetInUse();
                    helmetInUse = helmet;
                }
                else
                {
                    pick.SetUnlocked();
                }
            }
            else
            {
                pick.SetLocked();
            }
            string skinImage= parser.ReadValue(helmetProperties, "image", string.Empty);
            // Helmet images depend on gender. The lord default shop_helmet_27, for example,
            // becomes shop_helmet_27_male or shop_helmet_27_female, and any other gender value
            // keeps the bare name.
            if (userPreferences.playerData.playerGender == Globals.GENDER.MALE)
            {
                skinImage += "_male";

            }
            else if (userPreferences.playerData.playerGender == Globals.GENDER.FEMALE)
            {
                skinImage += "_female";
            }
            pick.SetSkinImage(skinImage);
            helmet = null;
        }
        // Load lord helmet 
        if (userPreferences.playerData.lord)
        {
            LoadLordHelmet(parent,parser);
        }
        parser.Close();
    }

    /// <summary>
    /// Initialize lord helmet and put insert it above all other items.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="parser"></param>
    private void LoadLordHelmet(Transform parent, INIParser parser)
    {
        string lordHelmetProperties = "helmet_lord";
        var helmet = Instantiate(Resources.Load("SkinsMenu/Helmet")) as GameObject;
        helmet.transform.SetParent(parent);
        helmet.transform.localScale = Vector3.one;
        var pick = helmet.GetComponent<HelmetPick>();
        // Lord items skip the purchase check. The price is 0 and the item is either in use or
        // unlocked, never locked; a missing id key falls back to 27.
        pick.skinId = parser.ReadValue(lordHelmetProperties, "id", 27);
        pick.skinPrice = 0;
        if (userPreferences.playerData.jumperData.head == pick.skinId)
        {
            pick.SetInUse();
            helmetInUse = helmet;
        }
        else
        {
            pick.SetUnlocked();
        }

        string skinImage = parser.ReadValue(lordHelmetProperties, "image", "shop_helmet_27");

        if (userPreferences.playerData.playerGender == Globals.GENDER.MALE)
        {
            skinImage += "_male";

        }
        else if (userPreferences.playerData.playerGender == Globals.GENDER.FEMALE)
        {
            skinImage += "_female";
        }
        pick.SetSkinImage(skinImage);
        helmet = null;
    }

    /// <summary>
    /// Initialize suits grid by instantiating suit items with sprites,prices from ini file,which represents body torso attachment.
    /// </summary>
    public void InitializeSuitsGrid()
    {
        Transform parent = GameObject.Find("SuitsGrid").GetComponent<Transform>();
        INIParser parser = new INIParser();
        TextAsset source = Resources.Load("Skins/Torsos") as TextAsset;
        parser.Open(source);
        // Same pattern as helmets, reading torso_1 to torso_N from the Torsos asset, with the
        // count stored under torso_number.
        int helmetsCount = parser.ReadValue("General", "torso_number", 0);
        for (int i = 1; i <= helmetsCount; i++)
        {
            string suitProperties = "torso_" + i;
            GameObject suit = Instantiate(Resources.Load("SkinsMenu/Suit")) as GameObject;
            suit.transform.SetParent(parent);
            suit.transform.localScale = Vector3.one;
            int skinPrice=parser.ReadValue(suitProperties, "price", 100);
            // Unlike helmets, suits write their price into a Text on the item itself.
            suit.GetComponentInChildren<Text>().text =skinPrice.ToString();
            var pick = suit.GetComponent<SuitPick>();
            pick.skinId = parser.ReadValue(suitProperties, "id", 0);
            pick.skinPrice = skinPrice;
            // Show [In use] status if this suit is in use
            if (userItems.IsSkinPartPurchased(pick.skinId, SkinParts.TORSO))
            {
                if (userPreferences.playerData.jumperData.torso == pick.skinId)
                {
                    pick.SetInUse();
                    suitInUse = suit;
                }
                else
                {
                    pick.SetUnlocked();
                }
            }
            else
            {
                pick.SetLocked();
            }
            // Suit and ski images get no gender suffix.
            string skinImage = parser.ReadValue(suitProperties, "image", string.Empty);
            pick.SetSkinImage(skinImage);
            suit = null;
        }
        // Load lord suit
        if (userPreferences.playerData.lord)
        {
            LoadLordSuit(parent, parser);
        }

        parser.Close();
    }

    /// <summary>
    /// Initialize lord suit and put insert it above all other items.

    /// </summary>
    /// <param name="parent"></param>
    /// <param name="parser"></param>
    private void LoadLordSuit(Transform parent, INIParser parser)
    {
        string lordSuitProperties = "torso_lord";
        var suit = Instantiate(Resources.Load("SkinsMenu/Suit")) as GameObject;
        suit.transform.SetParent(parent);
        suit.transform.localScale = Vector3.one;
        var pick = suit.GetComponent<SuitPick>();
        pick.skinId = parser.ReadValue(lordSuitProperties, "id", 27);
        pick.skinPrice = 0;
        if (userPreferences.playerData.jumperData.torso == pick.skinId)
        {
            pick.SetInUse();
            suitInUse = suit;
        }
        else
        {
            pick.SetUnlocked();
        }

        string skinImage = parser.ReadValue(lordSuitProperties, "image", "shop_suit_27");
        pick.SetSkinImage(skinImage);
        suit = null;
    }

    /// <summary>
    /// Initialize skis grid by instantiating skis items with sprites,prices from ini file,which represents body foot attachment.
    /// </summary>
    public void InitializeSkisGrid()
    {
        Transform parent = GameObject.Find("SkisGrid").GetComponent<Transform>();
        INIParser parser = new INIParser();
        TextAsset source = Resources.Load("Skins/Feet") as TextAsset;
        parser.Open(source);
        // Same pattern as suits, reading foot_1 to foot_N from the Feet asset, with the count
        // stored under foot_number.
        int helmetsCount = parser.ReadValue("General", "foot_number", 0);
        for (int i = 1; i <= helmetsCount; i++)
        {
            string skisProperties = "foot_" + i;
            GameObject skis = Instantiate(Resources.Load("SkinsMenu/Skis")) as GameObject;
            skis.transform.SetParent(parent);
            skis.transform.localScale = Vector3.one;
            int skinPrice = parser.ReadValue(skisProperties, "price", 100);
            skis.GetComponentInChildren<Text>().text = skinPrice.ToString();
            var pick = skis.GetComponent<SkisPick>();
            pick.skinId = parser.ReadValue(skisProperties, "id", 0);
            pick.skinPrice = skinPrice;
            // Show [In use] status if these skis are in use
            if (userItems.IsSkinPartPurchased(pick.skinId, SkinParts.FOOT))
            {
                if (userPreferences.playerData.jumperData.foot == pick.skinId)
                {
                    pick.SetInUse();
                    skisInUse = skis;
                }
                else
                {
                    pick.SetUnlocked();
                }
            }
            else
            {
                pick.SetLocked();
            }
            string skinImage = parser.ReadValue(skisProperties, "image", string.Empty);
            pick.SetSkinImage(skinImage);
            skis = null;
        }
        // Load lord skis
        if (userPreferences.playerData.lord)
        {
            LoadLordSkis(parent, parser);
        }
        parser.Close();
    }

    /// <summary>
    /// Initialize lord skis and put it above all other items.

    /// </summary>
    /// <param name="parent"></param>
    /// <param name="parser"></param>
    private void LoadLordSkis(Transform parent, INIParser parser)
    {
        string lordSkisProperties = "foot_lord";
        var skis = Instantiate(Resources.Load("SkinsMenu/Skis")) as GameObject;
        skis.transform.SetParent(parent);
        skis.transform.localScale = Vector3.one;
        var pick = skis.GetComponent<SkisPick>();
        pick.skinId = parser.ReadValue(lordSkisProperties, "id", 27);
        pick.skinPrice = 0;
        if (userPreferences.playerData.jumperData.foot == pick.skinId)
        {
            pick.SetInUse();
            skisInUse = skis;
        }
        else
        {
            pick.SetUnlocked();
        }

        string skinImage = parser.ReadValue(lordSkisProperties, "image", "shop_skis_27");
        pick.SetSkinImage(skinImage);
        skis = null;
    }

    /// <summary>
    /// Call set helmet, set suit or set skis methods, in dependence of which skin part you want to change in scene character body. 
    /// </summary>
    /// <param name="skinId"></param>
    /// <param name="skinPart"></param>
    public void SetSkinAttachment(int skinId, SkinParts skinPart)
    {
        // Equips for real. The main character always changes, and the head-only character follows
        // for helmet and torso. The id is written to the matching saved field, and the preferences
        // are saved.
        spineAttachmentController.SetAttachment(skinId, skinPart);
        switch (skinPart)
        {
            case SkinParts.HELMET:
                avatarHeadSpineAttachmentController.SetAttachment(skinId, skinPart);
                userPreferences.playerData.jumperData.head = skinId;
                break;
            case SkinParts.TORSO:
                avatarHeadSpineAttachmentController.SetAttachment(skinId, skinPart);
                userPreferences.playerData.jumperData.torso = skinId;
                break;
            case SkinParts.FOOT:
                userPreferences.playerData.jumperData.foot = skinId;
                break;
        }

        userPreferences.Save(false);
    }

    /// <summary>
    /// Call this method when helmet is highlighted. Make visible buy button. Set helmet attachment.
    /// </summary>
    /// <param name="helmet"></param>
    public void OnHelmetHighlight(GameObject helmet)
    {
        ResetHighlight();
        activeSkinPart = SkinParts.HELMET;
        var pick = helmet.GetComponent<HelmetPick>();
        // ResetHighlight above clears the previous highlight, of any part, and hides the buy
        // button, which is shown again for this item.
        activeSkin = helmet;
        buySkinButton.SetActive(true);
        buySkinButton.GetComponentsInChildren<Text>()[1].text =pick.skinPrice.ToString();
       
        // Only previews on the main character. Nothing is saved, and the in-use item stays the
        // same until an unlock or a purchase.
        spineAttachmentController.SetAttachment(pick.skinId, SkinParts.HELMET);
    }

    /// <summary>
    /// Call this method when helmet is unlocked.
    /// </summary>
    /// <param name="newHelmet"></param>
    public void OnHelmetUnlocked(GameObject newHelmet)
    {
        // Switches the previous in-use helmet back to unlocked, takes the new one, then equips and
        // saves through SetSkinAttachment. Expects helmetInUse to already hold an item.
        helmetInUse.GetComponent<HelmetPick>().SetUnlocked();
        helmetInUse = newHelmet;
        var pick = helmetInUse.GetComponent<HelmetPick>();
        SetSkinAttachment(pick.skinId, SkinParts.HELMET);
    }

    /// <summary>
    /// Call this method when suit(torso) is highlighted. Make visible buy button. Set suit(torso) attachment.
    /// </summary>
    /// <param name="suit"></param>
    public void OnSuitHighlight(GameObject suit)
    {
        // Same flow as OnHelmetHighlight, for the torso part.
        ResetHighlight();
        activeSkinPart = SkinParts.TORSO;
        var pick = suit.GetComponent<SuitPick>();
        activeSkin = suit;
        buySkinButton.SetActive(true);
        buySkinButton.GetComponentsInChildren<Text>()[1].text = pick.skinPrice.ToString();
        spineAttachmentController.SetAttachment(pick.skinId, SkinParts.TORSO);
    }

    /// <summary>
    /// Call this method when suit(torso) is unlocked.
    /// </summary>
    /// <param name="newSuit"></param>
    public void OnSuitUnlocked(GameObject newSuit)
    {
        // Same swap as OnHelmetUnlocked, for the torso part.
        suitInUse.GetComponent<SuitPick>().SetUnlocked();
        suitInUse = newSuit;
        var pick = suitInUse.GetComponent<SuitPick>();
        SetSkinAttachment(pick.skinId, SkinParts.TORSO);
    }

    /// <summary>
    /// Call this method when skis(foot) is highlighted. Make visible buy button. Set skis(foot) attachment.
    /// </summary>
    /// <param name="skis"></param>
    public void OnSkisHighlight(GameObject skis)
    {
        ResetHighlight();
        activeSkinPart = SkinParts.FOOT;
        var pick = skis.GetComponent<SkisPick>();
        activeSkin = skis;
        buySkinButton.SetActive(true);
        buySkinButton.GetComponentsInChildren<Text>()[1].text = pick.skinPrice.ToString();
        spineAttachmentController.SetAttachment(pick.skinId,SkinParts.FOOT);
    }

    /// <summary>
    /// Call this method when skis(foot) is unlocked.
    /// </summary>
    /// <param name="newSkis"></param>
    public void OnSkisUnlocked(GameObject newSkis)
    {
        // Same swap as OnHelmetUnlocked, for the foot part.
        skisInUse.GetComponent<SkisPick>().SetUnlocked();
        skisInUse = newSkis;
        var pick = skisInUse.GetComponent<SkisPick>();
        SetSkinAttachment(pick.skinId, SkinParts.FOOT);
    }

    /// <summary>
    /// Reset highlights of last highlighted skins part.
    /// </summary>
    public void ResetHighlight()
    {
        // With nothing highlighted, this does nothing and leaves the buy button as it is.
        // Otherwise it turns off the previous item's highlight through the Pick type that matches
        // activeSkinPart.
        if (activeSkin != null)
        {
            switch (activeSkinPart)
            {
                case SkinParts.HELMET:
                    activeSkin.GetComponent<HelmetPick>().SetHighlight(false);
                    break;
                case SkinParts.TORSO:
                    activeSkin.GetComponent<SuitPick>().SetHighlight(false);
                    break;
                case SkinParts.FOOT:
                    activeSkin.GetComponent<SkisPick>().SetHighlight(false);
                    break;
            }
            activeSkin = null;
            buySkinButton.SetActive(false);
        }
    }

    /// <summary>
    /// Triggered when a buy button is clicked.
    /// </summary>
    public void OnSkinBuy()
    {
        // Dispatches on the part of the last highlight. Each buy method reads activeSkin, so a
        // highlight must come before the click. The money and points on screen are refreshed
        // whichever branch ran, including when the purchase was refused.
        switch (activeSkinPart)
        {
            case SkinParts.HELMET:
                BuyHelmet();
                break;
            case SkinParts.TORSO:
                BuyTorso();
                break;
            case SkinParts.FOOT:
                BuyFoot();
                break;
        }
        UpdateMoneyAndPoints();
    }
    
    /// <summary>
    /// Call this method when you carry out any purchase and you want to update money and points count on sceen.
    /// </summary>
    private void UpdateMoneyAndPoints()
    {
        // Repeats the scene lookup if the earlier one found nothing, and skips the refresh if
        // there is still no updater.
        if (moneyAndPointsUpdater == null)
        {
            moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
        }
        if (moneyAndPointsUpdater != null)
        {
            moneyAndPointsUpdater.updateMoney();
            moneyAndPointsUpdater.updatePoints();
        }
    }

    /// <summary>
    /// Call buy methods.
    /// </summary>
    private void BuyHelmet()
    {
        var pick = activeSkin.GetComponent<HelmetPick>();
        int itemId = pick.skinId;
        int skinPrice = pick.skinPrice;
        // Money equal to the price is enough: with 100 coins and a price of 100, the helmet is
        // bought and money drops to 0. Otherwise nothing changes and the coin purchase panel
        // opens.
        if (userPreferences.playerData.money >= skinPrice)
        {
            var audioControllerInstance = FindObjectOfType<AudioController>();
            audioControllerInstance.Play("money_spend", null, true, false);
            // The item is recorded as bought and marked in use, then OnHelmetUnlocked swaps out
            // the old in-use helmet and saves the new head id. ResetHighlight then clears
            // activeSkin; pick was captured earlier, so it stays usable after that.
            userItems.BuyItem(itemId, SkinParts.HELMET);
            pick.SetHighlight(false);
            pick.SetInUse();
            OnHelmetUnlocked(activeSkin);
            ResetHighlight();
            buySkinButton.SetActive(false);
            activeSkin = null;
            userPreferences.playerData.jumperData.head = pick.skinId;
            // Money is deducted last, and the preferences are saved again so the new balance is
            // stored.
            userPreferences.playerData.money -= skinPrice;
            userPreferences.Save(false);
        }
        else
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
    }

    private void BuyTorso()
    {
        // Same steps as BuyHelmet, using the suit swap and the torso id.
        var pick = activeSkin.GetComponent<SuitPick>();
        int itemId = pick.skinId;
        int skinPrice = pick.skinPrice;
        if (userPreferences.playerData.money >= skinPrice)
        {
            var audioControllerInstance = FindObjectOfType<AudioController>();
            audioControllerInstance.Play("money_spend", null, true, false);
            userItems.BuyItem(itemId, SkinParts.TORSO);
            pick.SetHighlight(false);
            pick.SetInUse();
            OnSuitUnlocked(activeSkin);
            ResetHighlight();
            buySkinButton.SetActive(false);
            activeSkin = null;
            userPreferences.playerData.jumperData.torso = pick.skinId;
            userPreferences.playerData.money -= skinPrice;
            userPreferences.Save(false);
        }
        else
        {

            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
    }

    private void BuyFoot()
    {
        // Same steps as BuyHelmet, using the ski swap and the foot id.
        var pick = activeSkin.GetComponent<SkisPick>();
        int itemId = pick.skinId;
        int skinPrice = pick.skinPrice;
        if (userPreferences.playerData.money >= skinPrice)
        {
            var audioControllerInstance = FindObjectOfType<AudioController>();
            audioControllerInstance.Play("money_spend", null, true, false);
            userItems.BuyItem(itemId, SkinParts.FOOT);
            pick.SetHighlight(false);
            pick.SetInUse();
            OnSkisUnlocked(activeSkin);
            ResetHighlight();
            buySkinButton.SetActive(false);
            activeSkin = null;
            userPreferences.playerData.jumperData.foot = pick.skinId;
            userPreferences.playerData.money -= skinPrice;
            userPreferences.Save(false);
        }
        else
        {

            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
    }
}
