/*
 * Builds the grid of helmet skins and handles previewing, equipping and buying them. Start adds a
 * labeled group of normal helmets, then one special helmet from SkinsManager, then a labeled group
 * of elite helmets. Each entry is marked in use, unlocked or locked from saved data.
 * OnHelmetHighlight and OnHelmetSetIn share the helmetInUse field with the buy handlers:
 * highlighting previews the helmet and shows the buy button priced in coins or helmet cards, and a
 * successful purchase deducts the price, saves and equips. The panel's own buy button is created
 * in Awake and destroyed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHelmetsPanel : MonoBehaviour, IBackAction
{
    public RectTransform helmetsGrid;

    UserPreferences userPreferences;
    UserItemsNew userItems;

    [SerializeField]
    private UIItemTypeLabel itemsTypesLabel;

    [SerializeField]
    private HelmetPick helmetPrefab;
    [SerializeField]
    private UIBuySkinButton buySkinButtonPrefab;

    /// <summary>
    /// Holds the most recently highlighted or equipped entry, not only the worn one.
    /// OnHelmetHighlight replaces it too, and the buy handlers charge for whatever it holds.
    /// </summary>
    private HelmetPick helmetInUse;
    SpineAttachmentController spineAttachmentController;

    /// <summary>
    /// Instantiated without a parent, so it is not a child of this panel; OnDestroy has to destroy
    /// it explicitly.
    /// </summary>
    private UIBuySkinButton buySkinButton;

    private CanvasPanelAnimation panelAnimations;

    #region mono
    private void Awake()
    {
        // Expects a UserPreferences object in the scene; its purchase data is read here for
        // building the grid.
        userPreferences = FindObjectOfType<UserPreferences>();
        userItems = userPreferences.playerData.purchaseItemsData;
        spineAttachmentController = FindObjectOfType<SpineAttachmentController>();
        buySkinButton = Instantiate(buySkinButtonPrefab);
        panelAnimations = GetComponentInChildren<CanvasPanelAnimation>();
    }

    private void Start()
    {
        InitializeHelmetsGrid();
    }

    private void InitializeHelmetsGrid()
    {
        // The special helmet is added between the two groups without a label of its own. It
        // therefore sits at the end of the normal group, or at the top when that group is empty.
        List<HelmetSkin> helmets = Singleton<SkinsManager>.instance.GetHelmetSkins();

        List<HelmetSkin> normalHelmetsSkins = helmets.FindAll(x => x.isElite == false);
        List<HelmetSkin> epicHelmetsSkins = helmets.FindAll(x => x.isElite);

        if (normalHelmetsSkins.Count > 0)
        {
            LoadSkins(normalHelmetsSkins, UIItemTypeLabel.ItemQuality.Normal);
        }

        CreateHelmet(Singleton<SkinsManager>.instance.GetLordHelmetSkin());

        if (epicHelmetsSkins.Count > 0)
        {
            LoadSkins(epicHelmetsSkins, UIItemTypeLabel.ItemQuality.Epic);
        }
    }

    public void LoadSkins( List<HelmetSkin> skinsList, UIItemTypeLabel.ItemQuality itemQuality )
    {
        // The label is instantiated first so it precedes its helmets in the grid's child order.
        CreateItemQualityLabel(itemQuality);

        for (int i = 0; i < skinsList.Count; i++)
        {
            HelmetSkin helmetSkin = skinsList[i];
            CreateHelmet(helmetSkin);
        }
    }

    private void CreateHelmet( HelmetSkin currentSkin )
    {
        // A null skin creates no entry, so the special helmet slot simply disappears when none is
        // returned.
        if (currentSkin == null)
        {
            return;
        }

        HelmetPick helmetPrefInstance = Instantiate(helmetPrefab, helmetsGrid);
        helmetPrefInstance.transform.localScale = Vector3.one;
        var skinPrice = currentSkin.shopPrice;
        helmetPrefInstance.skinPrice = skinPrice;
        helmetPrefInstance.skinId = currentSkin.id;
        helmetPrefInstance.skinPrice = skinPrice;
        helmetPrefInstance.isEpic = currentSkin.isElite;

        // An owned helmet matching the saved head id is marked in use, and any other owned one is
        // unlocked. An unowned helmet is locked even if its id matches the saved head.
        if (userItems.IsSkinPartPurchased(helmetPrefInstance.skinId, SkinParts.HELMET))
        {
            if (userPreferences.playerData.jumperData.head == helmetPrefInstance.skinId)
            {
                helmetPrefInstance.SetInUse();
                helmetInUse = helmetPrefInstance;
            }
            else
                helmetPrefInstance.SetUnlocked();
        }
        else
            helmetPrefInstance.SetLocked();

        // Shop art is chosen by the saved player gender.
        string helmetImage = currentSkin.GetShopImage(userPreferences.playerData.playerGender);
        helmetPrefInstance.SetSkinImage(helmetImage);
    }

    /// <summary>
    /// Always previews the helmet with the given tint. It writes and saves the helmet as the worn
    /// head only when it is owned, so previews of unowned helmets are never persisted. Nothing
    /// happens at all without a SpineAttachmentController.
    /// </summary>
    internal void SetSkinAttachment(int skinId, Color colour)
    {
        if (spineAttachmentController != null)
        {
            spineAttachmentController.SetSlotColour(SkinParts.HELMET, colour);
            spineAttachmentController.SetAttachment(skinId, SkinParts.HELMET);

            if (userPreferences.playerData.purchaseItemsData.IsSkinPartPurchased(skinId, SkinParts.HELMET))
            {
                userPreferences.playerData.jumperData.head = skinId;
                userPreferences.Save();
            }
        }
    }

    internal void OnHelmetSetIn(HelmetPick helmetPick)
    {
        if (helmetInUse != null)
        {
            helmetInUse.SetHighlight(false);
        }

        helmetInUse = helmetPick;
        helmetInUse.SetInUse();

        SetSkinAttachment(helmetInUse.skinId, Color.white);
        buySkinButton.Hide();
    }

    /// <summary>
    /// Unlike OnHelmetSetIn, this does not mark the entry in use. Elite helmets preview tinted
    /// black and normal ones white, whether owned or not.
    /// </summary>
    internal void OnHelmetHighlight( HelmetPick helmetPick )
    {
        HelmetPick helmetHighlight = helmetPick;
        if (helmetInUse != null)
        {
            helmetInUse.SetHighlight(false);
        }
        helmetInUse = helmetHighlight;

        if (helmetInUse.isEpic)
        {
            SetSkinAttachment(helmetInUse.skinId, Color.black);
        }
        else
        {
            SetSkinAttachment(helmetInUse.skinId, Color.white);
        }

        // The ShowLord button appears when the lord flag is false and the helmet id equals the id
        // of GetLordSet. Otherwise elite helmets are priced in helmet cards and the rest in money.
        if( userPreferences.playerData.lord == false && helmetInUse.skinId == Singleton<SkinsManager>.instance.GetLordSet().id )
        {
            buySkinButton.ShowLord( OnBuySkinLord );
        }
        else
        {
            buySkinButton.Show( helmetInUse.skinPrice, helmetInUse.isEpic ? ItemType.CARD_HELMET : ItemType.MONEY, OnBuySkinButtonPressed );
        }
    }

    private void CreateItemQualityLabel( UIItemTypeLabel.ItemQuality itemQuality )
    {
        UIItemTypeLabel label = Instantiate(itemsTypesLabel, helmetsGrid);
        label.SetItemType(itemQuality);
    }
    #endregion

    #region animations
    public void Show()
    {
        // Registering makes OnBackAction receive back presses while the panel is open; Hide
        // unregisters.
        Singleton<Globals>.instance.backManager.RegisterObject( this );
        panelAnimations.FadeIn( 0.1f, 0.35f );
        SetTitle();
    }

    private void SetTitle()
    {
        UITitlePanel UIpanel = FindObjectOfType<UITitlePanel>();
        if (UIpanel != null)
        {
            UIpanel.SetTitle(LanguageController.instance.GetLocalizedString("helmets"));
        }
    }

    public void Hide()
    {
        Singleton<Globals>.instance.backManager.UnregisterObject( this );
        buySkinButton.Hide();
        panelAnimations.FadeOut( 0.1f, 0.35f );
    }
    #endregion

    #region handle back actions
    public void OnBackAction()
    {
        // Back presses are ignored while panelAnimations reports the panel is not interactable.
        if (panelAnimations.Interactable)
        {
            Hide();
            UIOutfitsPanel.ShowPanel();
            Singleton<AudioController>.instance.Play("snd_button");
        }
    }
    #endregion

    #region details and buy
    /// <summary>
    /// Reuses a panel already in the scene; otherwise it loads the prefab from Resources, whose
    /// Awake and Start then build the grid.
    /// </summary>
    public static void ShowPanel()
    {
        UIHelmetsPanel panel = FindObjectOfType<UIHelmetsPanel>();
        if (panel != null)
        {
            panel.Show();
        }
        else
        {
            Instantiate(Resources.Load<UIHelmetsPanel>("PlayerDevelopement/UI_HelmetsGrid")).Show();
        }
    }

    private void OnBuySkinButtonPressed()
    {
        if (helmetInUse.isEpic)
        {
            BuyForCards();
        }
        else
        {
            BuyForCash();
        }
    }

    private void OnBuySkinLord()
    {
        IAPPanelController.CrateIAPPanel( IAPPanel.VIP );
    }

    /// <summary>
    /// Example: price 500 with 300 coins opens the coin store. With 600 coins BuyItem is attempted,
    /// and only if it succeeds is the head set, 500 deducted leaving 100, and the data saved.
    /// </summary>
    private void BuyForCash()
    {
        if (helmetInUse.skinPrice > userPreferences.playerData.money)
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
        else
        {
            if (userPreferences.playerData.purchaseItemsData.BuyItem(helmetInUse.skinId, SkinParts.HELMET))
            {
                userPreferences.playerData.jumperData.head = helmetInUse.skinId;
                userPreferences.playerData.money -= helmetInUse.skinPrice;
                userPreferences.Save();

                OnItemPurchased();
				PlayerDevelopementAnimationsController.Rise(false);
            }
        }
    }

    private void BuyForCards()
    {
        // Short by cards: the popup receives the shortfall. Example: price 5 with 3 helmet cards
        // reports 2.
        if (helmetInUse.skinPrice > userPreferences.playerData.cardsHelmet)
        {
            PopUpNoCards.CreateInstance(ItemType.CARD_HELMET, helmetInUse.skinPrice - userPreferences.playerData.cardsHelmet);
        }
        else
        {
            if (userPreferences.playerData.purchaseItemsData.BuyItem(helmetInUse.skinId, SkinParts.HELMET))
            {
                userPreferences.playerData.jumperData.head = helmetInUse.skinId;
                userPreferences.playerData.cardsHelmet -= helmetInUse.skinPrice;
                userPreferences.Save();

                OnItemPurchased();
				PlayerDevelopementAnimationsController.Rise(true);
            }
        }
    }

    /// <summary>
    /// Equipping through OnHelmetSetIn also hides the buy button. A BuyingParticlesController is
    /// expected in the scene.
    /// </summary>
    private void OnItemPurchased()
    {
        OnHelmetSetIn(helmetInUse);

        FindObjectOfType<BuyingParticlesController>().PlayParticlesOnItemBuy(helmetInUse.isEpic);
    }
    #endregion

    #region mono
    private void OnDestroy()
    {
        // Calls SetCurrentPlayerSkin on the character when the panel is destroyed, then removes
        // the separately parented buy button.
        if (spineAttachmentController != null)
        {
            spineAttachmentController.SetCurrentPlayerSkin();
        }

        if (buySkinButton != null)
        {
            Destroy(buySkinButton.gameObject);
        }
    }
    #endregion
}
