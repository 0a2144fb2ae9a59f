/*
 * Builds the foot (ski) skin picker: it fills skisGrid with pick buttons, previews the chosen skin
 * on the Spine character, and buys or equips it. Awake collects the shared UserPreferences, the
 * Spine controller and a free-standing buy button. Start lays out normal skins, then the lord foot
 * skin, then elite skins. Pick buttons call OnSkisHighlight to preview a skin and offer it for
 * sale, or OnSkisSetIn to equip it. skisInUse carries the current pick through both paths and into
 * the buy handlers. Normal skins cost money and elite skins cost foot cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkisPanel : MonoBehaviour, IBackAction
{
    public RectTransform skisGrid;

    UserPreferences userPreferences;

	UserItemsNew userItems;

	/// <summary>
	/// Last pick highlighted or equipped, which need not be the saved jumperData.foot; the buy
	/// handlers read its id, price and isEpic.
	/// </summary>
	SkisPick skisInUse;

	[SerializeField]
	UIItemTypeLabel itemsTypesLabel;

	[SerializeField]
	SkisPick skisPrefab;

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
        panelAnimations = GetComponentInChildren<CanvasPanelAnimation>();

        // Created once without a parent and destroyed in OnDestroy; the highlight, equip and Hide
        // paths show or hide it.
        buySkinButton = Instantiate(buySkinButtonPrefab);
	}

	void Start()
	{
		InitializeSkisGrid();
	}

	void InitializeSkisGrid()
	{
		List<FootSkin> defaultFootSkins = Singleton<SkinsManager>.instance.GetFeetSkins();

		// Children are appended to skisGrid in creation order, so splitting by isElite places
		// every normal skin before every elite one.
		List<FootSkin> normalFootSkins = defaultFootSkins.FindAll(x=>!x.isElite);

		List<FootSkin> eliteFootSkins = defaultFootSkins.FindAll(x=>x.isElite);


		if(normalFootSkins.Count > 0)
		{
			LoadSkins(normalFootSkins, UIItemTypeLabel.ItemQuality.Normal);
		}


		// The lord skin sits between the two groups under no label of its own; CreateFoot returns
		// early if GetLordFootSkin gives null.
		CreateFoot(Singleton<SkinsManager>.instance.GetLordFootSkin());

		if(eliteFootSkins.Count > 0)
		{
			LoadSkins(eliteFootSkins, UIItemTypeLabel.ItemQuality.Epic);
		}
	}

	void LoadSkins(List<FootSkin> skinsList, UIItemTypeLabel.ItemQuality itemQuality)
	{
		// The label is instantiated first so it heads its group in the grid.
		CreateItemQualityLabel (itemQuality);

		for(int i = 0; i < skinsList.Count; i++)
		{
			FootSkin skin = skinsList[i];

			CreateFoot(skin);
		}
	}

	void CreateFoot(FootSkin currentSkin)
	{
		if (currentSkin == null) {
			return;
		}

		SkisPick skisPick = Instantiate(skisPrefab, skisGrid);
		skisPick.transform.localScale = Vector3.one;

		int skinPrice = currentSkin.shopPrice;

		skisPick.skinPrice = skinPrice;
		skisPick.skinId = currentSkin.id;
		skisPick.skinPrice = skinPrice;
		skisPick.isEpic = currentSkin.isElite;

		// Three states: owned and equal to the saved foot id is shown in use and becomes
		// skisInUse, owned only is unlocked, and anything else is locked.
		if(userItems.IsSkinPartPurchased(skisPick.skinId, SkinParts.FOOT))
		{
			if(userPreferences.playerData.jumperData.foot == skisPick.skinId)
			{
				skisPick.SetInUse();

				skisInUse = skisPick;
			}
			else
			{
				skisPick.SetUnlocked();
			}
		}
		else
		{
			skisPick.SetLocked();
		}

		string imagePath = currentSkin.shopImage;
		skisPick.SetSkinImage(imagePath);
	}


	internal void OnSkisHighlight(SkisPick skisPick)
	{
		SkisPick skis = skisPick;

		if(skisInUse != null)
		{
			skisInUse.SetHighlight(false);
		}

		skisInUse = skis;

		// Unowned skins are previewed too; elite ones tint the foot slot black and normal ones
		// leave it white.
		if(!skis.isEpic)
		{
			SetSkinAttachment(skisInUse.skinId, Color.white);
		}
		else
		{
			SetSkinAttachment(skisInUse.skinId, Color.black);
		}

		// A player without lord status who highlights the lord set's id gets the VIP offer instead
		// of a priced button; otherwise the price is in foot cards for elite skins and money for
		// normal ones.
		if (!userPreferences.playerData.lord && skisInUse.skinId == Singleton<SkinsManager>.instance.GetLordSet().id) {
			buySkinButton.ShowLord (OnBuySkinLord);
		} else {
			buySkinButton.Show (skisInUse.skinPrice, !skisInUse.isEpic ? ItemType.MONEY : ItemType.CARD_FOOT, OnBuySkinButtonPressed);
		}
	}

	internal void OnSkisSetIn(SkisPick skisPick)
	{
		if(skisInUse != null)
		{
			skisInUse.SetHighlight(false);
		}

		skisInUse = skisPick;
		skisInUse.SetInUse();

		SetSkinAttachment(skisInUse.skinId, Color.white);

		buySkinButton.Hide();
	}

	internal void SetSkinAttachment(int skinId, Color colour)
	{
		// With no Spine controller in the scene, nothing is previewed and nothing is saved.
		if(spineAttachmentController != null)
		{
            
            spineAttachmentController.SetSlotColour(SkinParts.FOOT, colour);
			spineAttachmentController.SetAttachment(skinId, SkinParts.FOOT);

			// An owned skin is saved as the foot straight away, so highlighting an owned skin
			// equips it as well.
			if(userPreferences.playerData.purchaseItemsData.IsSkinPartPurchased(skinId, SkinParts.FOOT))
			{
				userPreferences.playerData.jumperData.foot = skinId;
				userPreferences.Save();
			}
		}
	}

	void CreateItemQualityLabel(UIItemTypeLabel.ItemQuality itemQuality)
	{
		UIItemTypeLabel itemTypeLabel = Instantiate(itemsTypesLabel, skisGrid);
		itemTypeLabel.SetItemType(itemQuality);
	}

	#region IBackAction

    public void Show()
    {
        // Registration routes back presses to OnBackAction while the panel is shown; Hide
        // unregisters it.
        Singleton<Globals>.instance.backManager.RegisterObject(this);

        panelAnimations.FadeIn(.1f, .35f);

        SetTitle();
    }

    void SetTitle()
    {
        UITitlePanel panel = FindObjectOfType<UITitlePanel>();

        if (panel != null)
        {
            panel.SetTitle(Singleton<LanguageController>.instance.GetLocalizedString("skis2"));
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
        // Reuses a panel already in the scene; otherwise it loads the prefab from Resources and
        // shows the new instance.
        UISkisPanel panel = FindObjectOfType<UISkisPanel>();

        if (panel != null)
        {
            panel.Show();
        }
        else
        {
            Instantiate(Resources.Load<UISkisPanel>("PlayerDevelopement/UI_SkisGrid")).Show();
        }
    }

	void OnBuySkinButtonPressed()
	{
		if (skisInUse.isEpic) {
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
		// Example: a price of 500 with 300 money opens the coin IAP panel and changes nothing;
		// with 800 money, a true BuyItem leaves 300 and saves.
		if (skisInUse.skinPrice > userPreferences.playerData.money) {

			IAPPanelController.CrateIAPPanel (IAPPanel.COIN);

		} else {

			if (userItems.BuyItem (skisInUse.skinId, SkinParts.FOOT)) {
				userPreferences.playerData.jumperData.foot = skisInUse.skinId;
				userPreferences.playerData.money -= skisInUse.skinPrice;
				userPreferences.Save();
			}

			OnItemPurchased ();

			PlayerDevelopementAnimationsController.Rise (false);
		}
	}

	void BuyForCards()
	{
		// Example: a price of 5 with 2 foot cards opens the no-cards popup for the missing 3.
		if (skisInUse.skinPrice > userPreferences.playerData.cardsFoot) {

			PopUpNoCards.CreateInstance (ItemType.CARD_FOOT, skisInUse.skinPrice - userPreferences.playerData.cardsFoot);

		} else {
			if (userItems.BuyItem (skisInUse.skinId, SkinParts.FOOT)) {
				userPreferences.playerData.jumperData.foot = skisInUse.skinId;
				userPreferences.playerData.cardsFoot -= skisInUse.skinPrice;
				userPreferences.Save();
			}

			OnItemPurchased ();

			PlayerDevelopementAnimationsController.Rise (true);
		}
	}

	void OnItemPurchased()
	{
		// Equipping through OnSkisSetIn also hides the buy button; the particle call needs a
		// BuyingParticlesController in the scene.
		OnSkisSetIn(skisInUse);
		FindObjectOfType<BuyingParticlesController>().PlayParticlesOnItemBuy(skisInUse.isEpic);
	}

	void OnDestroy()
	{
		if(spineAttachmentController!= null)
        {
            // Hands the character back to SetCurrentPlayerSkin once the panel goes away, after any
            // previews made by SetSkinAttachment.
            spineAttachmentController.SetCurrentPlayerSkin();
        }

		if(buySkinButton != null)
		{
			Destroy(buySkinButton.gameObject);
		}
	}
}
