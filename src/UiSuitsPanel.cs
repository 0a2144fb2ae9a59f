/*
 * Builds the suit (torso) skin picker: it fills suitsGrid with pick buttons, previews the chosen
 * torso on the Spine character, and buys or equips it. Awake collects UserPreferences, the Spine
 * controller and a free-standing buy button. Start lays out normal suits under a label, then the
 * lord torso skin, then elite suits under their own label. Pick buttons call OnSuitHighlight to
 * preview a suit and offer a purchase, or OnSuitSetIn to equip it. suitInUse carries the current
 * pick into the buy handlers. Normal suits cost money and elite suits cost torso cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISuitsPanel : MonoBehaviour, IBackAction
{
    public RectTransform suitsGrid;

    UserPreferences userPreferences;

	UserItemsNew userItems;

	/// <summary>
	/// Last pick highlighted or equipped, which need not be the saved jumperData.torso.
	/// </summary>
	SuitPick suitInUse;

	[SerializeField]
	UIItemTypeLabel itemsTypesLabel;

	[SerializeField]
	SuitPick suitPrefab;

	[SerializeField]
	UIBuySkinButton buySkinButtonPrefab;

	SpineAttachmentController spineAttachmentController;

	UIBuySkinButton buySkinButton;

    CanvasPanelAnimation panelAnimations;


    void Awake()
	{

		userPreferences = FindObjectOfType<UserPreferences>();
		userItems = userPreferences.playerData.purchaseItemsData;

		spineAttachmentController = FindObjectOfType<SpineAttachmentController>();

        buySkinButton = Instantiate(buySkinButtonPrefab);

        panelAnimations = GetComponentInChildren<CanvasPanelAnimation>();

    }

	void Start()
	{
		InitializeSuitsGrid();
	}

	void InitializeSuitsGrid()
	{
		List<TorsoSkin> defaultTorsoSkins = Singleton<SkinsManager>.instance.GetTorsoSkins();

		List<TorsoSkin> normalTorsoSkins = defaultTorsoSkins.FindAll(x=>!x.isElite);

		// Children are appended in creation order, so normal suits come before elite ones in the
		// grid.
		List<TorsoSkin> eliteTorsoSkins = defaultTorsoSkins.FindAll(x=>x.isElite);


		if(normalTorsoSkins.Count > 0)
		{
			LoadSkins(normalTorsoSkins, UIItemTypeLabel.ItemQuality.Normal);
		}


		// The lord torso sits between the groups with no label; CreateTorso ignores a null result.
		CreateTorso(Singleton<SkinsManager>.instance.GetLordTorsoSkin());

		if(eliteTorsoSkins.Count > 0)
		{
			LoadSkins(eliteTorsoSkins, UIItemTypeLabel.ItemQuality.Epic);
		}
	}

	void LoadSkins(List<TorsoSkin> skinsList, UIItemTypeLabel.ItemQuality itemQuality)
	{
		CreateItemQualityLabel (itemQuality);

		for(int i = 0; i < skinsList.Count; i++)
		{
			TorsoSkin skin = skinsList[i];

			CreateTorso(skin);
		}
	}

	void CreateTorso(TorsoSkin currentSkin)
	{
		if (currentSkin == null) {
			return;
		}

		SuitPick suitPick = Instantiate(suitPrefab, suitsGrid);
		suitPick.transform.localScale = Vector3.one;

		int skinPrice = currentSkin.shopPrice;

		suitPick.skinPrice = skinPrice;
		suitPick.skinId = currentSkin.id;
		suitPick.skinPrice = skinPrice;
		suitPick.isEpic = currentSkin.isElite;

		// Owned and equal to the saved torso id is shown in use and becomes suitInUse; owned only
		// is unlocked; anything else is locked.
		if(userItems.IsSkinPartPurchased(suitPick.skinId, SkinParts.TORSO))
		{
			if(userPreferences.playerData.jumperData.torso == suitPick.skinId)
			{
				suitPick.SetInUse();

				suitInUse = suitPick;
			}
			else
			{
				suitPick.SetUnlocked();
			}
		}
		else
		{
			suitPick.SetLocked();
		}

		suitPick.SetSkinImage(currentSkin.shopImage);
	}


	internal void OnSuitHighlight(SuitPick suitPick)
	{
		SuitPick suit = suitPick;
		
		if(suitInUse != null)
		{
			suitInUse.SetHighlight(false);
		}

		suitInUse = suit;

		// Unowned suits are previewed too; elite ones tint the torso slot black.
		if(!suit.isEpic)
		{
			SetSkinAttachment(suitInUse.skinId, Color.white);
		}
		else
		{
			SetSkinAttachment(suitInUse.skinId, Color.black);
		}

		// A player without lord status who highlights the lord set's id gets the VIP offer;
		// otherwise elite suits are priced in torso cards and normal ones in money.
		if (!userPreferences.playerData.lord && suitInUse.skinId == Singleton<SkinsManager>.instance.GetLordSet().id) {
			buySkinButton.ShowLord (OnBuySkinLord);
		} else {
			buySkinButton.Show (suitInUse.skinPrice, !suitInUse.isEpic ? ItemType.MONEY : ItemType.CARD_TORSO, OnBuySkinButtonPressed);
		}
	}

	internal void OnSuitSetIn(SuitPick suitPick)
	{
		if(suitInUse != null)
		{
			suitInUse.SetHighlight(false);
		}

		suitInUse = suitPick;
		suitInUse.SetInUse();

		SetSkinAttachment(suitInUse.skinId, Color.white);

		buySkinButton.Hide();
	}

	internal void SetSkinAttachment(int skinId, Color colour)
	{
		// With no Spine controller, the suit is neither previewed nor saved.
		if(spineAttachmentController != null)
		{
			spineAttachmentController.SetSlotColour(SkinParts.TORSO, colour);
			spineAttachmentController.SetAttachment(skinId, SkinParts.TORSO);

			// An owned suit is saved as the torso at once, so highlighting an owned suit equips
			// it.
			if(userPreferences.playerData.purchaseItemsData.IsSkinPartPurchased(skinId, SkinParts.TORSO))
			{
				userPreferences.playerData.jumperData.torso = skinId;
				userPreferences.Save();
			}
		}
	}

	void CreateItemQualityLabel(UIItemTypeLabel.ItemQuality itemQuality)
	{
		UIItemTypeLabel itemTypeLabel = Instantiate(itemsTypesLabel, suitsGrid);
		itemTypeLabel.SetItemType(itemQuality);
	}

	#region IBackAction

    public void Show()
    {
        // Registration routes back presses to OnBackAction until Hide unregisters it.
        Singleton<Globals>.instance.backManager.RegisterObject(this);

        panelAnimations.FadeIn(.1f, .35f);

        SetTitle();
    }

    void SetTitle()
    {
        UITitlePanel panel = FindObjectOfType<UITitlePanel>();

        if (panel != null)
        {
            panel.SetTitle(Singleton<LanguageController>.instance.GetLocalizedString("skisuits"));
        }
    }

    public void Hide()
    {
        Singleton<Globals>.instance.backManager.UnregisterObject(this);

		buySkinButton.Hide();

		panelAnimations.FadeOut(.1f, .35f);
    }

	public void OnBackAction()
	{
        // Back presses are ignored while the panel is not interactable.
        if (panelAnimations.Interactable)
        {
            Hide();
			UIOutfitsPanel.ShowPanel();

			Singleton<AudioController>.instance.Play("snd_button");
		}
	}
    #endregion

    public static void ShowPanel()
    {
        // Reuses a panel already in the scene; otherwise it loads the suit grid prefab from
        // Resources and shows the new instance.
        UISuitsPanel panel = FindObjectOfType<UISuitsPanel>();

        if (panel != null)
        {
            panel.Show();
        }
        else
        {
            Instantiate(Resources.Load<UISuitsPanel>("PlayerDevelopement/UI_SuitGrid")).Show();
        }
    }

	void OnBuySkinButtonPressed()
	{
		if (suitInUse.isEpic) {
			BuyForCards ();
		} else {
			BuyForCash ();
		}
	}

	void OnBuySkinLord(){
		IAPPanelController.CrateIAPPanel (IAPPanel.VIP);
	}

	void BuyForCash()
	{
		// Example: a price of 300 with 100 money opens the coin IAP panel; with 500 money, a true
		// BuyItem leaves 200, saves, equips and plays the rise animation.
		if (suitInUse.skinPrice > userPreferences.playerData.money) {

			IAPPanelController.CrateIAPPanel (IAPPanel.COIN);

		} else {
			if (userPreferences.playerData.purchaseItemsData.BuyItem (suitInUse.skinId, SkinParts.TORSO)) {
				userPreferences.playerData.jumperData.torso = suitInUse.skinId;
				userPreferences.playerData.money -= suitInUse.skinPrice;
				userPreferences.Save();
				OnItemPurchased ();
				PlayerDevelopementAnimationsController.Rise (false);
			}
		}
	}

	void BuyForCards()
	{
		// Example: a price of 6 with 4 torso cards opens the no-cards popup for the missing 2.
		if (suitInUse.skinPrice > userPreferences.playerData.cardsTorso) {

			PopUpNoCards.CreateInstance (ItemType.CARD_TORSO, suitInUse.skinPrice - userPreferences.playerData.cardsTorso);

		} else {
			if (userPreferences.playerData.purchaseItemsData.BuyItem (suitInUse.skinId, SkinParts.TORSO)) {
				userPreferences.playerData.jumperData.torso = suitInUse.skinId;
				userPreferences.playerData.cardsTorso -= suitInUse.skinPrice;
			userPreferences.Save();
				OnItemPurchased ();
				PlayerDevelopementAnimationsController.Rise (true);
			}
		}
	}

	void OnItemPurchased()
	{
		// Equipping hides the buy button; the particle call needs a BuyingParticlesController in
		// the scene.
		OnSuitSetIn(suitInUse);
		FindObjectOfType<BuyingParticlesController>().PlayParticlesOnItemBuy(suitInUse.isEpic);
	}

	void OnDestroy()
	{
		if(spineAttachmentController!= null)
        {
            // Hands the character back to SetCurrentPlayerSkin when the panel goes away, after
            // previews made by SetSkinAttachment.
            spineAttachmentController.SetCurrentPlayerSkin();
        }

		if(buySkinButton != null)
		{
			Destroy(buySkinButton.gameObject);
		}
	}
}
