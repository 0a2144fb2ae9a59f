/*
 * Builds the trail skin picker. It lists trails in trailsGrid, shows the chosen one through
 * PlayerDevelopementTrailsController, and buys or equips it, with the choice saved in
 * jumperData.trail. Start builds the grid with normal catalogue trails first, then a starter
 * TrailSkin made in code, then the elite catalogue trails, and after that asks
 * AdjustTrailsPosition to reposition. Pick buttons call OnTrailHighlight or OnTrailSetIn, and both
 * go through ShowTrails. ShowTrails displays the trail, saves it if owned, and darkens unowned
 * elite trails. Normal trails cost money and elite ones cost trail cards. OnDestroy clears the
 * displayed trails and the buy button.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITrailsPanel : MonoBehaviour, IBackAction
{
    public RectTransform trailsGrid;

    UserPreferences userPreferences;

	UserItemsNew userItems;

	/// <summary>
	/// Last pick highlighted or equipped; the buy handlers read its id, price and isEpic.
	/// </summary>
	TrailPick trailInUse;

	[SerializeField]
	UIItemTypeLabel itemsTypesLabel;

	[SerializeField]
	TrailPick trailPrefab;

	[SerializeField]
	UIBuySkinButton buySkinButtonPrefab;

	SpineAttachmentController spineAttachmentController;
	/// <summary>
	/// May be null; ShowTrails and OnDestroy check before using it.
	/// </summary>
	PlayerDevelopementTrailsController trailsController;

	UIBuySkinButton buySkinButton;

	AdjustTrailsPosition adjustTrailsPosition;


	CanvasPanelAnimation panelAnimations;

    void Awake()
	{
		userPreferences = FindObjectOfType<UserPreferences>();
		userItems = userPreferences.playerData.purchaseItemsData;

		spineAttachmentController = FindObjectOfType<SpineAttachmentController>();
		trailsController = FindObjectOfType<PlayerDevelopementTrailsController>();

        buySkinButton = Instantiate(buySkinButtonPrefab);

		adjustTrailsPosition = FindObjectOfType<AdjustTrailsPosition>();

        panelAnimations = GetComponentInChildren<CanvasPanelAnimation>();

    }

	void Start()
	{
		InitializeTrailsGrid();

		// Runs after the grid is built, so the repositioning follows the trails just created.
		adjustTrailsPosition.AdjustPosition();
	}

	void InitializeTrailsGrid()
	{
		List<TrailSkin> defaultTrailsSkins = Singleton<SkinsManager>.instance.GetTrailSkins();
		// Built in code rather than taken from SkinsManager, and placed first in the elite list
		// ahead of the catalogue's elite trails.
		TrailSkin starterTrailSkin = new TrailSkin(0, "SkinsMenu/icon_particle_stars_icon", 1, true);

		List<TrailSkin> normalTrailsSkins = defaultTrailsSkins.FindAll(x=>!x.isElite);

		List<TrailSkin> eliteTrailsSkins = new List<TrailSkin>();
		eliteTrailsSkins.Add(starterTrailSkin);
		// The elite list always holds at least the starter trail, so the Count check below is
		// always true.
		eliteTrailsSkins.AddRange(defaultTrailsSkins.FindAll(x=>x.isElite));


		if(normalTrailsSkins.Count > 0)
		{
			LoadSkins(normalTrailsSkins, UIItemTypeLabel.ItemQuality.Normal);
		}

		if(eliteTrailsSkins.Count > 0)
		{
			LoadSkins(eliteTrailsSkins, UIItemTypeLabel.ItemQuality.Epic);
		}
	}

	void LoadSkins(List<TrailSkin> skinsList, UIItemTypeLabel.ItemQuality itemQuality)
	{
		for(int i = 0; i < skinsList.Count; i++)
		{
			TrailSkin skin = skinsList[i];

			CreateTrails(skin);
		}
	}

	void LoadDefaultTrailSkin(TrailSkin trailSkin)
	{
		CreateTrails(trailSkin);
	}

	void CreateTrails(TrailSkin currentSkin)
	{
		if (currentSkin == null) {
			return;
		}

		TrailPick trailPick = Instantiate(trailPrefab, trailsGrid);
		trailPick.transform.localScale = Vector3.one;

		int skinPrice = currentSkin.shopPrice;

		trailPick.skinPrice = skinPrice;
		trailPick.skinId = currentSkin.id;
		trailPick.skinPrice = skinPrice;
		trailPick.isEpic = currentSkin.isElite;

		if(userItems.IsSkinPartPurchased(trailPick.skinId, SkinParts.TRAIL))
		{
			// The saved trail is also displayed here via ShowTrails, so the character shows its
			// trail as the panel opens.
			if(userPreferences.playerData.jumperData.trail == trailPick.skinId)
			{
				trailPick.SetInUse();

				trailInUse = trailPick;

				ShowTrails(trailPick.skinId, trailPick.isEpic);
			}
			else
			{
				trailPick.SetUnlocked();
			}
		}
		else
		{
			trailPick.SetLocked();
		}

		string imagePath = currentSkin.shopImage;
		trailPick.SetSkinImage(imagePath);

	}

	internal void ShowTrails(int trailId, bool isEpic)
	{
		// With no trails controller, nothing is shown or saved.
		if(trailsController != null)
		{
			trailsController.ShowTrails(trailId);

			// An owned trail becomes the saved trail at once, so highlighting an owned trail also
			// equips it.
			if(userPreferences.playerData.purchaseItemsData.IsSkinPartPurchased(trailId, SkinParts.TRAIL))
			{
				userPreferences.playerData.jumperData.trail = trailId;
				userPreferences.Save();
			}
			else
			{
				// Unowned elite trails are blacked out; unowned normal trails are shown as they
				// are.
				if(isEpic)
				{
					trailsController.SetTrailsBlack();
				}
			}
				
		}
	}



	internal void OnTrailSetIn(TrailPick trailPick)
	{
		if(trailInUse != null)
		{
			trailInUse.SetHighlight(false);
		}

		trailInUse = trailPick;
		trailInUse.SetInUse();

		ShowTrails(trailInUse.skinId, trailInUse.isEpic);

		buySkinButton.Hide();
	}

	internal void OnTrailHighlight(TrailPick trailPick)
	{
		TrailPick trail = trailPick;

		if(trailInUse != null)
		{
			trailInUse.SetHighlight(false);
		}

		trailInUse = trail;

		// The preview happens even for unowned trails; ShowTrails decides between saving and
		// blacking out.
		ShowTrails(trailInUse.skinId, trailInUse.isEpic);

		// There is no lord branch here: elite trails are priced in trail cards and normal ones in
		// money.
		buySkinButton.Show(trailInUse.skinPrice, !trailInUse.isEpic ? ItemType.MONEY : ItemType.CARD_TRAIL, OnBuySkinButtonPressed);
	}

	void CreateItemQualityLabel(UIItemTypeLabel.ItemQuality itemQuality)
	{
		UIItemTypeLabel itemTypeLabel = Instantiate(itemsTypesLabel, trailsGrid);
		itemTypeLabel.SetItemType(itemQuality);
	}

	#region IBackAction

    public void Show()
    {
        Singleton<Globals>.instance.backManager.RegisterObject(this);

        panelAnimations.FadeIn(.1f, .35f);

        SetTitle();
    }

    void SetTitle()
    {
        UITitlePanel panel = FindObjectOfType<UITitlePanel>();

        if (panel != null)
        {
            panel.SetTitle(Singleton<LanguageController>.instance.GetLocalizedString("trails"));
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
        UITrailsPanel panel = FindObjectOfType<UITrailsPanel>();

        if (panel != null)
        {
            panel.Show();
        }
        else
        {
            Instantiate(Resources.Load<UITrailsPanel>("PlayerDevelopement/UI_TrailsGrid")).Show();
        }
    }

	void OnBuySkinButtonPressed()
	{
		if (trailInUse.isEpic) {
			BuyForCards ();
		} else {
			BuyForCash ();
		}
	}

	void BuyForCash()
	{
		// Example: a price of 400 with 250 money opens the coin IAP panel; with 600 money, a true
		// BuyItem leaves 200, saves and runs OnItemPurchased.
		if (trailInUse.skinPrice > userPreferences.playerData.money) {

			IAPPanelController.CrateIAPPanel (IAPPanel.COIN);

		} else {
			if (userPreferences.playerData.purchaseItemsData.BuyItem (trailInUse.skinId, SkinParts.TRAIL)) {
				userPreferences.playerData.jumperData.trail = trailInUse.skinId;
				userPreferences.playerData.money -= trailInUse.skinPrice;
				userPreferences.Save();
				// Runs only when BuyItem returns true.
				OnItemPurchased ();
			}
		}
	}

	void BuyForCards()
	{
		// Example: a price of 4 with 1 trail card opens the no-cards popup for the missing 3.
		if (trailInUse.skinPrice > userPreferences.playerData.cardsTrail) {

			PopUpNoCards.CreateInstance (ItemType.CARD_TRAIL, trailInUse.skinPrice - userPreferences.playerData.cardsTrail);

		} else {
			if (userPreferences.playerData.purchaseItemsData.BuyItem (trailInUse.skinId, SkinParts.TRAIL)) {
				userPreferences.playerData.jumperData.trail = trailInUse.skinId;
				userPreferences.playerData.cardsTrail -= trailInUse.skinPrice;
				userPreferences.Save();
				OnItemPurchased ();
			}
		}
	}

	void OnItemPurchased()
	{
		// Equips trailInUse, which saves it again through ShowTrails and hides the buy button,
		// then plays the particles.
		OnTrailSetIn(trailInUse);
		FindObjectOfType<BuyingParticlesController>().PlayParticlesOnItemBuy(trailInUse.isEpic);
	}

	void OnDestroy()
	{
		if(spineAttachmentController!= null)
        {
            spineAttachmentController.SetCurrentPlayerSkin();
        }


		if(trailsController != null)
		{
			// Removes the trails shown while the panel was open.
			trailsController.RemoveTrails();
		}

		if(buySkinButton != null)
		{
			Destroy(buySkinButton.gameObject);
		}
	}
}
