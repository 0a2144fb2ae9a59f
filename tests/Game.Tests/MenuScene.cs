using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects of the main menu scene and the prefabs it opens, built as the scene holds them, for the menu tests.
/// Roots are built inactive and woken together by <see cref="Wake"/>, as a scene load wakes its objects.
/// </summary>
static class MenuScene
{
	public static GameObject Node(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent.transform);
		foreach (var type in components) go.AddComponent(type);
		if (parent != null) go.SetActive(true);
		return go;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component => Node(name, parent, typeof(T)).GetComponent<T>();

	public static void Set(object target, string field, object value)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null) { info.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>The profile as saved in userPreferencesNew.dat.</summary>
	public static PlayerDataNew Saved() => JsonUtility.FromJson<PlayerDataNew>(
		DES.DecryptFromBase64(System.IO.File.ReadAllText(Application.persistentDataPath + "/userPreferencesNew.dat"), "CHANGEME"));

	public static void Wake(params GameObject[] roots)
	{
		foreach (var root in roots) root.SetActive(true);
	}

	/// <summary>Marks a built object as the prefab at the path (an asset, not in the scene), active so its copies wake.</summary>
	public static GameObject Prefab(string path, GameObject root)
	{
		Resources.Add(path, root);
		root.SetActive(true);
		return root;
	}

	/// <summary>LoadingScene's lasting objects: Utilities (UserPreferences, BackManager, Globals, AdsController) and AudioController, started.</summary>
	public static UserPreferences Utilities()
	{
		var utilities = Node("Utilities", null, typeof(UserPreferences), typeof(BackManager), typeof(Globals), typeof(AdsController));
		Wake(utilities);
		new GameObject("AudioController").AddComponent<AudioController>();
		Engine.RunFrame();
		return utilities.GetComponent<UserPreferences>();
	}

	public static LoadingCanvasController LoadingCanvas()
	{
		var canvas = Node("LoadingCanvas", null, typeof(Animator), typeof(LoadingCanvasController));
		Node("BlockingInputPanel", canvas);
		canvas.GetComponent<LoadingCanvasController>().animator = canvas.GetComponent<Animator>();
		Wake(canvas);
		return canvas.GetComponent<LoadingCanvasController>();
	}

	/// <summary>A tab button (AdaptiveTopButton) with its label, in a row laid out by a HorizontalLayoutGroup.</summary>
	public static AdaptiveTopButton Tab(GameObject row, string name)
	{
		var tab = Node(name, row, typeof(Image), typeof(HorizontalLayoutGroup), typeof(AdaptiveTopButton));
		Child<Text>(tab, "Label");
		return tab.GetComponent<AdaptiveTopButton>();
	}

	static OverlayButtonAnimator OverlayButton(GameObject overlay, string name, Type notifications)
	{
		var go = Node(name, overlay, typeof(OverlayButtonAnimator));
		if (notifications != null) go.AddComponent(notifications);
		var button = go.GetComponent<OverlayButtonAnimator>();
		button.activeImage = Child<Image>(go, "Active");
		button.notification = Node("Notification", go);
		button.notificationNumber = Child<Text>(button.notification, "Number");
		return button;
	}

	/// <summary>
	/// The main menu: overlay with the career, chests and rivalry buttons, the options panel, the language, the career (story mode)
	/// canvas, the rivalry and chests canvases and the map. <paramref name="career"/> may add to the career canvas before it wakes.
	/// </summary>
	public static MainMenuOverlayController MainMenu(Action<GameObject> career = null)
	{
		UnityEngine.SceneManagement.SceneManager.SetActive("MainMenu");
		LoadingCanvas();
		new GameObject("LanguageController").AddComponent<LanguageController>();

		var overlay = Node("UI_Canvas_Overlay", null, typeof(Animator), typeof(MainMenuOverlayController));
		Child<Text>(overlay, "PlayerName");
		Child<Image>(overlay, "RankIcon");
		Child<Image>(overlay, "PlayerNameFadeOut");
		Child<Animator>(overlay, "OptionsButton");
		OverlayButton(overlay, "CareerButton", typeof(MainMenuCareerNotifications));
		OverlayButton(overlay, "ChestsButton", typeof(MainMenuLootBoxesNotifications));
		OverlayButton(overlay, "RivalryButton", null);

		var options = Node("UI_OptionsPanel", null, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasPanelAnimation), typeof(Options));
		options.GetComponent<CanvasPanelAnimation>().content = Child<RectTransform>(options, "Content");
		Node("Facebook", options);
		var optionsPanel = options.GetComponent<Options>();
		optionsPanel.soundImageOn = Child<Image>(options, "SoundOn");
		optionsPanel.soundImageOff = Child<Image>(options, "SoundOff");
		optionsPanel.musicImageOn = Child<Image>(options, "MusicOn");
		optionsPanel.musicImageOff = Child<Image>(options, "MusicOff");

		var locked = Node("UI_HillJumpLocked", null, typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(HillJumpInfoLocked));
		locked.GetComponent<CanvasGroup>().alpha = 0;

		var rivalry = Node("UI_Rivalry", null, typeof(Canvas), typeof(CanvasGroup), typeof(RivalryController));
		rivalry.GetComponent<Canvas>().enabled = false;
		Node("rivalry_top_panel", rivalry);
		var blockInput = Node("Rivalry_BlockInputPanel", null, typeof(Image));

		var story = Node("UI_StoryModeCanvas", null, typeof(Canvas), typeof(CanvasGroup), typeof(UIStoryModeController));
		var content = Node("Content", story);
		var scroll = Node("UI_CountriesScroll", content, typeof(ScrollRect));
		Node("UI_Countries", scroll);
		var bookmarks = Node("Bookmarks", story, typeof(HorizontalLayoutGroup));
		Tab(bookmarks, "MapBookmark");
		Tab(bookmarks, "CompetitionBookmark");
		Node("Competition", content);
		Set(story.GetComponent<UIStoryModeController>(), "movableContent", content.GetComponent<RectTransform>());
		career?.Invoke(story);

		var chests = Node("ChestsCanvas", null, typeof(Canvas), typeof(CanvasGroup), typeof(ChestsCanvasController));
		var chestTabs = Node("Bookmarks", chests, typeof(HorizontalLayoutGroup));
		Tab(chestTabs, "ShopBookmark");
		Tab(chestTabs, "EquipmentBookmark");
		Node("Chests_Shop", chests);
		Node("Chests_Equipment", chests);

		var map = Node("UI_Map", null, typeof(Canvas), typeof(CanvasGroup), typeof(MainMenuMapController));
		Node("ScrollContent", Node("Map", map, typeof(ScrollRect)));

		Wake(overlay, options, locked, rivalry, blockInput, story, chests, map);
		return overlay.GetComponent<MainMenuOverlayController>();
	}

	/// <summary>
	/// The career map's parts: the regions list (UIStoryModeRegionsController with its country prefab) on the career canvas,
	/// the flags, the Region_1 map prefab (levelsPerRegion level buttons), the hill window and the locked-country pop-up.
	/// </summary>
	public static void CareerMap(GameObject story)
	{
		var flags = new GameObject("CountryFlags").AddComponent<CountryFlagsManager>();
		var list = new System.Collections.Generic.List<CountryFlag>();
		foreach (var region in new RegionsManager().GetRegions())
		{
			var flag = ScriptableObject.CreateInstance<CountryFlag>();
			flag.worldName = region.worldName;
			list.Add(flag);
		}
		Set(flags, "countryFlags", list);

		var regions = Node("Regions", story, typeof(UIStoryModeRegionsController));
		Set(regions.GetComponent<UIStoryModeRegionsController>(), "countryPrefab", CountryPrefab());
		Set(regions.GetComponent<UIStoryModeRegionsController>(), "regionsContent", story.transform.FindDeepChild("UI_Countries").GetComponent<RectTransform>());

		var hillWindow = Node("UI_HillInfoPanel", null, typeof(Animator), typeof(HillInfo));
		Child<Image>(hillWindow, "HillBg");
		Child<Animator>(hillWindow, "GlobalRecord");
		var friendsRecord = Node("FriendsRecord", hillWindow, typeof(Animator), typeof(Image));
		hillWindow.GetComponent<HillInfo>().friendsRecordDots = Node("Dots", friendsRecord).transform;
		foreach (var label in new[] { "Name", "ConstructionPoint", "LocalValue", "WorldValue", "WorldPlayerName", "FriendRecordDistance" })
			Child<Text>(hillWindow, label);
		Child<Image>(hillWindow, "SkiImage");
		Child<Image>(hillWindow, "MedalImage");
		Prefab("UI/UI_HillInfoPanel", hillWindow);

		var map = Node("Region_1", null);
		var levels = Node("Levels", map);
		for (int i = 0; i < Globals.instance.levelsPerRegion; i++)
		{
			var button = Node("Level" + i, levels, typeof(Image), typeof(Button), typeof(MapLevelButton));
			var level = button.GetComponent<MapLevelButton>();
			level.idSkoczni = i.ToString();
			level.hillImage = button.GetComponent<Image>();
			level.kPointText = Child<Text>(button, "K");
			level.hillNameText = Child<Text>(button, "HillName");
			level.hillInfoWindow = hillWindow;
			Node("SnowLock", button, typeof(Image)).SetActive(false);
		}
		Prefab("MapRegions/Region_1", map);

		var popUp = Node("LockedCountryPopUp", null, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasPanelAnimation), typeof(LockedCountryPopUpController));
		popUp.GetComponent<CanvasPanelAnimation>().content = Child<RectTransform>(popUp, "Content");
		popUp.GetComponent<LockedCountryPopUpController>().needToUnlockText = Child<Text>(popUp, "NeedToUnlock");
		popUp.GetComponent<LockedCountryPopUpController>().needToUnlockValueText = Child<Text>(popUp, "Value");
		Prefab("UI/LockedCountryPopUp", popUp);
	}

	static UIStoryModeCountry CountryPrefab()
	{
		var medal = Node("Medal", null, typeof(UIStoryModeMedal));
		Set(medal.GetComponent<UIStoryModeMedal>(), "medalsCountText", Child<Text>(medal, "Count"));
		Set(medal.GetComponent<UIStoryModeMedal>(), "medalImage", Child<Image>(medal, "Image"));
		Prefab("Test/Medal", medal);

		var country = Node("Country", null, typeof(Image), typeof(Button), typeof(UIStoryModeCountry));
		var medals = Node("Medals", country, typeof(Image), typeof(UIStoryModeMedalsPanel));
		var panel = medals.GetComponent<UIStoryModeMedalsPanel>();
		Set(panel, "medalPrefab", medal.GetComponent<UIStoryModeMedal>());
		Set(panel, "medalsContent", Child<RectTransform>(medals, "Content"));
		Set(panel, "medalsLayoutGroup", Child<HorizontalLayoutGroup>(medals, "Layout"));
		Set(panel, "lockedText", Child<Text>(medals, "Locked"));
		var controller = country.GetComponent<UIStoryModeCountry>();
		Set(controller, "medalsPanel", panel);
		Set(controller, "countryFlagImage", Child<Image>(country, "Flag"));
		Set(controller, "countryNameText", Child<Text>(country, "Name"));
		var padlock = Child<Image>(country, "Padlock");
		padlock.enabled = false;
		Set(controller, "padlockImage", padlock);
		Set(controller, "notificationOrigin", Node("Notification", country).transform);
		Prefab("Test/Country", country);
		return controller;
	}
}
