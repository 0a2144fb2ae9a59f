/*
 * Builds the grid of outfit sets and handles previewing, equipping and buying whole sets. Start
 * adds a labeled normal group, the special set on the normal prefab, then a labeled epic group
 * from a separate prefab. Each entry is locked or unlocked by purchase data, marked in use when
 * head, torso and foot all match the saved jumper data, and loses its new tag when none is needed.
 * Highlighting and equipping share setInUse with the buy handlers and preview every part, writing
 * saved parts only for owned sets. Purchases deduct coins or set cards, save and equip.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISetsPanel : MonoBehaviour, IBackAction
{
    public RectTransform skisGrid;

    UserPreferences userPreferences;
    UserItemsNew userItems;

    /// <summary>
    /// Holds the most recently highlighted or equipped set. OnSetHighlight replaces it too, and the
    /// buy handlers price and buy whatever it holds.
    /// </summary>
    SetPick setInUse;

    [SerializeField]
    private UIItemTypeLabel itemsTypesLabel;

    [SerializeField]
    private SetPick setsPrefab;

    /// <summary>
    /// The prefab is chosen by the quality passed to CreateSet, not by the skin's elite flag, so
    /// the special set always uses the normal prefab.
    /// </summary>
    [SerializeField]
    private SetPick epicSetsPrefab;

    [SerializeField]
    private UIBuySkinButton buySkinButtonPrefab;

    /// <summary>
    /// Looked up once in Awake. The attachment and trails controllers are null-checked before use.
    /// </summary>
    private SpineAttachmentController spineAttachmentController;
    private PlayerDevelopementTrailsController trailsController;
    private AdjustTrailsPosition adjustTrailsPosition;

    private UIBuySkinButton buySkinButton;

    private CanvasPanelAnimation panelAnimations;

    #region mono
    void Awake()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        userItems = userPreferences.playerData.purchaseItemsData;
        spineAttachmentController = FindObjectOfType<SpineAttachmentController>();
        trailsController = FindObjectOfType<PlayerDevelopementTrailsController>();
        adjustTrailsPosition = FindObjectOfType<AdjustTrailsPosition>();
        // Instantiated without a parent, so OnDestroy must destroy it explicitly.
        buySkinButton = Instantiate(buySkinButtonPrefab);
        panelAnimations = GetComponentInChildren<CanvasPanelAnimation>();
    }

    void Start()
    {
        InitializeSetsGrid();
    }

    private void InitializeSetsGrid()
    {
        List<SetSkin> sets = Singleton<SkinsManager>.instance.GetSetSkins();

        List<SetSkin> normalSets = sets.FindAll(x => x.isElite == false);
        List<SetSkin> epicSets = sets.FindAll(x => x.isElite);

        if (normalSets.Count > 0)
        {
            LoadSetsSkins(normalSets, UIItemTypeLabel.ItemQuality.Normal);
        }

        // Added after the normal group without its own label; CreateSet skips it if it is null.
        SetSkin lordSet = Singleton<SkinsManager>.instance.GetLordSet();

        CreateSet(lordSet, UIItemTypeLabel.ItemQuality.Normal);

        if (epicSets.Count > 0)
        {
            LoadSetsSkins(epicSets, UIItemTypeLabel.ItemQuality.Epic);
        }
    }

    void LoadSetsSkins( List<SetSkin> sets, UIItemTypeLabel.ItemQuality itemsQuality )
    {
        CreateItemQualityLabel(itemsQuality);

        for (int i = 0; i < sets.Count; i++)
        {
            SetSkin setSkin = sets[i];
            CreateSet(setSkin, itemsQuality);
        }
    }

    /// <summary>
    /// Ownership and in-use state are applied independently, so an owned, worn set is first
    /// unlocked and then marked in use. If several sets match the saved parts, setInUse ends up
    /// holding the last one in grid order.
    /// </summary>
    private void CreateSet( SetSkin set, UIItemTypeLabel.ItemQuality itemsQuality)
    {
        if (set == null)
        {
            return;
        }

        SetPick setPrefInstance;

        if (itemsQuality == UIItemTypeLabel.ItemQuality.Normal)
            setPrefInstance = Instantiate(setsPrefab, skisGrid);
        else
            setPrefInstance = Instantiate(epicSetsPrefab, skisGrid);

        setPrefInstance.transform.localScale = Vector3.one;
        setPrefInstance.InitializeSetSkin(set);

        if (userItems.IsSkinSetPurchased(set.id))
        {
            setPrefInstance.SetUnlocked();
        }
        else
        {
            setPrefInstance.SetLocked();
        }

        if (IsSetInUse(set))
        {
            setPrefInstance.SetInUse();
            setInUse = setPrefInstance;
        }

        // The new tag is hidden unless the tag manager reports one is needed for this set's
        // skinId.
        if (!IsSetTaggedNew(set))
        {
            setPrefInstance.HideNewItemTag();
        }
    }

    /// <summary>
    /// Marks the pick as in use, previews and, for owned sets, saves its parts, then hides the buy
    /// button.
    /// </summary>
    internal void OnSetSetIn(SetPick setPick)
    {
        if (setInUse != null)
        {
            setInUse.SetHighlight(false);
        }
        setInUse = setPick;
        setInUse.SetInUse();

        SetSetAttachements(setPick.targetSetSkin, setInUse.targetSetSkin.isElite);
        buySkinButton.Hide();
    }

    /// <summary>
    /// Unlike OnSetSetIn, this does not mark the entry in use. Without the lord flag, highlighting
    /// the set whose id matches GetLordSet shows the ShowLord button. Otherwise elite sets are
    /// priced in set cards and the rest in money, using the pick's Price.
    /// </summary>
    internal void OnSetHighlight(SetPick setPick)
    {
        if (setInUse != null)
        {
            setInUse.SetHighlight(false);
        }
        setInUse = setPick;
        SetSetAttachements(setInUse.targetSetSkin, setInUse.targetSetSkin.isElite);

        if (userPreferences.playerData.lord == false && setInUse.targetSetSkin.id == Singleton<SkinsManager>.instance.GetLordSet().id)
        {
            buySkinButton.ShowLord(OnBuySkinLord);
        }
        else
        {
            buySkinButton.Show(setPick.Price, setInUse.targetSetSkin.isElite ? ItemType.CARD_SET : ItemType.MONEY, OnBuySkinButtonPressed);
        }
    }

    /// <summary>
    /// Each present part is previewed. An elite set's part the player does not own is tinted black
    /// and everything else white; for example, an elite set with an owned helmet and an unowned
    /// torso shows a white helmet and a black torso. Nothing happens without a
    /// SpineAttachmentController.
    /// </summary>
    private void SetSetAttachements(SetSkin targetSetSkin, bool isElite)
    {
        if (spineAttachmentController != null)
        {
            if (targetSetSkin.helmetSkin != null)
            {
                var hasHelmetSkinPart = userItems.IsSkinPartPurchased(targetSetSkin.helmetSkin.id, SkinParts.HELMET);
                spineAttachmentController.SetSlotColour(SkinParts.HELMET, isElite && !hasHelmetSkinPart ? Color.black : Color.white);
                spineAttachmentController.SetAttachment(targetSetSkin.helmetSkin.id, SkinParts.HELMET);
            }

            if (targetSetSkin.torsoSkin != null)
            {
                var hasTorsoSkinPart = userItems.IsSkinPartPurchased(targetSetSkin.torsoSkin.id, SkinParts.TORSO);
                spineAttachmentController.SetSlotColour(SkinParts.TORSO, isElite && !hasTorsoSkinPart ? Color.black : Color.white);
                spineAttachmentController.SetAttachment(targetSetSkin.torsoSkin.id, SkinParts.TORSO);
            }

            if (targetSetSkin.footSkin != null)
            {
                var hasFootSkinPart = userItems.IsSkinPartPurchased(targetSetSkin.footSkin.id, SkinParts.FOOT);
                spineAttachmentController.SetSlotColour(SkinParts.FOOT, isElite && !hasFootSkinPart ? Color.black : Color.white);
                spineAttachmentController.SetAttachment(targetSetSkin.footSkin.id, SkinParts.FOOT);
            }

            // Only for an owned set are the head, torso, foot and trail ids written and saved, so
            // browsing never changes the saved look. The trail is saved here but not previewed.
            if (userItems.IsSkinSetPurchased(targetSetSkin.id))
            {
                if (targetSetSkin.helmetSkin != null)
                {
                    userPreferences.playerData.jumperData.head = targetSetSkin.helmetSkin.id;
                }

                if (targetSetSkin.torsoSkin != null)
                {
                    userPreferences.playerData.jumperData.torso = targetSetSkin.torsoSkin.id;
                }

                if (targetSetSkin.footSkin != null)
                {
                    userPreferences.playerData.jumperData.foot = targetSetSkin.footSkin.id;
                }

                if (targetSetSkin.trailSkin != null)
                {
                    userPreferences.playerData.jumperData.trail = targetSetSkin.trailSkin.id;
                }

                userPreferences.Save();
            }
        }
    }

    System.Collections.IEnumerator AdjustTrailsPosition()
    {
        yield return null;

        adjustTrailsPosition.AdjustPosition();
    }
    #endregion

    #region details and buy
    void OnBuySkinButtonPressed()
    {
        // The currency follows the set's elite flag, matching the type OnSetHighlight passed to
        // the button.
        if (setInUse.targetSetSkin.isElite)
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
        IAPPanelController.CrateIAPPanel(IAPPanel.VIP);
    }

    /// <summary>
    /// The price is read before BuySet, and only a successful BuySet deducts it; for example, 800
    /// from 1000 coins leaves 200. The worn parts are not written here: OnItemPurchased calls
    /// OnSetSetIn, whose attachment step saves them now that the set is owned.
    /// </summary>
    void BuyForCash()
    {
        if (setInUse.Price > userPreferences.playerData.money)
        {
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
        else
        {
            int setPrice = setInUse.Price;

            if (userPreferences.playerData.purchaseItemsData.BuySet(setInUse.targetSetSkin.id))
            {
                userPreferences.playerData.money -= setPrice;
                userPreferences.Save();

                OnItemPurchased();
				PlayerDevelopementAnimationsController.Rise(false);
            }
        }
    }

    void BuyForCards()
    {
        // Short by cards: the popup receives the difference. Example: price 4 with 1 set card
        // reports 3.
        if (setInUse.Price > userPreferences.playerData.cardsSet)
        {
            PopUpNoCards.CreateInstance(ItemType.CARD_SET, setInUse.Price - userPreferences.playerData.cardsSet);
        }
        else
        {
            int setPrice = setInUse.Price;
            if (userPreferences.playerData.purchaseItemsData.BuySet(setInUse.targetSetSkin.id))
            {
                userPreferences.playerData.cardsSet -= setPrice;
                userPreferences.Save();

                OnItemPurchased();
				PlayerDevelopementAnimationsController.Rise(true);
            }
        }
    }

    /// <summary>
    /// OnSetSetIn also hides the buy button. A BuyingParticlesController is expected in the scene.
    /// </summary>
    private void OnItemPurchased()
    {
        OnSetSetIn(setInUse);

        FindObjectOfType<BuyingParticlesController>().PlayParticlesOnItemBuy(setInUse.targetSetSkin.isElite);
    }

    /// <summary>
    /// True only when head, torso and foot ids all equal the saved ones; the trail is not compared.
    /// </summary>
    private bool IsSetInUse(SetSkin set)
    {
        return userPreferences.playerData.jumperData.foot == set.footSkin.id &&
            userPreferences.playerData.jumperData.head == set.helmetSkin.id &&
            userPreferences.playerData.jumperData.torso == set.torsoSkin.id;
    }

    private bool IsSetTaggedNew(SetSkin set)
    {
        return Singleton<Globals>.instance.newItemTagManager.IsNewTagNeeded( set.skinId );
    }

    private void CreateItemQualityLabel(UIItemTypeLabel.ItemQuality itemQuality)
    {
        UIItemTypeLabel label = Instantiate(itemsTypesLabel, skisGrid);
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
            UIpanel.SetTitle(LanguageController.instance.GetLocalizedString("sets"));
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

    #region instance
    /// <summary>
    /// Reuses a panel already in the scene; otherwise it loads the prefab from Resources, whose
    /// Awake and Start then build the grid.
    /// </summary>
    public static void ShowPanel()
    {
        UISetsPanel panel = FindObjectOfType<UISetsPanel>();
        if (panel != null)
        {
            panel.Show();
        }
        else
        {
            Instantiate(Resources.Load<UISetsPanel>("PlayerDevelopement/UI_SetsGrid")).Show();
        }
    }
    #endregion

    #region mono
    /// <summary>
    /// Besides resetting the character through SetCurrentPlayerSkin and destroying the separately
    /// parented buy button, this also removes trails through the trails controller.
    /// </summary>
    private void OnDestroy()
    {
        if (spineAttachmentController != null)
        {
            spineAttachmentController.SetCurrentPlayerSkin();
        }

        if (trailsController != null)
        {
            trailsController.RemoveTrails();
        }

        if (buySkinButton != null)
        {
            Destroy(buySkinButton.gameObject);
        }
    }
    #endregion
}
