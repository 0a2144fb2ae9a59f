/*
 * Builds the main menu scene and the prefabs it opens out of plain GameObjects for the menu tests.
 * Objects are created inactive with named children and components, their serialised fields are
 * filled either directly or by name through Set, and they are then woken, so each controller
 * starts with its hierarchy complete. MainMenu builds the overlay, options, locked-hill window,
 * rivalry, career, chests and map canvases and wakes them together in one call. CareerMap is meant
 * to be passed to MainMenu as its career callback, or applied to any object holding a UI_Countries
 * child, and registers the region, hill-window, country and pop-up prefabs that the career screens
 * load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects of the main menu scene and the prefabs it opens, built as the scene holds them, for the menu tests.
/// </summary>
public abstract class MenuScene : GameTest
{
	/// <summary>A fresh run: no menu remembered from an earlier test (LastActiveMenu is static).</summary>
	protected MenuScene() => LastActiveMenu.Set(LastActiveMenu.Menu.None);

	/// <summary>A tab button (AdaptiveTopButton) with its label, in a row laid out by a HorizontalLayoutGroup.</summary>
	protected static AdaptiveTopButton Tab(GameObject row, string name)
	{
		// The tab's object carries an image, a layout group and the AdaptiveTopButton, with a
		// Label text child.
		var tab = At(row, name, typeof(Image), typeof(HorizontalLayoutGroup), typeof(AdaptiveTopButton));
		At<Text>(tab, "Label");
		return tab.GetComponent<AdaptiveTopButton>();
	}

	/// <summary>
	/// Wires the button's active image, its notification object and the number text inside that
	/// notification. The notifications script is added only when a type is given; the rivalry
	/// button passes null and gets none.
	/// </summary>
	static OverlayButtonAnimator OverlayButton(GameObject overlay, string name, Type notifications)
	{
		var go = At(overlay, name, typeof(OverlayButtonAnimator));
		if (notifications != null) go.AddComponent(notifications);
		var button = go.GetComponent<OverlayButtonAnimator>();
		button.activeImage = At<Image>(go, "Active");
		button.notification = At(go, "Notification");
		button.notificationNumber = At<Text>(button.notification, "Number");
		return button;
	}

	/// <summary>
	/// The main menu: overlay with the career, chests and rivalry buttons, the options panel, the language, the career (story mode)
	/// canvas, the rivalry and chests canvases and the map. <paramref name="career"/> may add to the career canvas before it wakes.
	/// </summary>
	protected static MainMenuOverlayController MainMenu(Action<GameObject> career = null)
	{
		// The scene is made active and the loading canvas woken before any menu object is created.
		UnityEngine.SceneManagement.SceneManager.SetActive("MainMenu");
		Wake(LoadingCanvas().gameObject);
		new GameObject("LanguageController").AddComponent<LanguageController>();

		var overlay = Inactive("UI_Canvas_Overlay", typeof(Animator), typeof(MainMenuOverlayController));
		At<Text>(overlay, "PlayerName");
		At<Image>(overlay, "RankIcon");
		At<Image>(overlay, "PlayerNameFadeOut");
		At<Animator>(overlay, "OptionsButton");
		OverlayButton(overlay, "CareerButton", typeof(MainMenuCareerNotifications));
		OverlayButton(overlay, "ChestsButton", typeof(MainMenuLootBoxesNotifications));
		OverlayButton(overlay, "RivalryButton", null);

		// The options panel's animation gets its Content child, and the four sound and music
		// images are assigned. The Facebook child exists so that tests can check whether the panel
		// hides it.
		var options = Inactive("UI_OptionsPanel", typeof(Canvas), typeof(CanvasGroup), typeof(CanvasPanelAnimation), typeof(Options));
		options.GetComponent<CanvasPanelAnimation>().content = At<RectTransform>(options, "Content");
		At(options, "Facebook");
		var optionsPanel = options.GetComponent<Options>();
		optionsPanel.soundImageOn = At<Image>(options, "SoundOn");
		optionsPanel.soundImageOff = At<Image>(options, "SoundOff");
		optionsPanel.musicImageOn = At<Image>(options, "MusicOn");
		optionsPanel.musicImageOff = At<Image>(options, "MusicOff");

		var locked = Inactive("UI_HillJumpLocked", typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(HillJumpInfoLocked));
		// The locked-hill window starts fully transparent.
		locked.GetComponent<CanvasGroup>().alpha = 0;

		var rivalry = Inactive("UI_Rivalry", typeof(Canvas), typeof(CanvasGroup), typeof(RivalryController));
		// The rivalry canvas starts disabled.
		rivalry.GetComponent<Canvas>().enabled = false;
		At(rivalry, "rivalry_top_panel");
		var blockInput = Inactive("Rivalry_BlockInputPanel", typeof(Image));

		var story = Inactive("UI_StoryModeCanvas", typeof(Canvas), typeof(CanvasGroup), typeof(UIStoryModeController));
		var content = At(story, "Content");
		var scroll = At(content, "UI_CountriesScroll", typeof(ScrollRect));
		At(scroll, "UI_Countries");
		var bookmarks = At(story, "Bookmarks", typeof(HorizontalLayoutGroup));
		Tab(bookmarks, "MapBookmark");
		Tab(bookmarks, "CompetitionBookmark");
		At(content, "Competition");
		// movableContent is assigned by name through Set, pointing at the career canvas's Content.
		Set(story.GetComponent<UIStoryModeController>(), "movableContent", content.GetComponent<RectTransform>());
		// The callback runs once the career canvas's children exist but before anything is woken,
		// so CareerMap can add its Regions controller in time.
		career?.Invoke(story);

		var chests = Inactive("ChestsCanvas", typeof(Canvas), typeof(CanvasGroup), typeof(ChestsCanvasController));
		var chestTabs = At(chests, "Bookmarks", typeof(HorizontalLayoutGroup));
		Tab(chestTabs, "ShopBookmark");
		Tab(chestTabs, "EquipmentBookmark");
		At(chests, "Chests_Shop");
		At(chests, "Chests_Equipment");

		var map = Inactive("UI_Map", typeof(Canvas), typeof(CanvasGroup), typeof(MainMenuMapController));
		At(At(map, "Map", typeof(ScrollRect)), "ScrollContent");

		// Every object built above is woken in a single call, only after all of its fields have
		// been set.
		Wake(overlay, options, locked, rivalry, blockInput, story, chests, map);
		return overlay.GetComponent<MainMenuOverlayController>();
	}

	/// <summary>
	/// The career map's parts: the regions list (UIStoryModeRegionsController with its country prefab) on the career canvas,
	/// the flags, a map prefab per region (levelsPerRegion level buttons, its hills in order), the hill window and the locked-country pop-up.
	/// </summary>
	protected static void CareerMap(GameObject story)
	{
		// One CountryFlag is created per region, with only its worldName set.
		var flags = new GameObject("CountryFlags").AddComponent<CountryFlagsManager>();
		var list = new System.Collections.Generic.List<CountryFlag>();
		foreach (var region in new RegionsManager().GetRegions())
		{
			var flag = ScriptableObject.CreateInstance<CountryFlag>();
			flag.worldName = region.worldName;
			list.Add(flag);
		}
		Set(flags, "countryFlags", list);

		// The regions list is attached to the given object. Its content is UI_Countries, found at
		// any depth because in the menu it sits under Content/UI_CountriesScroll.
		var regions = At(story, "Regions", typeof(UIStoryModeRegionsController));
		Set(regions.GetComponent<UIStoryModeRegionsController>(), "countryPrefab", CountryPrefab());
		Set(regions.GetComponent<UIStoryModeRegionsController>(), "regionsContent", story.transform.FindDeepChild("UI_Countries").GetComponent<RectTransform>());

		// The hill window is built once. It serves both as the UI/UI_HillInfoPanel prefab and as
		// every level button's hillInfoWindow.
		var hillWindow = Inactive("UI_HillInfoPanel", typeof(Animator), typeof(HillInfo));
		At<Image>(hillWindow, "HillBg");
		At<Animator>(hillWindow, "GlobalRecord");
		var friendsRecord = At(hillWindow, "FriendsRecord", typeof(Animator), typeof(Image));
		hillWindow.GetComponent<HillInfo>().friendsRecordDots = At(friendsRecord, "Dots").transform;
		foreach (var label in new[] { "Name", "ConstructionPoint", "LocalValue", "WorldValue", "WorldPlayerName", "FriendRecordDistance" })
			At<Text>(hillWindow, label);
		At<Image>(hillWindow, "SkiImage");
		At<Image>(hillWindow, "MedalImage");
		Prefab("UI/UI_HillInfoPanel", hillWindow);

		// Each region gets a MapRegions/Region_<id> prefab with buttons Level0 to
		// Level(levelsPerRegion - 1), where button i is bound to the region's i-th hill by
		// position. A region with fewer hills than levelsPerRegion would fail on the index.
		foreach (var region in new RegionsManager().GetRegions())
		{
			var map = Inactive("Region_" + region.id);
			var levels = At(map, "Levels");
			var hills = new HillsManager().GetHillsSortedByHillPositionInWorld(region.worldName);
			for (int i = 0; i < Globals.instance.levelsPerRegion; i++)
			{
				var button = At(levels, "Level" + i, typeof(Image), typeof(Button), typeof(MapLevelButton));
				var level = button.GetComponent<MapLevelButton>();
				level.idSkoczni = hills[i].id.ToString();
				level.hillImage = button.GetComponent<Image>();
				level.kPointText = At<Text>(button, "K");
				level.hillNameText = At<Text>(button, "HillName");
				level.hillInfoWindow = hillWindow;
				// Each button's snow lock starts inactive.
				At(button, "SnowLock", typeof(Image)).SetActive(false);
			}
			Prefab("MapRegions/Region_" + region.id, map);
		}

		// The locked-country pop-up has its own panel animation and two texts, one for the
		// requirement and one for its value.
		var popUp = Inactive("LockedCountryPopUp", typeof(Canvas), typeof(CanvasGroup), typeof(CanvasPanelAnimation), typeof(LockedCountryPopUpController));
		popUp.GetComponent<CanvasPanelAnimation>().content = At<RectTransform>(popUp, "Content");
		popUp.GetComponent<LockedCountryPopUpController>().needToUnlockText = At<Text>(popUp, "NeedToUnlock");
		popUp.GetComponent<LockedCountryPopUpController>().needToUnlockValueText = At<Text>(popUp, "Value");
		Prefab("UI/LockedCountryPopUp", popUp);
	}

	/// <summary>
	/// Builds the medal prefab first, because the country prefab's medals panel refers to it, and
	/// then the country itself. Both are registered under Test/, and the country controller is
	/// returned for use as countryPrefab.
	/// </summary>
	static UIStoryModeCountry CountryPrefab()
	{
		var medal = Inactive("Medal", typeof(UIStoryModeMedal));
		Set(medal.GetComponent<UIStoryModeMedal>(), "medalsCountText", At<Text>(medal, "Count"));
		Set(medal.GetComponent<UIStoryModeMedal>(), "medalImage", At<Image>(medal, "Image"));
		Prefab("Test/Medal", medal);

		var country = Inactive("Country", typeof(Image), typeof(Button), typeof(UIStoryModeCountry));
		var medals = At(country, "Medals", typeof(Image), typeof(UIStoryModeMedalsPanel));
		var panel = medals.GetComponent<UIStoryModeMedalsPanel>();
		Set(panel, "medalPrefab", medal.GetComponent<UIStoryModeMedal>());
		Set(panel, "medalsContent", At<RectTransform>(medals, "Content"));
		Set(panel, "medalsLayoutGroup", At<HorizontalLayoutGroup>(medals, "Layout"));
		Set(panel, "lockedText", At<Text>(medals, "Locked"));
		var controller = country.GetComponent<UIStoryModeCountry>();
		Set(controller, "medalsPanel", panel);
		Set(controller, "countryFlagImage", At<Image>(country, "Flag"));
		Set(controller, "countryNameText", At<Text>(country, "Name"));
		var padlock = At<Image>(country, "Padlock");
		// The padlock starts disabled; tests read its enabled flag to tell locked countries from
		// open ones.
		padlock.enabled = false;
		Set(controller, "padlockImage", padlock);
		Set(controller, "notificationOrigin", At(country, "Notification").transform);
		Prefab("Test/Country", country);
		return controller;
	}
}
