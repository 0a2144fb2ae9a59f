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

	/// <summary>What the menu scenes hold from the start (Utilities with UserPreferences, BackManager, Globals and
	/// LootBoxesManager; AudioController), started by one frame.</summary>
	static UserPreferences Menu()
	{
		var utilities = Go("Utilities", null, typeof(UserPreferences), typeof(BackManager), typeof(Globals), typeof(LootBoxesManager));
		utilities.SetActive(true);
		new GameObject("AudioController").AddComponent<AudioController>();
		Engine.RunFrame();
		return utilities.GetComponent<UserPreferences>();
	}

	/// <summary>A new object: inactive at the root (the caller activates it, as a scene wakes it), active under a parent.</summary>
	static GameObject Go(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent);
		foreach (var type in components) go.AddComponent(type);
		if (parent != null) go.SetActive(true);
		return go;
	}

	static T Child<T>(string name, Transform parent) where T : Component => Go(name, parent, typeof(T)).GetComponent<T>();

	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

	/// <summary>Makes a built object a prefab asset (out of the scene), active so its copies wake.</summary>
	static T Prefab<T>(T component, string path = null) where T : Component
	{
		Resources.Add(path ?? "Test/" + component.name, component.gameObject);
		component.gameObject.SetActive(true);
		return component;
	}

	static CanvasPanelAnimation Panel(string name, Transform parent)
	{
		var go = Go(name, parent);
		go.SetActive(false);
		var animation = go.AddComponent<CanvasPanelAnimation>();
		animation.content = Child<RectTransform>("Content", go.transform);
		return animation;
	}

	static AnimateCustomButton TabButton(string name, Transform parent)
	{
		var button = Go(name, parent).AddComponent<AnimateCustomButton>();
		button.ActiveImage = Child<Image>("Active", button.transform);
		Child<Text>("Text", button.transform);
		return button;
	}

	/// <summary>The pop-ups a shop opens: the in-app purchase panel and the no-cards notice.</summary>
	static void ShopPopUps()
	{
		var iap = Panel("NewIAPpanel", null).gameObject.AddComponent<IAPPanelController>();
		iap.CoinsPanel = Panel("Coins", iap.transform).gameObject;
		iap.SkillsPanel = Panel("Skills", iap.transform).gameObject;
		iap.VIPPanel = Panel("VIP", iap.transform).gameObject;
		foreach (var panel in new[] { iap.CoinsPanel, iap.SkillsPanel, iap.VIPPanel }) panel.SetActive(true);
		iap.CoinsButton = TabButton("CoinsButton", iap.transform).gameObject;
		iap.SkillsButton = TabButton("SkillsButton", iap.transform).gameObject;
		iap.VIPButton = TabButton("VIPButton", iap.transform).gameObject;
		Prefab(iap, "UI/NewIAPpanel");

		var noCards = Go("PopUpNoCards", null, typeof(CanvasGroup), typeof(PopUpNoCards));
		Child<Image>("Card_Image", noCards.transform);
		Child<Text>("CardType_Text", noCards.transform);
		Child<Text>("Value_Text", noCards.transform);
		Prefab(noCards.transform, "UI/PopUpNoCards");
	}

	static T ShopPanel<T>(string gridField) where T : MonoBehaviour
	{
		var panel = Go(typeof(T).Name, null).AddComponent<T>();
		Set(panel, gridField, Child<RectTransform>("Grid", panel.transform));
		var buy = Go("BuySkinButton", null, typeof(CanvasGroup)).AddComponent<UIBuySkinButton>();
		buy.backgroundImage = Child<Image>("Background", buy.transform);
		buy.iconImage = Child<Image>("Icon", buy.transform);
		buy.priceText = Child<Text>("Price", buy.transform);
		Set(panel, "buySkinButtonPrefab", Prefab(buy));
		var label = Go("Label", null).AddComponent<UIItemTypeLabel>();
		Child<Image>("Image", label.transform);
		Child<Text>("Text", label.transform);
		Set(panel, "itemsTypesLabel", Prefab(label));
		return panel;
	}

	/// <summary>The player development room around a shop panel: the jumper, the panel animation, the purchase particles.</summary>
	static SkeletonAnimation DevelopmentRoom()
	{
		var jumper = Go("Jumper", null, typeof(SkeletonAnimation), typeof(SpineAttachmentController));
		var panel = Panel("PanelCanvas", null);
		var particles = Go("BuyingParticles", null).AddComponent<BuyingParticlesController>();
		particles.normalItemFireworks = Child<ParticleSystem>("Normal", particles.transform);
		particles.epicItemFireworks = Child<ParticleSystem>("Epic", particles.transform);
		particles.epicItemSparksShower = Child<ParticleSystem>("Sparks", particles.transform);
		foreach (var go in new[] { jumper, panel.gameObject, particles.gameObject }) go.SetActive(true);
		ShopPopUps();
		return jumper.GetComponent<SkeletonAnimation>();
	}

	/// <summary>The chest prefabs: chests on slots, the chest pop-up with its buttons and tiles, the fade to the opening scene.</summary>
	static void ChestPrefabs()
	{
		foreach (var type in new[] { LootBoxType.COMMON, LootBoxType.EPIC, LootBoxType.LEGENDARY })
		{
			string name = type == LootBoxType.COMMON ? "CommonChest" : type == LootBoxType.EPIC ? "EpicChest" : "LegendaryChest";
			var chest = Go(name, null, typeof(CanvasGroup)).AddComponent<ChestOnSlot>();
			chest.lootBoxType = type;
			Child<Image>("StaticLight", chest.transform);
			Child<Image>("DynamicLight", chest.transform);
			Prefab(chest, "LootBoxes/ChestsOnSlots/" + name);
		}

		var popup = Go("UI_ChestShop_Popup", null, typeof(CanvasGroup), typeof(ItemTypeTile), typeof(ChestTypeTile)).AddComponent<ChestShopPopupController>();
		popup.FadingAnimationTime = 0.2f;
		popup.GetComponent<ItemTypeTile>().TileNoText = Tile("TileNoText");
		popup.GetComponent<ItemTypeTile>().TileWithText = Tile("TileWithText");
		popup.GetComponent<ChestTypeTile>().chestTile = Resources.Load<Sprite>("chest_tile");
		popup.chestImage = Child<Image>("Chest", popup.transform);
		popup.chestShadows = Enumerable.Range(0, 4).Select(i => Go("Shadow" + i, popup.transform)).ToList();
		popup.chestName1Text = Child<Text>("Name1", popup.transform);
		popup.chestName2Text = Child<Text>("Name2", popup.transform);
		popup.containsText = Child<Text>("Contains", popup.transform);
		popup.ContentRect = Child<RectTransform>("Content", popup.transform);
		popup.TilesPanelRect = Child<RectTransform>("Tiles", popup.ContentRect);
		popup.BgMain = Child<RectTransform>("BgMain", popup.transform);
		popup.BuyNoTimeButton = PopUpButton("BuyNoTimeButton");
		popup.BuyTimeButton = PopUpButton("BuyTimeButton");
		popup.UnlockButton = PopUpButton("UnlockButton");
		popup.OpenButton = PopUpButton("OpenButton");
		Prefab(popup, "LootBoxes/PopUps/UI_ChestShop_Popup");

		var fade = Go("Fade", null).AddComponent<MainMenuToOpeningCrateFadeOutAnimator>();
		fade.image = Child<Image>("Image", fade.transform);
		Prefab(fade, "LootBoxes/MainMenuToOpeningCrateFadeOut");
	}

	static GameObject Tile(string name)
	{
		var tile = Go(name, null, typeof(Image));
		Child<Image>("Item", tile.transform);
		Child<Text>("Count", tile.transform);
		return Prefab(tile.transform).gameObject;
	}

	static GameObject PopUpButton(string name)
	{
		var button = Go(name, null, typeof(Button)).AddComponent<ChestPopupButton>();
		button.PriceSectionName = name;
		button.PriceText = Child<Text>("Price", button.transform);
		button.TimeText = Child<Text>("Time", button.transform);
		return Prefab(button).gameObject;
	}

	/// <summary>Presses the main button of the newest chest pop-up.</summary>
	static void PressPopUpButton() =>
		UnityEngine.Object.FindObjectsOfType<ChestShopPopupController>().Last().BgMain.GetComponentInChildren<Button>().onClick.Invoke();

	/// <summary>The chest equipment panel with Slot_0..Slot_4, its chests placed as the chests canvas does.</summary>
	static LootBoxSlot[] ChestSlots()
	{
		var equipment = Go("Chests_Equipment", null);
		for (int i = 0; i < 5; i++)
		{
			var slot = Go("Slot_" + i, equipment.transform);
			Go("SpawnPoint", slot.transform);
			Child<Image>("Shadow", slot.transform);
			Go("Label", slot.transform, typeof(Image), typeof(CanvasGroup));
			foreach (var text in new[] { "UpperText", "LowerText_Full", "LowerText_Half" }) Child<Text>(text, slot.transform);
			Child<Image>("LowerCoinIcon", slot.transform);
			Child<Image>("Arrow", slot.transform);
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
		var loading = Go("LoadingCanvas", null, typeof(Canvas));
		Go("BlockingInputPanel", loading.transform);
		var loadingCanvas = loading.AddComponent<LoadingCanvasController>();
		loadingCanvas.animator = loading.AddComponent<Animator>();
		var opening = Go("OpeningCanvas", null).AddComponent<OpeningLootBoxCanvasController>();
		opening.backgroundSpriteRenderer = Child<SpriteRenderer>("Background", opening.transform);
		opening.whiteBackgroundSpriteRenderer = Child<SpriteRenderer>("WhiteBackground", opening.transform);
		loading.SetActive(true);
		opening.gameObject.SetActive(true);
		loadingCanvas.OnAnimationSlideOutEnd();
		return loadingCanvas;
	}

	static void OpeningPrefabs()
	{
		var spine = Go("NormalCrateOpeningSpine", null).AddComponent<SkeletonAnimation>();
		spine.AnimationName = "open";
		Prefab(spine, "LootBoxes/OpeningAnimations/NormalCrateOpeningSpine");

		var end = Go("LotteryEndCanvas", null).AddComponent<LotteryEndController>();
		foreach (var name in new[] { "Stripe", "LighterStripes", "ItemBackground", "ItemImage" }) Child<Image>(name, end.transform);
		foreach (var name in new[] { "Item_Text", "Item_SecondText" }) Child<Text>(name, end.transform);
		Go("ShineParticlesOrigin", end.transform);
		Go("DynamicShineOrigin", end.transform);
		var alternative = Go("AlternativePrize", end.transform, typeof(CanvasGroup));
		Child<Text>("AlternativePrize_Duplicate", alternative.transform);
		Child<Text>("AlternativePrize_Value", alternative.transform);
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

	static PlayerDataNew Saved() =>
		JsonUtility.FromJson<PlayerDataNew>(DES.DecryptFromBase64(File.ReadAllText(Application.persistentDataPath + "/userPreferencesNew.dat"), "CHANGEME"));

	static string Text(Component root, string child) => root.transform.FindDeepChild(child).GetComponent<Text>().text;

	// ---- jobs ----

	[Fact]
	public void SkinCatalogueLoadsAndDressesTheJumper()
	{
		var prefs = Menu();
		prefs.playerData.jumperData.head = 3;
		prefs.playerData.jumperData.torso = 2;
		prefs.playerData.jumperData.foot = 4;
		prefs.playerData.jumperData.trail = 2;

		var skins = SkinsManager.instance;
		Assert.Equal(6, skins.GetSkinPartCount(SkinParts.HELMET));
		Assert.Equal(4, skins.GetSkinPartCount(SkinParts.TRAIL));
		Assert.Equal(3, skins.GetSetsCount());
		Assert.Equal(27, skins.GetLordSet().helmetSkin.id);
		var set = skins.GetSetSkin(1);
		Assert.Equal(2, set.trailSkin.id);
		Assert.Equal(2120, set.shopPrice);
		Assert.NotNull(Resources.Load<Sprite>(skins.GetHelmetSkin(3).shopImageFemale));
		Assert.DoesNotContain(Debug.logs, l => l.Contains("Can't load"));

		var jumper = Go("Jumper", null, typeof(SkeletonAnimation), typeof(SpineAttachmentController), typeof(SetPlayerSkin), typeof(JumperTrail));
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
		var prefs = Menu();
		prefs.playerData.money = 1000;
		prefs.playerData.cardsHelmet = 3;
		var skeleton = DevelopmentRoom();
		var tile = Go("HelmetPick", null).AddComponent<HelmetPick>();
		tile.selectedImage = Child<Image>("Selected", tile.transform);
		tile.backgroundImage = Child<Image>("Background", tile.transform);
		tile.helmetImage = Child<Image>("Helmet", tile.transform);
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
		var prefs = Menu();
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
		RunUntil(() => SceneManager.history.LastOrDefault() == "OpeningLootBoxes");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChestShopSellsAChestOrABundleAndOpensIt()
	{
		var prefs = Menu();
		prefs.playerData.money = 2000;
		ChestPrefabs();
		ShopPopUps();
		var shop = Go("Chests_Shop", null);
		Child<RectTransform>("ChestsToBuyPanel", shop.transform);
		var controller = shop.AddComponent<ChestsShopController>();
		ChestInShopPanel Offer(int price, params LootBoxType[] types)
		{
			var panel = Go("Offer", shop.transform);
			panel.SetActive(false);
			Child<Image>("PanelBackground", panel.transform);
			Child<Image>("Button", panel.transform);
			Child<Text>("Price", panel.transform);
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
		var prefs = Menu();
		prefs.playerData.money = 1000;
		prefs.playerData.purchaseItemsData.BuyItem(2, SkinParts.TORSO);
		var manager = LootBoxesManager.instance;
		// Seed 8 rolls 9057 (CONST_TORSO_1: torso 2, owned, paid 150 coins) then 1646 (MONEY_1: 100 coins) on the COMMON table.
		UnityEngine.Random.InitState(8);
		manager.lootBoxToOpen.AddRange(manager.BuyBundleLootBoxesAndOpenIt(new List<LootBoxType> { LootBoxType.COMMON, LootBoxType.COMMON }, 1000));
		Assert.Equal(250, Saved().money);
		OpeningPrefabs();

		SceneManager.SetActive("OpeningLootBoxes");
		OpeningScene();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LotteryEndController>() != null);
		var end = UnityEngine.Object.FindObjectOfType<LotteryEndController>();
		Assert.Equal(LanguageController.instance.GetLocalizedString("LootBoxDrop_CommonSkiSuit"), Text(end, "Item_Text"));
		Assert.Equal("shop_suit_2", end.transform.Find("ItemImage").GetComponent<Image>().sprite.name);
		Assert.Equal("150", Text(end, "AlternativePrize_Value"));

		end.OnClickOK();
		RunUntil(() => SceneManager.history.Count == 1);
		Assert.Equal("OpeningLootBoxes", SceneManager.history[0]);
		var loading = OpeningScene();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LotteryEndController>() != null);
		end = UnityEngine.Object.FindObjectOfType<LotteryEndController>();
		Assert.StartsWith("100 ", Text(end, "Item_Text"));

		end.OnClickOK();
		Assert.True(loading.animator.GetBool("LoadingCanvasSlideIn"));
		loading.StartLoadingAsyncScene();
		RunUntil(() => SceneManager.history.LastOrDefault() == "MainMenu");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PaidPurchasesGrantCoinsPointsNoAdsAllHillsAndVipOnce()
	{
		var prefs = Menu();
		prefs.playerData.money = 100;
		SceneManager.SetActive("MainMenu");
		var loading = Go("LoadingCanvas", null, typeof(Canvas));
		Go("BlockingInputPanel", loading.transform);
		loading.AddComponent<LoadingCanvasController>().animator = loading.AddComponent<Animator>();
		loading.SetActive(true);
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
	public void NewSetTagShowsUntilTheSetIsTriedOn()
	{
		var prefs = Menu();
		prefs.playerData.cardsSet = 30;
		DevelopmentRoom();
		SetPick Pick(string name)
		{
			var pick = Go(name, null).AddComponent<SetPick>();
			foreach (var image in new[] { "selectedImage", "backgroundImage", "helmetImage", "suitImage", "skisImage", "trailsImage", "newItemTag" })
				Set(pick, image, Child<Image>(image, pick.transform));
			pick.setNameText = Child<Text>("Name", pick.transform);
			return Prefab(pick);
		}
		var panel = ShopPanel<UISetsPanel>("skisGrid");
		Set(panel, "setsPrefab", Pick("SetPick"));
		Set(panel, "epicSetsPrefab", Pick("EpicSetPick"));
		panel.gameObject.SetActive(true);
		Engine.RunFrames(2);

		var picks = panel.skisGrid.GetComponentsInChildren<SetPick>();
		Assert.Equal(new[] { 1, 27, 2 }, picks.Select(p => p.targetSetSkin.id));
		Assert.Equal(new[] { false, false, true }, picks.Select(p => p.newItemTag.gameObject.activeSelf));

		picks[2].OnItemClicked();
		Assert.False(picks[2].newItemTag.gameObject.activeSelf);
		Assert.Equal("{\"triedOnNewItems\":[2]}", File.ReadAllText(Application.persistentDataPath + "/newItemTag.dat"));
		UnityEngine.Object.FindObjectOfType<UIBuySkinButton>().OnBuyButtonPressed();
		Assert.True(Saved().purchaseItemsData.IsSkinSetPurchased(2));
		Assert.Equal(0, Saved().cardsSet);
		Assert.Equal(5, Saved().jumperData.head);

		Engine.Reset(Application.persistentDataPath);
		Menu();
		Assert.False(Globals.instance.newItemTagManager.IsNewTagNeeded(2));
		Assert.Empty(Engine.Exceptions);
	}

	// ---- rules ----

	[Fact]
	public void OpeningEarlyCostsTheShareOfTimeLeftRoundedUpToWholeMinutes()
	{
		var prefs = Menu();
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
		Menu();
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
		var prefs = Menu();
		prefs.playerData.money = 0;
		var manager = LootBoxesManager.instance;
		int? skin = null;
		bool? Prize(ItemType type, int value, int coins) => manager.AddPrizeToPlayer(new ItemInfo(type, 1, value, coins), ref skin);

		Assert.True(Prize(ItemType.CONST_HELMET, 2, 150));
		Assert.Equal(0, prefs.playerData.money);
		Assert.False(Prize(ItemType.CONST_HELMET, 2, 150));
		Assert.Equal(150, prefs.playerData.money);

		Assert.True(Prize(ItemType.CONST_SET, 1, 1000));
		Assert.True(Saved().purchaseItemsData.IsSkinSetPurchased(1));
		Assert.False(Prize(ItemType.CONST_SET, 1, 1000));
		Assert.Equal(1150, Saved().money);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothing()
	{
		var prefs = Menu();
		prefs.playerData.money = 100;
		Store();
		Create<BuyIap>().BuyIapRequest("ski_jump_challenge_vip_package");
		Assert.False(prefs.playerData.lord);
		Assert.Equal(100, prefs.playerData.money);
		Assert.False(File.Exists(Application.persistentDataPath + "/userPreferencesNew.dat") && Saved().lord);
	}
}
