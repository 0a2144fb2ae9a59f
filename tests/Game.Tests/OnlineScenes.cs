using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The objects the main menu and the network game rooms hold and the prefabs they open, built as the scenes hold them
/// (roots built inactive and woken together); driving frames, animations and a jump (the physics' part moved by hand).
/// </summary>
public partial class OnlineTests
{
	/// <summary>Gives each public Text, Image, RectTransform or CanvasGroup field of the object's scripts a child of its own, as the prefab's wiring would.</summary>
	static GameObject Wired(GameObject go)
	{
		foreach (var script in go.GetComponents<MonoBehaviour>())
			foreach (var field in script.GetType().GetFields())
				if (new[] { typeof(Text), typeof(Image), typeof(RectTransform), typeof(CanvasGroup) }.Contains(field.FieldType) && field.GetValue(script) == null)
				{
					var child = new GameObject(field.Name);
					child.transform.SetParent(go.transform, false);
					field.SetValue(script, child.AddComponent(field.FieldType));
				}
		return go;
	}

	/// <summary>Runs frames, playing the state each Animator was last triggered into (the clips the scenes would play).</summary>
	static void UntilAnimated(Func<bool> condition, int maxFrames = 3000)
	{
		RunUntil(() =>
		{
			foreach (var animator in UnityEngine.Object.FindObjectsOfType<Animator>())
				foreach (var state in new[] { "Enter", "Exit", "FadeIn", "FadeOut" })
					if (animator.GetBool(state))
					{
						animator.ResetTrigger(state);
						animator.Play(state);
					}
			return condition();
		}, maxFrames);
	}

	/// <summary>The main menu's lasting objects (as the loading scene left them), with the player signed in and logged in.</summary>
	void MainMenu(string userId = "555", string name = "ANN", bool loggedIn = true)
	{
		if (server.GetUser(userId) == null) KnownUser(userId, name);
		SceneManager.SetActive("MainMenu");
		LoadingScene.BuildPersistent();
		Wake(LoadingCanvas().gameObject);
		Engine.RunFrame();
		var data = UserPreferences.userPreferences.playerData;
		data.userId = userId;
		data.playerName = name;
		Globals.instance.googlePlayLoggedIn = true;
		Globals.instance.ServerLoggedIn = loggedIn;
	}

	/// <summary>The Facebook controller, with the Facebook stand-in set to let the user with these friends log in.</summary>
	static FacebookController Facebook(string id, string name, params FB.Person[] friends)
	{
		FB.StandIn.User = new FB.Person(id, name, "http://photos.example/" + id + ".png");
		FB.StandIn.Friends = friends.ToList();
		FB.StandIn.LoginSucceeds = true;
		var go = Inactive("FacebookController", typeof(FacebookController));
		Wake(go);
		return go.GetComponent<FacebookController>();
	}

	/// <summary>The main menu's rivalry screen and the friends-game canvas, as the scene holds them.</summary>
	RivalryController Rivalry()
	{
		if (UnityEngine.Object.FindObjectOfType<FacebookController>() == null) Wake(Inactive("FacebookController", typeof(FacebookController)));
		Prefab("LoadingIndicatorDark", Inactive("LoadingIndicatorDark", typeof(LoadingIndicatorController)));
		HillChooserPrefabs();

		var camera = Inactive("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		var overlay = Inactive("UI_Canvas_Overlay", typeof(Animator));
		var options = Inactive("OptionsButton", typeof(Animator));
		var map = Inactive("UI_Canvas_Map", typeof(Canvas), typeof(CanvasGroup), typeof(MainMenuMapController));
		At(map, "ScrollContent");
		At(map, "Map", typeof(ScrollRect));
		var boxes = Inactive("LootBoxesManager", typeof(LootBoxesManager));
		var background = Inactive("Rivalry_Background");
		var block = Inactive("Rivalry_BlockInputPanel", typeof(Image));
		var rivalry = Inactive("UI_Rivalry", typeof(Canvas), typeof(CanvasGroup), typeof(ServerCommunication), typeof(RivalryController));
		At(rivalry, "rivalry_top_panel");

		var fbGame = Inactive("UI_FbGame", typeof(Canvas), typeof(Animator), typeof(ConnectionProblemManager), typeof(FriendsGameControllerNetwork), typeof(FbGameCanvasController));
		At(fbGame, "FbGameCancelButton", typeof(Button));
		At(fbGame, "FbGameCreateGameButton", typeof(Button));
		At(fbGame, "ButtonStart", typeof(Button));
		At(fbGame, "FbGamesListContent", typeof(HorizontalLayoutGroup));
		var hills = At(fbGame, "UI_FriendsGameInvitePlayers", typeof(Animator));
		var chooser = At(hills, "UI_FriendsGameInvitePlayers_Choose_Hill", typeof(Canvas), typeof(Animator));
		At(chooser, "bg_blue/ScrollViewHotSeatChooseHill/Viewport/Content", typeof(ContentSizeFitter));
		hills.AddComponent<FriendsGameInvitePlayersController>();
		var chooseFriends = At(fbGame, "UI_ChooseFriends", typeof(Animator));
		var slot = At(chooseFriends, "UI_Hill_Miniature_FB_0", typeof(Animator));
		var slotImage = At(slot, "Image", typeof(Image));
		At(slotImage, "HillName", typeof(Text));
		At(slotImage, "HillKPoint", typeof(Text));
		At(chooseFriends, "ChosenNumber", typeof(Text));
		var friends = At(chooseFriends, "Scroll/Viewport/FriendsList", typeof(FriendsList));
		var bar = Inactive("FriendBar", typeof(Image), typeof(Button));
		At(bar, "Name", typeof(Text));
		At(bar, "Avatar", typeof(Image));
		At(bar, "Add", typeof(Image), typeof(Button));
		At(bar, "Added", typeof(Image), typeof(Button));
		friends.GetComponent<FriendsList>().bar = Prefab("FbGame/FriendBar", bar);

		Wake(camera, overlay, options, map, boxes, background, block, rivalry, fbGame);
		Engine.RunFrame();
		return rivalry.GetComponent<RivalryController>();
	}

	/// <summary>The quick game lobby canvas and its player banner, as their prefabs hold them.</summary>
	static void QuickGamePrefabs()
	{
		var banner = Inactive("QuickGameLobbyPlayer");
		At(banner, "NameBar", typeof(Image));
		At(banner, "Name", typeof(Text));
		At(banner, "PlayerHead", typeof(Image));
		banner.AddComponent<QuickGameAvatarSetup>();
		Prefab("QuickGame/QuickGameLobbyPlayer", banner);
		var canvas = Inactive("QuickGameCanvas", typeof(CanvasGroup));
		At(canvas, "Players", typeof(GridLayoutGroup));
		Wired(At(canvas, "ActionText", typeof(QuickGameActionText)));
		for (int i = 1; i <= 3; i++)
		{
			var miniature = At(canvas, "QuickGameHillMiniature" + i);
			At(miniature, "HillMiniature", typeof(Image));
			At(miniature, "HillMiniatureStyle", typeof(Image));
			At(miniature, "HillName", typeof(Text));
			miniature.AddComponent<HillMiniatureLottery>();
		}
		Wired(canvas.AddComponent<QuickGameCanvasAnimator>().gameObject);
		canvas.AddComponent<FastGameController>();
		Prefab("QuickGame/QuickGameCanvas", canvas);
	}

	/// <summary>The friends-game list element and its player picture, as their prefabs hold them.</summary>
	static void FriendsGamePrefabs()
	{
		var picture = Inactive("FbGamePlayerImage", typeof(Image));
		At(picture, "Frame", typeof(Image));
		Prefab("FbGame/FbGamePlayerImage", picture);
		var element = Inactive("FbGameElement");
		foreach (var part in new[] { "CurrentHillText", "TimePanelText", "InfoPanelText" }) At(element, "FbGameElement_" + part, typeof(Text));
		foreach (var part in new[] { "TopPart", "MiddlePart", "TimePanel", "InfoPanel", "JumpButton", "FinishedButton", "JumpQuicklyButton" })
			At(element, "FbGameElement_" + part, typeof(Image));
		element.transform.Find("FbGameElement_TopPart").GetComponent<Image>().sprite = Resources.Load<Sprite>("facebook_list_top");
		At(element, "FbGameElement_Players");
		At(element, "FbGameElement_DisqualificationPanel").SetActive(false);
		element.AddComponent<FbGameElementController>();
		Prefab("FbGame/FbGameElement", element);
		SummaryPrefabs();
		Wake(Inactive("SummaryMainMenu", typeof(SummaryMainMenuController)));
	}

	/// <summary>Runs until the friends-game list asks the server again and shows the reply.</summary>
	void NextListPoll()
	{
		int polls = server.Count("GetFriendsAllRoomsData");
		RunUntil(() => server.Count("GetFriendsAllRoomsData") > polls, 1000);
		Engine.RunFrames(2);
	}

	/// <summary>The friends-game list element showing the room, if any.</summary>
	static FbGameElementController ShownRoom(int roomId) =>
		UnityEngine.Object.FindObjectsOfType<FbGameElementController>().FirstOrDefault(e => e.room.room_id == roomId);

	/// <summary>The rankings panel with its two grids, tabs and avatar, and its three kinds of row, as their prefabs hold them.</summary>
	static void RankingsPrefabs()
	{
		foreach (var (name, type) in new[] { ("BestPlayerInRankingElement", typeof(BestPlayerInRankingElement)),
			("PodiumPlayerInRankingElement", typeof(PodiumPlayerInRankingElement)), ("PlayerInRankingElement", typeof(PlayerInRankingElement)) })
		{
			var row = Inactive(name, type);
			foreach (var part in new[] { "Name", "Score", "MasterText", "Position" }) At(row, part, typeof(Text));
			foreach (var part in new[] { "PanelImage", "RankIcon", "MasterIcon", "Head" }) At(row, part, typeof(Image));
			Prefab("BestPlayersRanking/" + name, row);
		}
		var panel = Inactive("BestPlayersRankingsPanel", typeof(Canvas), typeof(CanvasGroup), typeof(ConnectionProblemManager));
		At(panel, "AvatarCamera", typeof(Camera));
		At(panel, "RankingSpineCharacter", typeof(Spine.Unity.SkeletonAnimation), typeof(SpineAttachmentController));
		var bookmarks = At(panel, "Bookmarks", typeof(HorizontalLayoutGroup));
		foreach (var name in new[] { "GlobalsBookmark", "FriendsBookmark" })
			At(At(bookmarks, name, typeof(Image), typeof(HorizontalLayoutGroup), typeof(AdaptiveTopButton)), "Text", typeof(Text));
		At(At(panel, "GlobalRankingGrid", typeof(BestPlayersRankingController)), "Content");
		var friends = At(panel, "FriendsRankingGrid", typeof(Image), typeof(Mask), typeof(FriendsPlayersRankingController));
		At(friends, "Content");
		At(friends, "NoFriendsText").SetActive(false);
		panel.AddComponent<RankingsPanelController>();
		Prefab("BestPlayersRanking/BestPlayersRankingsPanel", panel);
	}

	/// <summary>The player names shown in a rankings grid, top to bottom.</summary>
	static string[] RowNames(string grid)
	{
		var content = UnityEngine.Object.FindObjectOfType<RankingsPanelController>().transform.FindDeepChild(grid).Find("Content");
		return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("Name"))
			.Where(t => t != null).Select(t => t.GetComponent<Text>().text).ToArray();
	}

	/// <summary>An opened career region: its nine level buttons (the data has hills 0 to 7) and the badge layer.</summary>
	static GameObject Region()
	{
		var badge = Inactive("FriendsRecordNotification_Up", typeof(FriendsRecordNotificationPanelOffset), typeof(FriendsRecordNotificationAnimator));
		var initializer = badge.AddComponent<FriendsRecordNotificationInitializer>();
		At(badge, "Panel");
		initializer.friendName = At<Text>(badge, "FriendName");
		initializer.friendPhoto = At<Image>(badge, "FriendPhoto");
		Prefab("FriendsRecordNotification/FriendsRecordNotification_Up", badge);
		var region = Inactive("Region_1");
		var levels = At(region, "Levels");
		for (int i = 0; i < 9; i++)
			At(levels, "Level" + i, typeof(Button), typeof(MapLevelButton), typeof(FriendsRecordNotification)).GetComponent<MapLevelButton>().idSkoczni = i.ToString();
		At(region, "FriendsRecordNotifications");
		region.AddComponent<FriendsRecordNotificationsInRegion>();
		Wake(region);
		return region;
	}

	/// <summary>The state buttons a tournament panel makes, with their scripts.</summary>
	static readonly (string State, Type Script)[] StateButtons =
	{
		("WrongRank", typeof(OnlineTournamentWrongRankStateButton)), ("SignUp", typeof(OnlineTournamentSignUpStateButton)),
		("StartInfo", typeof(OnlineTournamentStartInfoStateButton)), ("WaitForPrize", typeof(OnlineTournamentWaitForPrizeStateButton)),
		("GetPrize", typeof(OnlineTournamentGetPrizeStateButton)), ("NextRoundInfo", typeof(OnlineTournamentNextRoundInfoStateButton)),
		("Jump", typeof(OnlineTournamentJumpStateButton)),
	};

	/// <summary>The online tournaments canvas, its grid panel and state buttons, as their prefabs hold them.</summary>
	static void TournamentPrefabs()
	{
		Prefab("LoadingIndicator", Inactive("LoadingIndicator", typeof(LoadingIndicatorController)));
		foreach (var (state, script) in StateButtons)
		{
			var button = Inactive("OnlineTournamentStateButton_" + state, typeof(Image));
			At(button, "Button", typeof(Image), typeof(Button));
			button.AddComponent(script);
			Prefab("OnlineTournaments/StateButtons/OnlineTournamentStateButton_" + state, Wired(button));
		}
		var panel = Inactive("OnlineTournamentGridPanel", typeof(Image));
		At(At(panel, "RankingButtonPanel"), "Button", typeof(Image), typeof(Button));
		At(At(panel, "InfoButtonPanel"), "Button", typeof(Image), typeof(Button));
		At(panel, "TournamentName", typeof(Text));
		At(panel, "StateButtonOrigin");
		At(panel, "Trophy", typeof(TrophyImageController));
		panel.AddComponent<OnlineTournamentGridPanel>();
		Prefab("OnlineTournaments/OnlineTournamentGridPanel", panel);
		var canvas = Inactive("OnlineTournamentCanvas", typeof(CanvasGroup), typeof(ConnectionProblemManager), typeof(OnlineTournamentRanking));
		At(canvas, "GridContent");
		At(canvas, "GridLobbyContent");
		canvas.AddComponent<OnlineTournamentCanvasController>();
		canvas.AddComponent<OnlineTournamentsServerCommunication>();
		Prefab("OnlineTournaments/OnlineTournamentCanvas", canvas);
		Wake(Inactive("MoneyAndPointsUpdater", typeof(MoneyAndPointsUpdater)));
	}

	/// <summary>The tournament panels shown in the grid, in their order.</summary>
	static OnlineTournamentGridPanel[] ShownPanels()
	{
		var grid = UnityEngine.Object.FindObjectOfType<OnlineTournamentCanvasController>().transform.FindDeepChild("GridContent");
		return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<OnlineTournamentGridPanel>()).ToArray();
	}

	/// <summary>The shown panel of the tournament, if any.</summary>
	static OnlineTournamentGridPanel ShownPanel(int id) => ShownPanels().FirstOrDefault(p => p.GetTournamentData().id == id);

	/// <summary>A shop tab or tab button with its label.</summary>
	static GameObject ShopPart(string name, GameObject parent, params Type[] components)
	{
		var part = At(parent, name, components);
		At(part, "Text", typeof(Text));
		return Wired(part);
	}

	/// <summary>The shop pop-up with its coins, skills and VIP tabs, as its prefab holds it.</summary>
	static void ShopPrefab()
	{
		var shop = Inactive("NewIAPpanel", typeof(CanvasGroup), typeof(Canvas), typeof(CanvasPanelAnimation));
		var controller = Wired(shop).AddComponent<IAPPanelController>();
		var panel = typeof(CanvasPanelAnimation);
		controller.CoinsPanel = ShopPart("CoinsPanel", shop, typeof(CanvasGroup), typeof(Canvas), panel);
		controller.SkillsPanel = ShopPart("SkillsPanel", shop, typeof(CanvasGroup), typeof(Canvas), panel);
		controller.VIPPanel = ShopPart("VIPPanel", shop, typeof(CanvasGroup), typeof(Canvas), panel);
		controller.CoinsButton = ShopPart("CoinsButton", shop, typeof(AnimateCustomButton));
		controller.SkillsButton = ShopPart("SkillsButton", shop, typeof(AnimateCustomButton));
		controller.VIPButton = ShopPart("VIPButton", shop, typeof(AnimateCustomButton));
		Prefab("UI/NewIAPpanel", shop);
	}

	/// <summary>A network game room scene with its controller, built after the loading canvas asked for the scene.</summary>
	static T GameRoom<T>() where T : NetworkGameRoomController
	{
		GameRoomPrefabs();
		var hud = Hud();
		At(hud, "UI_LeftTimeToJump", typeof(Animator));
		At(hud, "UI_LeftTimeToJump/Text", typeof(Text));
		At(hud, "UI_EndTimeForJump", typeof(Animator));
		At(hud, "Timer", typeof(TimerMultiplayer));
		var language = Inactive("LanguageController", typeof(LanguageController), typeof(LootBoxesManager));
		var room = Inactive("GameController", typeof(T));
		Wake(language, LoadingCanvas().gameObject, hud, MainCamera(), Bench(), Wind(), room);
		Engine.RunFrames(2);
		return room.GetComponent<T>();
	}

	/// <summary>The results screen (series summary) now shown.</summary>
	static SummaryScreenInGameController Results() => UnityEngine.Object.FindObjectOfType<SummaryScreenInGameController>();

	/// <summary>Whether the game turned the results screen's Proceed button back on (the end of a quick game).</summary>
	static bool ProceedWired() => Results() != null && Results().transform.Find("Proceed").GetComponent<Button>().enabled;
}
