using System;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Spine.Unity;
using Spine.Unity.Modules;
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
	/// <summary>An inactive object (or child of one) with the components, woken later as a scene wakes its objects.</summary>
	static GameObject Node(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent.transform, false);
		foreach (var type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>The object at the path under the root (made where missing), with the components added.</summary>
	static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			if (next == null)
			{
				next = new GameObject(part).transform;
				next.SetParent(t, false);
			}
			t = next;
		}
		foreach (Type type in components) t.gameObject.AddComponent(type);
		return t.gameObject;
	}

	/// <summary>Sets a field the scene or prefab would hold, private ones too.</summary>
	static void SetField(object target, string field, object value)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null) { info.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>Wakes objects built inactive, as a scene load wakes its objects.</summary>
	static void Wake(params GameObject[] roots)
	{
		foreach (var go in roots) go.SetActive(true);
	}

	/// <summary>A prefab built inactive, handed to Resources as the game's asset for the path.</summary>
	static GameObject Prefab(string path, GameObject root)
	{
		Resources.Add(path, root);
		root.SetActive(true);
		return root;
	}

	/// <summary>Gives each public Text, Image, RectTransform or CanvasGroup field of the object's scripts a child of its own, as the prefab's wiring would.</summary>
	static GameObject Wired(GameObject go)
	{
		foreach (var script in go.GetComponents<MonoBehaviour>())
			foreach (var field in script.GetType().GetFields())
				if (new[] { typeof(Text), typeof(Image), typeof(RectTransform), typeof(CanvasGroup) }.Contains(field.FieldType) && field.GetValue(script) == null)
					field.SetValue(script, Node(field.Name, go, field.FieldType).GetComponent(field.FieldType));
		return go;
	}

	/// <summary>Runs frames until the condition holds; on failure shows what the scripts threw.</summary>
	static void Until(Func<bool> condition, int maxFrames = 2000)
	{
		Assert.True(Engine.RunUntil(condition, maxFrames), "not reached; thrown: " + string.Join("\n", Engine.Exceptions) + "\nlast log: " + string.Join("\n", Debug.logs.Skip(Math.Max(0, Debug.logs.Count - 12))));
	}

	/// <summary>Runs frames, playing the state each Animator was last triggered into (the clips the scenes would play).</summary>
	static void UntilAnimated(Func<bool> condition, int maxFrames = 3000)
	{
		Until(() =>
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

	/// <summary>Runs until the loading canvas slides in; its animation event then loads the scene it was given.</summary>
	static string AskedScene()
	{
		var loading = UnityEngine.Object.FindObjectOfType<LoadingCanvasController>();
		Until(() => loading.animator.GetBool("LoadingCanvasSlideIn"));
		loading.StartLoadingAsyncScene();
		Engine.RunFrame();
		return SceneManager.history.Last();
	}

	/// <summary>The main menu's lasting objects (as the loading scene left them), with the player signed in and logged in.</summary>
	void MainMenu(string userId = "555", string name = "ANN", bool loggedIn = true)
	{
		if (server.GetUser(userId) == null) KnownUser(userId, name);
		SceneManager.SetActive("MainMenu");
		var utilities = Node("Utilities", null, typeof(UserPreferences), typeof(BackManager), typeof(Globals), typeof(AdsController), typeof(PushNotifications));
		var audio = Node("AudioController", null, typeof(AudioController));
		var canvas = Node("LoadingCanvas", null);
		Node("BlockingInputPanel", canvas);
		canvas.AddComponent<LoadingCanvasController>().animator = canvas.AddComponent<Animator>();
		Wake(utilities, audio, canvas);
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
		var go = Node("FacebookController", null, typeof(FacebookController));
		Wake(go);
		return go.GetComponent<FacebookController>();
	}

	/// <summary>The main menu's rivalry screen and the friends-game canvas, as the scene holds them.</summary>
	RivalryController Rivalry()
	{
		if (UnityEngine.Object.FindObjectOfType<FacebookController>() == null) Wake(Node("FacebookController", null, typeof(FacebookController)));
		Prefab("LoadingIndicatorDark", Node("LoadingIndicatorDark", null, typeof(LoadingIndicatorController)));
		var group = Node("UI_HotSeat_Group", null, typeof(ContentSizeFitter));
		Node("Title", group, typeof(Text));
		Node("Grid", group, typeof(ContentSizeFitter));
		Prefab("UI/UI_HotSeat_Group", group);
		var miniature = Node("UI_Hill_Miniature2", null, typeof(Image), typeof(Button));
		Node("HillName", miniature, typeof(Text));
		Node("HillKPoint", miniature, typeof(Text));
		Prefab("UI/UI_Hill_Miniature2", miniature);

		var camera = Node("Main Camera", null, typeof(Camera));
		camera.tag = "MainCamera";
		var overlay = Node("UI_Canvas_Overlay", null, typeof(Animator));
		var options = Node("OptionsButton", null, typeof(Animator));
		var map = Node("UI_Canvas_Map", null, typeof(Canvas), typeof(CanvasGroup), typeof(MainMenuMapController));
		Node("ScrollContent", map);
		Node("Map", map, typeof(ScrollRect));
		var boxes = Node("LootBoxesManager", null, typeof(LootBoxesManager));
		var background = Node("Rivalry_Background", null);
		var block = Node("Rivalry_BlockInputPanel", null, typeof(Image));
		var rivalry = Node("UI_Rivalry", null, typeof(Canvas), typeof(CanvasGroup), typeof(ServerCommunication), typeof(RivalryController));
		Node("rivalry_top_panel", rivalry);

		var fbGame = Node("UI_FbGame", null, typeof(Canvas), typeof(Animator), typeof(ConnectionProblemManager), typeof(FriendsGameControllerNetwork), typeof(FbGameCanvasController));
		Node("FbGameCancelButton", fbGame, typeof(Button));
		Node("FbGameCreateGameButton", fbGame, typeof(Button));
		Node("ButtonStart", fbGame, typeof(Button));
		Node("FbGamesListContent", fbGame, typeof(HorizontalLayoutGroup));
		var hills = Node("UI_FriendsGameInvitePlayers", fbGame, typeof(Animator));
		var chooser = Node("UI_FriendsGameInvitePlayers_Choose_Hill", hills, typeof(Canvas), typeof(Animator));
		Node("Content", Node("Viewport", Node("ScrollViewHotSeatChooseHill", Node("bg_blue", chooser))), typeof(ContentSizeFitter));
		hills.AddComponent<FriendsGameInvitePlayersController>();
		var chooseFriends = Node("UI_ChooseFriends", fbGame, typeof(Animator));
		var slot = Node("UI_Hill_Miniature_FB_0", chooseFriends, typeof(Animator));
		var slotImage = Node("Image", slot, typeof(Image));
		Node("HillName", slotImage, typeof(Text));
		Node("HillKPoint", slotImage, typeof(Text));
		Node("ChosenNumber", chooseFriends, typeof(Text));
		var friends = Node("FriendsList", Node("Viewport", Node("Scroll", chooseFriends)), typeof(FriendsList));
		var bar = Node("FriendBar", null, typeof(Image), typeof(Button));
		Node("Name", bar, typeof(Text));
		Node("Avatar", bar, typeof(Image));
		Node("Add", bar, typeof(Image), typeof(Button));
		Node("Added", bar, typeof(Image), typeof(Button));
		friends.GetComponent<FriendsList>().bar = Prefab("FbGame/FriendBar", bar);

		Wake(camera, overlay, options, map, boxes, background, block, rivalry, fbGame);
		Engine.RunFrame();
		return rivalry.GetComponent<RivalryController>();
	}

	/// <summary>The quick game lobby canvas and its player banner, as their prefabs hold them.</summary>
	static void QuickGamePrefabs()
	{
		var banner = Node("QuickGameLobbyPlayer", null);
		Node("NameBar", banner, typeof(Image));
		Node("Name", banner, typeof(Text));
		Node("PlayerHead", banner, typeof(Image));
		banner.AddComponent<QuickGameAvatarSetup>();
		Prefab("QuickGame/QuickGameLobbyPlayer", banner);
		var canvas = Node("QuickGameCanvas", null, typeof(CanvasGroup));
		Node("Players", canvas, typeof(GridLayoutGroup));
		Wired(Node("ActionText", canvas, typeof(QuickGameActionText)));
		for (int i = 1; i <= 3; i++)
		{
			var miniature = Node("QuickGameHillMiniature" + i, canvas);
			Node("HillMiniature", miniature, typeof(Image));
			Node("HillMiniatureStyle", miniature, typeof(Image));
			Node("HillName", miniature, typeof(Text));
			miniature.AddComponent<HillMiniatureLottery>();
		}
		Wired(canvas.AddComponent<QuickGameCanvasAnimator>().gameObject);
		canvas.AddComponent<FastGameController>();
		Prefab("QuickGame/QuickGameCanvas", canvas);
	}

	/// <summary>The friends-game list element and its player picture, as their prefabs hold them.</summary>
	static void FriendsGamePrefabs()
	{
		var picture = Node("FbGamePlayerImage", null, typeof(Image));
		Node("Frame", picture, typeof(Image));
		Prefab("FbGame/FbGamePlayerImage", picture);
		var element = Node("FbGameElement", null);
		foreach (var part in new[] { "CurrentHillText", "TimePanelText", "InfoPanelText" }) Node("FbGameElement_" + part, element, typeof(Text));
		foreach (var part in new[] { "TopPart", "MiddlePart", "TimePanel", "InfoPanel", "JumpButton", "FinishedButton", "JumpQuicklyButton" })
			Node("FbGameElement_" + part, element, typeof(Image));
		element.transform.Find("FbGameElement_TopPart").GetComponent<Image>().sprite = Resources.Load<Sprite>("facebook_list_top");
		Node("FbGameElement_Players", element);
		Node("FbGameElement_DisqualificationPanel", element).SetActive(false);
		element.AddComponent<FbGameElementController>();
		Prefab("FbGame/FbGameElement", element);
		SummaryPrefabs();
		Wake(Node("SummaryMainMenu", null, typeof(SummaryMainMenuController)));
	}

	/// <summary>Runs until the friends-game list asks the server again and shows the reply.</summary>
	void NextListPoll()
	{
		int polls = server.Count("GetFriendsAllRoomsData");
		Until(() => server.Count("GetFriendsAllRoomsData") > polls, 1000);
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
			var row = Node(name, null, type);
			foreach (var part in new[] { "Name", "Score", "MasterText", "Position" }) Node(part, row, typeof(Text));
			foreach (var part in new[] { "PanelImage", "RankIcon", "MasterIcon", "Head" }) Node(part, row, typeof(Image));
			Prefab("BestPlayersRanking/" + name, row);
		}
		var panel = Node("BestPlayersRankingsPanel", null, typeof(Canvas), typeof(CanvasGroup), typeof(ConnectionProblemManager));
		Node("AvatarCamera", panel, typeof(Camera));
		Node("RankingSpineCharacter", panel, typeof(Spine.Unity.SkeletonAnimation), typeof(SpineAttachmentController));
		var bookmarks = Node("Bookmarks", panel, typeof(HorizontalLayoutGroup));
		foreach (var name in new[] { "GlobalsBookmark", "FriendsBookmark" })
			Node("Text", Node(name, bookmarks, typeof(Image), typeof(HorizontalLayoutGroup), typeof(AdaptiveTopButton)), typeof(Text));
		Node("Content", Node("GlobalRankingGrid", panel, typeof(BestPlayersRankingController)));
		var friends = Node("FriendsRankingGrid", panel, typeof(Image), typeof(Mask), typeof(FriendsPlayersRankingController));
		Node("Content", friends);
		Node("NoFriendsText", friends).SetActive(false);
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
		var badge = Node("FriendsRecordNotification_Up", null, typeof(FriendsRecordNotificationPanelOffset), typeof(FriendsRecordNotificationAnimator));
		var initializer = badge.AddComponent<FriendsRecordNotificationInitializer>();
		Node("Panel", badge);
		initializer.friendName = Node("FriendName", badge, typeof(Text)).GetComponent<Text>();
		initializer.friendPhoto = Node("FriendPhoto", badge, typeof(Image)).GetComponent<Image>();
		Prefab("FriendsRecordNotification/FriendsRecordNotification_Up", badge);
		var region = Node("Region_1", null);
		var levels = Node("Levels", region);
		for (int i = 0; i < 9; i++)
			Node("Level" + i, levels, typeof(Button), typeof(MapLevelButton), typeof(FriendsRecordNotification)).GetComponent<MapLevelButton>().idSkoczni = (i % 8).ToString();
		Node("FriendsRecordNotifications", region);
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
		Prefab("LoadingIndicator", Node("LoadingIndicator", null, typeof(LoadingIndicatorController)));
		foreach (var (state, script) in StateButtons)
		{
			var button = Node("OnlineTournamentStateButton_" + state, null, typeof(Image));
			Node("Button", button, typeof(Image), typeof(Button));
			button.AddComponent(script);
			Prefab("OnlineTournaments/StateButtons/OnlineTournamentStateButton_" + state, Wired(button));
		}
		var panel = Node("OnlineTournamentGridPanel", null, typeof(Image));
		Node("Button", Node("RankingButtonPanel", panel), typeof(Image), typeof(Button));
		Node("Button", Node("InfoButtonPanel", panel), typeof(Image), typeof(Button));
		Node("TournamentName", panel, typeof(Text));
		Node("StateButtonOrigin", panel);
		Node("Trophy", panel, typeof(TrophyImageController));
		panel.AddComponent<OnlineTournamentGridPanel>();
		Prefab("OnlineTournaments/OnlineTournamentGridPanel", panel);
		var canvas = Node("OnlineTournamentCanvas", null, typeof(CanvasGroup), typeof(ConnectionProblemManager), typeof(OnlineTournamentRanking));
		Node("GridContent", canvas);
		Node("GridLobbyContent", canvas);
		canvas.AddComponent<OnlineTournamentCanvasController>();
		canvas.AddComponent<OnlineTournamentsServerCommunication>();
		Prefab("OnlineTournaments/OnlineTournamentCanvas", canvas);
		Wake(Node("MoneyAndPointsUpdater", null, typeof(MoneyAndPointsUpdater)));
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
		var part = Node(name, parent, components);
		Node("Text", part, typeof(Text));
		return Wired(part);
	}

	/// <summary>The shop pop-up with its coins, skills and VIP tabs, as its prefab holds it.</summary>
	static void ShopPrefab()
	{
		var shop = Node("NewIAPpanel", null, typeof(CanvasGroup), typeof(Canvas), typeof(CanvasPanelAnimation));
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
		var loading = Node("LoadingCanvas", null, typeof(Animator));
		Node("BlockingInputPanel", loading);
		loading.AddComponent<LoadingCanvasController>().animator = loading.GetComponent<Animator>();
		var hud = Node("HUD", null);
		At(hud, "FirstPlace", typeof(Animator));
		At(hud, "FirstPlace/RightPanel/Text", typeof(Text));
		At(hud, "ResetButton", typeof(Button));
		var hillBar = At(hud, "HillNameBar");
		var trigger = hillBar.AddComponent<ResetHillBarTrigger>();
		SetField(trigger, "hillNameText", At(hillBar, "Name", typeof(Text)).GetComponent<Text>());
		SetField(trigger, "kPointText", At(hillBar, "K", typeof(Text)).GetComponent<Text>());
		At(hud, "UI_LeftTimeToJump", typeof(Animator));
		At(hud, "UI_LeftTimeToJump/Text", typeof(Text));
		At(hud, "UI_EndTimeForJump", typeof(Animator));
		At(hud, "Timer", typeof(TimerMultiplayer));
		var camera = Node("Main Camera", null, typeof(Camera), typeof(CameraController));
		camera.tag = "MainCamera";
		var bench = Node("Bench", null, typeof(BenchController));
		bench.transform.position = new Vector3(-60f, 40f, 0f);
		var wind = Node("Wind", null);
		var windController = wind.AddComponent<WindController>();
		windController.windCursor = At(wind, "Cursor", typeof(Image)).GetComponent<Image>();
		windController.windSpeedText = At(wind, "Speed", typeof(Text)).GetComponent<Text>();
		var language = Node("LanguageController", null, typeof(LanguageController), typeof(LootBoxesManager));
		var room = Node("GameController", null, typeof(T));
		Wake(language, loading, hud, camera, bench, wind, room);
		Engine.RunFrames(2);
		return room.GetComponent<T>();
	}

	/// <summary>What a game room instantiates: the hill, the jumper, the overlays, the jump card and the results screen.</summary>
	static void GameRoomPrefabs()
	{
		var hill = Node("Hill", null);
		hill.AddComponent<MeshRenderer>().bounds = new Bounds(new Vector3(-50f, 20f, 0f), new Vector3(100f, 40f, 0f));
		hill.AddComponent<SkiHillController>();
		At(hill, "SkiHillEnd", typeof(SkiHillEnd));
		var slope = At(hill, "Slope", typeof(Slope));
		slope.layer = LayerMask.NameToLayer("Stok");
		slope.AddComponent<PolygonCollider2D>().points = new[]
		{
			new Vector2(0f, -3f), new Vector2(50f, -30f), new Vector2(100f, -65f), new Vector2(150f, -80f), new Vector2(150f, -200f), new Vector2(0f, -200f)
		};
		At(hill, "LandingParticleSystem_ContinuousEmission", typeof(ParticleSystem));
		Prefab("Hills/" + Globals.instance.gameInfo.hillPrefab, hill);

		var jumper = Node("Jumper", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SkeletonAnimation), typeof(SkeletonRagdoll2D), typeof(SpineAttachmentController));
		SetField(jumper.AddComponent<JumperSkisController>(), "skisContainer", ScriptableObject.CreateInstance<SkisContainer>());
		var animations = jumper.AddComponent<JumperSpineAnimationsController>();
		animations.sitIdle = "sit_idle";
		animations.downHillAnimation = "downhill";
		animations.jump = "jump";
		animations.fly_idle = "fly_idle";
		animations.landfallTelemark = "landfall_telemark";
		animations.landfallTelemarkWeak = "landfall_telemark_weak";
		animations.landfall = "landfall";
		animations.landfallWeak = "landfall_weak";
		var skis = jumper.AddComponent<SkisRotationController>();
		SetField(skis, "leftFootName", "l_foot");
		SetField(skis, "rightFootName", "r_foot");
		jumper.AddComponent<JumperRotationController>();
		jumper.AddComponent<JumperPhysicOverride>();
		jumper.AddComponent<JumperController>().boneToFollowOnRagdoll = "hip";
		jumper.AddComponent<JumperInputController>();
		At(jumper, "SkiingParticleSystem_1", typeof(ParticleSystem));
		At(jumper, "LandingParticleSystem", typeof(ParticleSystem));
		At(jumper, "Trail", typeof(JumperTrail));
		At(jumper, "GroundTrigger", typeof(JumperGroundTrigger));
		Prefab("Jumper/Jumper", jumper);

		var gameCanvas = Node("UI_GameCanvas", null);
		At(gameCanvas, "Pause", typeof(Pause));
		At(gameCanvas, "HotSeatPlayerName", typeof(Animator));
		At(gameCanvas, "HotSeatPlayerName/Name", typeof(Text));
		gameCanvas.transform.Find("HotSeatPlayerName").gameObject.SetActive(false);
		Prefab("Overlay/UI_GameCanvas", gameCanvas);
		foreach (string name in new[] { "UI_GamePausePanel", "UI_GamePausePanel2" })
		{
			var pause = Node(name, null);
			var panel = At(pause, "Panel", typeof(CanvasGroup));
			var pausePanel = panel.AddComponent<PausePanelController>();
			pausePanel.resumeButton = At(panel, "Resume", typeof(Button)).GetComponent<Button>();
			pausePanel.restartButton = At(panel, "Restart", typeof(Button)).GetComponent<Button>();
			pausePanel.exitButton = At(panel, "Exit", typeof(Button)).GetComponent<Button>();
			Prefab("Overlay/" + name, pause);
		}

		var card = Node("UI_JumpSummary", null, typeof(Canvas));
		At(card, "Panel/Exit");
		At(card, "Card", typeof(Animator));
		foreach (string group in new[] { "Group1", "Group2", "Group3" }) At(card, "Card/" + group, typeof(CanvasGroup));
		foreach (string text in new[] { "Name", "Distance1", "Distance2", "Points", "Position" }) At(card, "Card/PlayerInfo/" + text, typeof(Text));
		for (int i = 0; i < 5; i++)
		{
			var note = new GameObject("Note");
			note.transform.SetParent(At(card, "Card/UI_Notes_Group").transform, false);
			note.tag = "Note";
			At(note, "Text", typeof(Text));
			At(note, "Image_flag", typeof(Image));
		}
		At(card, "Card/UI_Notes_Group", typeof(CalculateNotes));
		At(card, "Card/Next", typeof(Button), typeof(DecideNextScreen));
		card.AddComponent<JumpSummary>();
		Prefab("UI/UI_JumpSummary", card);

		SummaryPrefabs();
	}

	/// <summary>The results screen (series summary), its rows and hill cards and its moving background, as their prefabs hold them.</summary>
	static void SummaryPrefabs()
	{
		var row = Node("Bar", null);
		foreach (string kind in new[] { "1st", "2nd", "general", "disqualification" })
			foreach (string state in new[] { "enemy_no_qualify", "enemy_qualify", "player_qualify", "player_no_qualify" })
				At(row, "BackgroundImage/" + kind + "/" + state, typeof(Image));
		foreach (string image in new[] { "MedalImage", "Head", "Bar_no_qualify_Image" }) At(row, image, typeof(Image));
		foreach (string text in new[] { "Position_Text", "PlayerName_Text", "2nd_Text", "1st_Text", "Value_Text" }) At(row, text, typeof(Text));
		row.AddComponent<SummaryScreenInGameBarNew>();
		Prefab("SeriesSummaryBar", row);

		var results = Node("UI_SeriesSummary", null, typeof(Canvas), typeof(CanvasGroup), typeof(Animator), typeof(SummaryScreenInGameGUI));
		foreach (string text in new[] { "Series", "HillName", "GameMode_Text", "HillName (1)/Text", "MultiPlayerText", "MultiPlayerTimer" }) At(results, text, typeof(Text));
		foreach (string button in new[] { "BackToMenu", "Retry_GoldButton" }) At(results, button + "/Text", typeof(Text)).transform.parent.gameObject.AddComponent<Button>();
		At(results, "Proceed/ProceedImage", typeof(Image));
		At(results, "Proceed/ProceedImage/Text", typeof(Text));
		At(results, "Proceed", typeof(Button));
		At(results, "HillImage");
		At(results, "Hill_Bg");
		At(results, "GeneralClassificationContainer/GeneralClassification/Content");
		At(results, "GeneralClassificationContainer/GeneralClassification", typeof(SummaryScreenGeneralClassificationBar));
		var content = At(results, "SeriesSummaryContainer/SeriesSummary/ViewPort/Content", typeof(VerticalLayoutGroup));
		var scroll = At(results, "SeriesSummaryContainer/SeriesSummary/ViewPort", typeof(LoopVerticalScrollRect)).GetComponent<LoopVerticalScrollRect>();
		scroll.content = (RectTransform)content.transform;
		scroll.prefab = row;
		results.AddComponent<SummaryScreenInGameFactory>();
		Prefab("UI/UI_SeriesSummary", results);

		var hillCard = Node("GeneralClassificationHillMiniature", null);
		foreach (string state in new[] { "Hill_Completed", "Hill_Current", "Hill_Next" })
			foreach (var (part, type) in new[] { ("BG_Image", typeof(Image)), ("Hill_Image", typeof(Image)), ("Hill_Text", typeof(Text)) })
				At(hillCard, state + "/" + part, type);
		At(hillCard, "Hill_Completed/Place_Text", typeof(Text));
		foreach (string ribbon in new[] { "1st_place", "2nd_place", "3rd_place", "other_place" }) At(hillCard, "Hill_Completed/Ribbons/" + ribbon);
		At(hillCard, "Hill_Current/Head", typeof(Image));
		At(hillCard, "Hill_Next/Date_Image/Date_Text", typeof(Text));
		Prefab("UI/GeneralClassificationHillMiniature", hillCard);

		var background = Node("MovingBackground", null, typeof(Canvas));
		At(background, "Background/BackgroundImage", typeof(Image));
		At(background, "Background", typeof(MainMenuBackgroundController)).GetComponent<MainMenuBackgroundController>().backgroundSprites =
			Enumerable.Range(0, 4).Select(i => new Sprite()).ToList();
		Prefab("MainMenuMovingBackground/MovingBackground", background);
	}

	/// <summary>The results screen (series summary) now shown.</summary>
	static SummaryScreenInGameController Results() => UnityEngine.Object.FindObjectOfType<SummaryScreenInGameController>();

	/// <summary>Whether the game turned the results screen's Proceed button back on (the end of a quick game).</summary>
	static bool ProceedWired() => Results() != null && Results().transform.Find("Proceed").GetComponent<Button>().enabled;

	// Hill 0: the take-off edge is at the origin; a landing at x 80 on the slope below lies 95 m from it.
	const float LandingX = 80f, LandingY = -51f;

	/// <summary>One frame with the given touches down.</summary>
	static void Touch(params TouchPhase[] phases)
	{
		Input.SetTouches(phases.Select(p => new Touch { phase = p }).ToArray());
		Engine.RunFrame();
	}

	/// <summary>Fingers down for a frame, lifted the next, then no touch.</summary>
	static void Tap(params TouchPhase[] phases)
	{
		Touch(phases);
		Touch(phases.Select(p => TouchPhase.Ended).ToArray());
		Touch();
	}

	/// <summary>Starts down the inrun, takes off near the edge, and lands 95 m down the hill (the physics' part moved by hand).</summary>
	static void Jump()
	{
		var jumper = UnityEngine.Object.FindObjectOfType<JumperController>();
		Touch();
		Tap(TouchPhase.Began);
		jumper.transform.position = new Vector3(-4f, 1f, 0f);
		Tap(TouchPhase.Began, TouchPhase.Began);
		Engine.RunSeconds(0.5f);
		jumper.transform.position = new Vector3(LandingX, LandingY + 7.6f, 0f);
		Tap(TouchPhase.Began, TouchPhase.Began);
		jumper.transform.position = new Vector3(LandingX, LandingY + 0.2f, 0f);
		Engine.RunFrames(3);
	}
}
