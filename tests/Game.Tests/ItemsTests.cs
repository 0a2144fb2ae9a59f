using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

public class ItemsTests : GameTest
{

	// ---- scene and prefab building ----

	/// <summary>Makes a built object's own object the prefab for the path (by default Test/ and its name).</summary>
	static T Prefab<T>(T component, string path = null) where T : Component
	{
		Prefab(path ?? "Test/" + component.name, component.gameObject);
		return component;
	}

	/// <summary>An inactive panel (at the root, or under the parent) with its animation and content.</summary>
	static CanvasPanelAnimation Panel(string name, GameObject parent)
	{
		var go = parent == null ? Inactive(name) : At(parent, name);
		go.SetActive(false);
		var animation = go.AddComponent<CanvasPanelAnimation>();
		animation.content = At<RectTransform>(go, "Content");
		return animation;
	}

	static AnimateCustomButton TabButton(string name, GameObject parent)
	{
		var button = At(parent, name).AddComponent<AnimateCustomButton>();
		button.ActiveImage = At<Image>(button.gameObject, "Active");
		At<Text>(button.gameObject, "Text");
		return button;
	}

	/// <summary>The pop-ups a shop opens: the in-app purchase panel and the no-cards notice.</summary>
	static void ShopPopUps()
	{
		var iap = Panel("NewIAPpanel", null).gameObject.AddComponent<IAPPanelController>();
		iap.CoinsPanel = Panel("Coins", iap.gameObject).gameObject;
		iap.SkillsPanel = Panel("Skills", iap.gameObject).gameObject;
		iap.VIPPanel = Panel("VIP", iap.gameObject).gameObject;
		Wake(iap.CoinsPanel, iap.SkillsPanel, iap.VIPPanel);
		iap.CoinsButton = TabButton("CoinsButton", iap.gameObject).gameObject;
		iap.SkillsButton = TabButton("SkillsButton", iap.gameObject).gameObject;
		iap.VIPButton = TabButton("VIPButton", iap.gameObject).gameObject;
		Prefab(iap, "UI/NewIAPpanel");

		var noCards = Inactive("PopUpNoCards", typeof(CanvasGroup), typeof(PopUpNoCards));
		At<Image>(noCards, "Card_Image");
		At<Text>(noCards, "CardType_Text");
		At<Text>(noCards, "Value_Text");
		Prefab("UI/PopUpNoCards", noCards);
	}

	static T ShopPanel<T>(string gridField) where T : MonoBehaviour
	{
		var panel = Inactive(typeof(T).Name).AddComponent<T>();
		Set(panel, gridField, At<RectTransform>(panel.gameObject, "Grid"));
		var buy = Inactive("BuySkinButton", typeof(CanvasGroup)).AddComponent<UIBuySkinButton>();
		buy.backgroundImage = At<Image>(buy.gameObject, "Background");
		buy.iconImage = At<Image>(buy.gameObject, "Icon");
		buy.priceText = At<Text>(buy.gameObject, "Price");
		Set(panel, "buySkinButtonPrefab", Prefab(buy));
		var label = Inactive("Label").AddComponent<UIItemTypeLabel>();
		At<Image>(label.gameObject, "Image");
		At<Text>(label.gameObject, "Text");
		Set(panel, "itemsTypesLabel", Prefab(label));
		return panel;
	}

	/// <summary>The player development room around a shop panel: the jumper, the panel animation, the purchase particles.</summary>
	static SkeletonAnimation DevelopmentRoom()
	{
		var jumper = Inactive("Jumper", typeof(SkeletonAnimation), typeof(SpineAttachmentController));
		var panel = Panel("PanelCanvas", null);
		var particles = Inactive("BuyingParticles").AddComponent<BuyingParticlesController>();
		particles.normalItemFireworks = At<ParticleSystem>(particles.gameObject, "Normal");
		particles.epicItemFireworks = At<ParticleSystem>(particles.gameObject, "Epic");
		particles.epicItemSparksShower = At<ParticleSystem>(particles.gameObject, "Sparks");
		Wake(jumper, panel.gameObject, particles.gameObject);
		ShopPopUps();
		return jumper.GetComponent<SkeletonAnimation>();
	}

	/// <summary>The chest prefabs: chests on slots, the chest pop-up with its buttons and tiles, the fade to the opening scene.</summary>
	static void ChestPrefabs()
	{
		foreach (var type in new[] { LootBoxType.COMMON, LootBoxType.EPIC, LootBoxType.LEGENDARY })
		{
			string name = type == LootBoxType.COMMON ? "CommonChest" : type == LootBoxType.EPIC ? "EpicChest" : "LegendaryChest";
			var chest = Inactive(name, typeof(CanvasGroup)).AddComponent<ChestOnSlot>();
			chest.lootBoxType = type;
			At<Image>(chest.gameObject, "StaticLight");
			At<Image>(chest.gameObject, "DynamicLight");
			Prefab(chest, "LootBoxes/ChestsOnSlots/" + name);
		}

		var popup = Inactive("UI_ChestShop_Popup", typeof(CanvasGroup), typeof(ItemTypeTile), typeof(ChestTypeTile)).AddComponent<ChestShopPopupController>();
		popup.FadingAnimationTime = 0.2f;
		popup.GetComponent<ItemTypeTile>().TileNoText = Tile("TileNoText");
		popup.GetComponent<ItemTypeTile>().TileWithText = Tile("TileWithText");
		popup.GetComponent<ChestTypeTile>().chestTile = Resources.Load<Sprite>("chest_tile");
		popup.chestImage = At<Image>(popup.gameObject, "Chest");
		popup.chestShadows = Enumerable.Range(0, 4).Select(i => At(popup.gameObject, "Shadow" + i)).ToList();
		popup.chestName1Text = At<Text>(popup.gameObject, "Name1");
		popup.chestName2Text = At<Text>(popup.gameObject, "Name2");
		popup.containsText = At<Text>(popup.gameObject, "Contains");
		popup.ContentRect = At<RectTransform>(popup.gameObject, "Content");
		popup.TilesPanelRect = At<RectTransform>(popup.ContentRect.gameObject, "Tiles");
		popup.BgMain = At<RectTransform>(popup.gameObject, "BgMain");
		popup.BuyNoTimeButton = PopUpButton("BuyNoTimeButton");
		popup.BuyTimeButton = PopUpButton("BuyTimeButton");
		popup.UnlockButton = PopUpButton("UnlockButton");
		popup.OpenButton = PopUpButton("OpenButton");
		Prefab(popup, "LootBoxes/PopUps/UI_ChestShop_Popup");

		var fade = Inactive("Fade").AddComponent<MainMenuToOpeningCrateFadeOutAnimator>();
		fade.image = At<Image>(fade.gameObject, "Image");
		Prefab(fade, "LootBoxes/MainMenuToOpeningCrateFadeOut");
	}

	static GameObject Tile(string name)
	{
		var tile = Inactive(name, typeof(Image));
		At<Image>(tile, "Item");
		At<Text>(tile, "Count");
		return Prefab("Test/" + name, tile);
	}

	static GameObject PopUpButton(string name)
	{
		var button = Inactive(name, typeof(Button)).AddComponent<ChestPopupButton>();
		button.PriceSectionName = name;
		button.PriceText = At<Text>(button.gameObject, "Price");
		button.TimeText = At<Text>(button.gameObject, "Time");
		return Prefab(button).gameObject;
	}

	/// <summary>Presses the main button of the newest chest pop-up.</summary>
	static void PressPopUpButton() =>
		UnityEngine.Object.FindObjectsOfType<ChestShopPopupController>().Last().BgMain.GetComponentInChildren<Button>().onClick.Invoke();

	/// <summary>The chest equipment panel with Slot_0..Slot_4, its chests placed as the chests canvas does.</summary>
	static LootBoxSlot[] ChestSlots()
	{
		var equipment = Inactive("Chests_Equipment");
		for (int i = 0; i < 5; i++)
		{
			var slot = At(equipment, "Slot_" + i);
			At(slot, "SpawnPoint");
			At<Image>(slot, "Shadow");
			At(slot, "Label", typeof(Image), typeof(CanvasGroup));
			foreach (var text in new[] { "UpperText", "LowerText_Full", "LowerText_Half" }) At<Text>(slot, text);
			At<Image>(slot, "LowerCoinIcon");
			At<Image>(slot, "Arrow");
			slot.AddComponent<LootBoxSlot>().slotId = i;
		}
		var controller = equipment.AddComponent<ChestEquipmentController>();
		equipment.SetActive(true);
		controller.GetChestOnLootBoxSlot();
		return equipment.GetComponentsInChildren<LootBoxSlot>();
	}

	/// <summary>A chest whose timer the server clock started the given seconds ago.</summary>
	static LootBoxInInventory ChestStarted(int slotId, int secondsAgo)
	{
		var chest = new LootBoxInInventory(slotId, LootBoxType.COMMON) { chestHaveFallenOnLog = true };
		string start = DateTime.UtcNow.AddSeconds(-secondsAgo).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		chest.ClickToStartTimerToOpenLootBox(start);
		chest.SetLastKnownServerTime(start);
		return chest;
	}

	/// <summary>Coins a drawn prize brought: its value for money, its alternative prize for an owned item.</summary>
	static int Coins(LootBoxOpenStatus status) =>
		status.item.itemType == ItemType.MONEY ? status.item.value : status.grantItem == false ? status.item.alternativePrize : 0;

	/// <summary>The opening scene: the loading canvas and the canvas that plays the chest opening.</summary>
	static LoadingCanvasController OpeningScene()
	{
		var loading = LoadingCanvas(typeof(Canvas));
		var opening = Inactive("OpeningCanvas").AddComponent<OpeningLootBoxCanvasController>();
		opening.backgroundSpriteRenderer = At<SpriteRenderer>(opening.gameObject, "Background");
		opening.whiteBackgroundSpriteRenderer = At<SpriteRenderer>(opening.gameObject, "WhiteBackground");
		Wake(loading.gameObject, opening.gameObject);
		loading.OnAnimationSlideOutEnd();
		return loading;
	}

	static void OpeningPrefabs()
	{
		foreach (var crate in new[] { "NormalCrateOpeningSpine", "EliteCrateOpeningSpine" })
		{
			var spine = Inactive(crate).AddComponent<SkeletonAnimation>();
			spine.AnimationName = "open";
			Prefab(spine, "LootBoxes/OpeningAnimations/" + crate);
		}

		var end = Inactive("LotteryEndCanvas").AddComponent<LotteryEndController>();
		foreach (var name in new[] { "Stripe", "LighterStripes", "ItemBackground", "ItemImage" }) At<Image>(end.gameObject, name);
		foreach (var name in new[] { "Item_Text", "Item_SecondText" }) At<Text>(end.gameObject, name);
		At(end.gameObject, "ShineParticlesOrigin");
		At(end.gameObject, "DynamicShineOrigin");
		var alternative = At(end.gameObject, "AlternativePrize", typeof(CanvasGroup));
		At<Text>(alternative, "AlternativePrize_Duplicate");
		At<Text>(alternative, "AlternativePrize_Value");
		end.transform.Find("ItemImage").gameObject.SetActive(false);
		var particles = Resources.Load<GameObject>("LootBoxes/Particles");
		foreach (var field in typeof(LotteryEndController).GetFields().Where(f => f.FieldType == typeof(GameObject))) field.SetValue(end, particles);
		Prefab(end, "LootBoxes/LotteryEndCanvas");
	}

	/// <summary>The game keeps the store in statics; a test is a fresh start of the app.</summary>
	static void Store()
	{
		foreach (var name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(IAPController).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Create<IAPController>();
		Engine.RunFrame();
	}

	static string Text(Component root, string child) => root.transform.FindDeepChild(child).GetComponent<Text>().text;

	// ---- jobs ----

	[Fact]
	public void SkinCatalogueLoadsAndDressesTheJumper()
	{
		var prefs = Utilities();
		prefs.playerData.jumperData.head = 3;
		prefs.playerData.jumperData.torso = 2;
		prefs.playerData.jumperData.foot = 4;
		prefs.playerData.jumperData.trail = 2;

		var skins = SkinsManager.instance;
		Assert.Equal(6, skins.GetSkinPartCount(SkinParts.HELMET));
		Assert.Equal(4, skins.GetSkinPartCount(SkinParts.TRAIL));
		Assert.Equal(3, skins.GetSetsCount());
		Assert.Equal(27, skins.GetLordSet().helmetSkin.id);
		var set = skins.GetSetSkin(3);
		Assert.Equal(2, set.trailSkin.id);
		Assert.Equal(2120, set.shopPrice);
		Assert.NotNull(Resources.Load<Sprite>(skins.GetHelmetSkin(3).shopImageFemale));
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Can't load"));

		var jumper = Inactive("Jumper", typeof(SkeletonAnimation), typeof(SpineAttachmentController), typeof(SetPlayerSkin), typeof(JumperTrail));
		jumper.SetActive(true);
		Engine.RunFrame();

		var skeleton = jumper.GetComponent<SkeletonAnimation>().skeleton;
		Assert.Equal("03/a_head_male", skeleton.FindSlot("a_head").Attachment.Name);
		Assert.Equal("02/b_torso", skeleton.FindSlot("b_torso").Attachment.Name);
		Assert.Equal("04/c_l_foot", skeleton.FindSlot("c_l_foot").Attachment.Name);
		Assert.StartsWith("UserTrail_2", jumper.transform.GetChild(0).name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OutfitShopPreviewsBuysAndEquipsHelmets()
	{
		var prefs = Utilities();
		prefs.playerData.money = 1000;
		prefs.playerData.cardsHelmet = 3;
		var skeleton = DevelopmentRoom();
		var tile = Inactive("HelmetPick").AddComponent<HelmetPick>();
		tile.selectedImage = At<Image>(tile.gameObject, "Selected");
		tile.backgroundImage = At<Image>(tile.gameObject, "Background");
		tile.helmetImage = At<Image>(tile.gameObject, "Helmet");
		var panel = ShopPanel<UIHelmetsPanel>("helmetsGrid");
		Set(panel, "helmetPrefab", Prefab(tile));
		panel.gameObject.SetActive(true);
		Engine.RunFrames(2);

		var tiles = panel.helmetsGrid.GetComponentsInChildren<HelmetPick>();
		Assert.Equal(new[] { 1, 2, 3, 4, 27, 5 }, tiles.Select(t => t.skinId));
		HelmetPick Tile(int id) => tiles.First(t => t.skinId == id);
		var buy = UnityEngine.Object.FindObjectOfType<UIBuySkinButton>();

		Tile(3).OnItemClicked();
		Assert.Equal("03/a_head_male", skeleton.skeleton.FindSlot("a_head").Attachment.Name);
		Assert.Equal(1, prefs.playerData.jumperData.head);
		buy.OnBuyButtonPressed();
		Assert.Equal(500, Saved().money);
		Assert.True(Saved().purchaseItemsData.IsSkinPartPurchased(3, SkinParts.HELMET));
		Assert.Equal(3, Saved().jumperData.head);

		Tile(1).OnItemClicked();
		Assert.Equal(1, Saved().jumperData.head);

		Tile(4).OnItemClicked();
		buy.OnBuyButtonPressed();
		var iap = UnityEngine.Object.FindObjectOfType<IAPPanelController>();
		Assert.True(iap.CoinsButton.GetComponent<AnimateCustomButton>().activeOnStart);
		Assert.Equal(500, prefs.playerData.money);
		Assert.False(prefs.playerData.purchaseItemsData.IsSkinPartPurchased(4, SkinParts.HELMET));

		Tile(5).OnItemClicked();
		buy.OnBuyButtonPressed();
		Assert.EndsWith("7", Text(UnityEngine.Object.FindObjectOfType<PopUpNoCards>(), "Value_Text"));
		Assert.Equal(3, prefs.playerData.cardsHelmet);

		Tile(27).OnItemClicked();
		buy.OnBuyButtonPressed();
		Assert.True(iap.VIPButton.GetComponent<AnimateCustomButton>().activeOnStart);
		Assert.False(prefs.playerData.purchaseItemsData.IsSkinPartPurchased(27, SkinParts.HELMET));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChestSlotsCountDownOneAtATimeOnServerTimeAndOpen()
	{
		var prefs = Utilities();
		prefs.playerData.money = 1000;
		var manager = LootBoxesManager.instance;
		prefs.playerData.lootBoxesInInventory.lootBoxes.Add(ChestStarted(1, 1000));
		Assert.True(manager.AddLootBoxToInventory(LootBoxType.COMMON));
		Assert.True(manager.AddLootBoxToInventory(LootBoxType.EPIC));
		Assert.Equal(new[] { 1, 2, 3 }, Saved().lootBoxesInInventory.lootBoxes.Select(b => b.slotId));
		ChestPrefabs();
		ShopPopUps();

		var slots = ChestSlots();
		RunUntil(() => slots[1].state == LootBoxSlot.State.ReadyToOpen && slots[2].state == LootBoxSlot.State.ToOpenWithTime);
		Assert.Equal(LootBoxSlot.State.Empty, slots[4].state);

		var scheduled = NotificationService.Scheduled.Keys.ToList();
		slots[2].OnSlotPressed();
		PressPopUpButton();
		RunUntil(() => slots[2].state == LootBoxSlot.State.CountingTime);
		Assert.True(server.Count("GetServerTime") >= 2);
		Assert.Equal(LootBoxSlot.State.ToOpenWithMoney, slots[3].state);
		Assert.False(manager.ClickOnLootBoxToStartTimerToOpenLootBox(3, null, null));
		var reminder = NotificationService.Scheduled.Single(n => !scheduled.Contains(n.Key));
		Assert.InRange((reminder.Value.FireDate - DateTime.Now).TotalSeconds, 890, 900);

		Engine.RunSeconds(1);
		int money = prefs.playerData.money;
		slots[2].OnSlotPressed();
		PressPopUpButton();
		Assert.Equal(money - 50 + Coins(manager.lootBoxToOpen.Single()), Saved().money);
		Assert.False(NotificationService.Scheduled.ContainsKey(reminder.Key));

		slots[1].OnSlotPressed();
		PressPopUpButton();
		Assert.Equal(new[] { 3 }, Saved().lootBoxesInInventory.lootBoxes.Select(b => b.slotId));
		Assert.Equal(2u, Saved().howManyTimesOpenedLootBoxTypes.GetHowManyTimesOpened(LootBoxType.COMMON));
		Assert.Single(manager.lootBoxToOpen);
		// A box opened while its server time is asked for: the answer still comes back, and the next request is sent.
		int answered = 0;
		manager.SendRequestTime(slot => answered++, null, 3);
		Assert.NotNull(manager.ClickOnLootBoxToGetPrize(3, true));
		RunUntil(() => answered == 1);
		manager.SendRequestTime(slot => answered++, null, 2);
		RunUntil(() => answered == 2);
		RunUntil(() => SceneManager.history.LastOrDefault() == "OpeningLootBoxes");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChestShopSellsAChestOrABundleAndOpensIt()
	{
		var prefs = Utilities();
		prefs.playerData.money = 2000;
		ChestPrefabs();
		ShopPopUps();
		var shop = Inactive("Chests_Shop");
		At<RectTransform>(shop, "ChestsToBuyPanel");
		var controller = shop.AddComponent<ChestsShopController>();
		ChestInShopPanel Offer(int price, params LootBoxType[] types)
		{
			var panel = Inactive("Offer");
			panel.transform.SetParent(shop.transform, false);
			At<Image>(panel, "PanelBackground");
			At<Image>(panel, "Button");
			At<Text>(panel, "Price");
			var offer = panel.AddComponent<ChestInShopPanel>();
			offer.lootBoxTypes = types.ToList();
			offer.price = price;
			offer.OnPressEvent = new UnityEvent();
			offer.OnPressEvent.AddListener(() => controller.OnClickAction(offer));
			panel.SetActive(true);
			return offer;
		}
		var epic = Offer(0, LootBoxType.EPIC);
		var bundle = Offer(5000, LootBoxType.COMMON, LootBoxType.EPIC, LootBoxType.LEGENDARY);
		shop.SetActive(true);
		Assert.Equal("1500", Text(epic, "Price"));

		epic.OnPointerDown();
		epic.OnPointerUp();
		PressPopUpButton();
		var opened = LootBoxesManager.instance.lootBoxToOpen;
		Assert.Equal(LootBoxType.EPIC, opened.Single().lootBoxType);
		Assert.Equal(500 + Coins(opened[0]), Saved().money);

		bundle.OnPointerDown();
		bundle.OnPointerUp();
		PressPopUpButton();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<IAPPanelController>());
		Assert.Single(opened);

		prefs.playerData.money = 6000;
		bundle.OnPointerDown();
		bundle.OnPointerUp();
		PressPopUpButton();
		Assert.Equal(new[] { LootBoxType.EPIC, LootBoxType.COMMON, LootBoxType.EPIC, LootBoxType.LEGENDARY }, opened.Select(o => o.lootBoxType));
		Assert.Equal(1000 + opened.Skip(1).Sum(Coins), Saved().money);
		RunUntil(() => SceneManager.history.LastOrDefault() == "OpeningLootBoxes");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OpeningShowsEachPrizeInTurnThenAsksForMainMenu()
	{
		var prefs = Utilities();
		prefs.playerData.money = 1000;
		prefs.playerData.purchaseItemsData.BuyItem(2, SkinParts.TORSO);
		var manager = LootBoxesManager.instance;
		// Seed 54 rolls CONST_TORSO_1 (torso 2, owned, paid 150 coins) then CARD_TRAIL_1 (1 card) on the COMMON table,
		// then RANDOM_ELITE_FOOT_1 on the LEGENDARY one: the elite skis 5, part of set 5.
		UnityEngine.Random.InitState(54);
		manager.lootBoxToOpen.AddRange(manager.BuyBundleLootBoxesAndOpenIt(new List<LootBoxType> { LootBoxType.COMMON, LootBoxType.COMMON, LootBoxType.LEGENDARY }, 1000));
		Assert.Equal(150, Saved().money);
		OpeningPrefabs();

		SceneManager.SetActive("OpeningLootBoxes");
		OpeningScene();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LotteryEndController>() != null);
		var end = UnityEngine.Object.FindObjectOfType<LotteryEndController>();
		Assert.Equal(LanguageController.instance.GetLocalizedString("LootBoxDrop_CommonSkiSuit"), Text(end, "Item_Text"));
		Assert.Equal("shop_suit_2", end.transform.Find("ItemImage").GetComponent<Image>().sprite.name);
		Assert.Equal("150", Text(end, "AlternativePrize_Value"));

		LoadingCanvasController loading = null;
		LotteryEndController Next()
		{
			end.OnClickOK();
			RunUntil(() => SceneManager.history.Count == 1);
			Assert.Equal("OpeningLootBoxes", SceneManager.history[0]);
			SceneManager.history.Clear();
			loading = OpeningScene();
			RunUntil(() => UnityEngine.Object.FindObjectOfType<LotteryEndController>() != null);
			return UnityEngine.Object.FindObjectOfType<LotteryEndController>();
		}
		end = Next();
		Assert.StartsWith("1 ", Text(end, "Item_Text"));
		Assert.Equal(1, Saved().cardsTrail);

		end = Next();
		Assert.Equal(LanguageController.instance.GetLocalizedStringWithNewLineCharacters("SetName_2"), Text(end, "Item_SecondText"));
		Assert.True(Saved().purchaseItemsData.IsSkinPartPurchased(5, SkinParts.FOOT));

		end.OnClickOK();
		Assert.True(loading.animator.GetBool("LoadingCanvasSlideIn"));
		loading.StartLoadingAsyncScene();
		RunUntil(() => SceneManager.history.LastOrDefault() == "MainMenu");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PaidPurchasesGrantCoinsPointsNoAdsAllHillsAndVipOnce()
	{
		var prefs = Utilities();
		prefs.playerData.money = 100;
		SceneManager.SetActive("MainMenu");
		var loading = LoadingCanvas(typeof(Canvas));
		Wake(loading.gameObject);
		Store();
		var button = Create<BuyIap>();
		void Buy(string product)
		{
			StandInStore.ApprovePurchase(product);
			button.BuyIapRequest(product);
		}

		int points = prefs.playerData.jumperData.unusedPoints;
		Buy("ski_jump_challenge_5_sp_2000_coins");
		Assert.Equal(4100, Saved().money);
		Assert.Equal(points + 5, Saved().jumperData.unusedPoints);

		Buy("ski_jump_challenge_no_ads");
		Assert.True(Saved().adsDisabled_IAP);

		Buy("ski_jump_challenge_all_ski_jumps");
		Assert.True(Saved().allLevelsUnlocked_IAP);
		Assert.True(loading.GetComponent<Animator>().GetBool("LoadingCanvasSlideIn"));

		Buy("ski_jump_challenge_vip_package");
		Buy("ski_jump_challenge_vip_package");
		var saved = Saved();
		Assert.True(saved.lord);
		Assert.Equal(79100, saved.money);
		Assert.Equal(points + 35, saved.jumperData.unusedPoints);
		Assert.True(saved.purchaseItemsData.IsSkinSetPurchased(27));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NewSetTagShowsUntilTheSetIsTriedOnAndADamagedTagFileStartsAfresh()
	{
		File.WriteAllText(Application.persistentDataPath + "/newItemTag.dat", "{\"triedOnNewItems\":[");
		var prefs = Utilities();
		Assert.Equal("{\"triedOnNewItems\":[]}", File.ReadAllText(Application.persistentDataPath + "/newItemTag.dat"));
		prefs.playerData.cardsSet = 30;
		DevelopmentRoom();
		SetPick Pick(string name)
		{
			var pick = Inactive(name).AddComponent<SetPick>();
			foreach (var image in new[] { "selectedImage", "backgroundImage", "helmetImage", "suitImage", "skisImage", "trailsImage", "newItemTag" })
				Set(pick, image, At<Image>(pick.gameObject, image));
			pick.setNameText = At<Text>(pick.gameObject, "Name");
			return Prefab(pick);
		}
		var panel = ShopPanel<UISetsPanel>("skisGrid");
		Set(panel, "setsPrefab", Pick("SetPick"));
		Set(panel, "epicSetsPrefab", Pick("EpicSetPick"));
		panel.gameObject.SetActive(true);
		Engine.RunFrames(2);

		var picks = panel.skisGrid.GetComponentsInChildren<SetPick>();
		Assert.Equal(new[] { 3, 27, 5 }, picks.Select(p => p.targetSetSkin.id));
		Assert.Equal(new[] { false, false, true }, picks.Select(p => p.newItemTag.gameObject.activeSelf));

		picks[2].OnItemClicked();
		Assert.False(picks[2].newItemTag.gameObject.activeSelf);
		Assert.Equal("{\"triedOnNewItems\":[5]}", File.ReadAllText(Application.persistentDataPath + "/newItemTag.dat"));
		UnityEngine.Object.FindObjectOfType<UIBuySkinButton>().OnBuyButtonPressed();
		Assert.True(Saved().purchaseItemsData.IsSkinSetPurchased(5));
		Assert.Equal(0, Saved().cardsSet);
		Assert.Equal(5, Saved().jumperData.head);

		Engine.Reset(Application.persistentDataPath);
		Utilities();
		Assert.False(Globals.instance.newItemTagManager.IsNewTagNeeded(5));
		Assert.Empty(Engine.Exceptions);
	}

	// ---- rules ----

	[Fact]
	public void OpeningEarlyCostsTheShareOfTimeLeftRoundedUpToWholeMinutes()
	{
		var prefs = Utilities();
		prefs.playerData.money = 1000;
		prefs.playerData.lootBoxesInInventory.lootBoxes.Add(ChestStarted(1, 450));
		ChestPrefabs();
		var slots = ChestSlots();
		RunUntil(() => slots[1].state == LootBoxSlot.State.CountingTime);
		Engine.RunSeconds(1);
		// About 449 s of 900 left round up to 480 s: 480 / 900 of the 50-coin price, rounded up, is 27.
		Assert.Equal("27", Text(slots[1], "LowerText_Half"));
		slots[1].OnSlotPressed();
		PressPopUpButton();
		Assert.Equal(1000 - 27 + Coins(LootBoxesManager.instance.lootBoxToOpen.Single()), Saved().money);

		// From the sixth opening on, RANGE_2 of COMMON_INFO applies: 3600 s, 100 coins.
		for (int i = 0; i < 4; i++) prefs.playerData.howManyTimesOpenedLootBoxTypes.AddOpenedTimesCounter(LootBoxType.COMMON);
		Assert.Equal(3600, LootBoxesManager.instance.GetTimeToOpenBoxOfType(LootBoxType.COMMON));
		Assert.Equal(50, LootBoxesManager.instance.GetMoneyOpenPriceBoxOfTypePortion(LootBoxType.COMMON, 1800));
	}

	[Fact]
	public void DrawFollowsTheChanceTable()
	{
		Utilities();
		var manager = LootBoxesManager.instance;
		var table = manager.GetLootBoxType(LootBoxType.COMMON);
		Assert.Equal(10000, table.itemsInfo.Sum(i => i.chanceToDrop));
		string Band(int roll) { var item = table.GetRandomItemInLootBox(roll); return item.itemType + ":" + item.value; }
		Assert.Equal("MONEY:100", Band(0));
		Assert.Equal("MONEY:100", Band(4000));
		Assert.Equal("MONEY:200", Band(4001));
		Assert.Equal("CONST_TORSO:2", Band(9500));
		Assert.Equal("CONST_HELMET:2", Band(10000));

		UnityEngine.Random.InitState(1);
		var drawn = Enumerable.Range(0, 4000).Select(_ => manager.GetRandomItemInLootBox(LootBoxType.COMMON)).ToList();
		foreach (var item in table.itemsInfo)
			Assert.InRange(drawn.Count(d => d == item), item.chanceToDrop * 0.4 - 60, item.chanceToDrop * 0.4 + 60);
	}

	[Fact]
	public void OwnedItemsArePaidAsTheirAlternativeCoins()
	{
		var prefs = Utilities();
		prefs.playerData.money = 0;
		var manager = LootBoxesManager.instance;
		int? skin = null;
		bool? Prize(ItemType type, int value, int coins) => manager.AddPrizeToPlayer(new ItemInfo(type, 1, value, coins), ref skin);

		Assert.True(Prize(ItemType.CONST_HELMET, 2, 150));
		Assert.Equal(0, prefs.playerData.money);
		Assert.False(Prize(ItemType.CONST_HELMET, 2, 150));
		Assert.Equal(150, prefs.playerData.money);

		Assert.True(Prize(ItemType.CONST_SET, 3, 1000));
		Assert.True(Saved().purchaseItemsData.IsSkinSetPurchased(3));
		Assert.False(Prize(ItemType.CONST_SET, 3, 1000));
		Assert.Equal(1150, Saved().money);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothing()
	{
		var prefs = Utilities();
		prefs.playerData.money = 100;
		Store();
		Create<BuyIap>().BuyIapRequest("ski_jump_challenge_vip_package");
		Assert.False(prefs.playerData.lord);
		Assert.Equal(100, prefs.playerData.money);
		Assert.False(File.Exists(Application.persistentDataPath + "/userPreferencesNew.dat") && Saved().lord);
	}
}
