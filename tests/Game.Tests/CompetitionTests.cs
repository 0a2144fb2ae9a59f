/*
 * Drives whole game flows end to end on the test engine. Each test builds the scene objects and
 * prefabs a flow needs with helpers such as Inactive, At, Prefab, Wake and Create, then presses
 * the game's own buttons and animation callbacks. Afterwards it checks player data, saved files
 * and the fake server. The scene helpers are meant to run after the scene they belong to is
 * entered, so their objects land in that scene. Game and Player are read anew on each use, so they
 * always reflect the state the last step left, and most tests end by asserting that the engine
 * logged no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CompetitionTests : GameTest
{
	/// <summary>The pop-ups' static subscription to the loading canvas outlives the scene; each test starts and ends without it.</summary>
	public CompetitionTests()
	{
		LoadingCanvasController.OnLoadingAnimationEnd = null;
	}

	public override void Dispose()
	{
		LoadingCanvasController.OnLoadingAnimationEnd = null;
		base.Dispose();
	}

	// ---- the objects the scenes and prefabs hold ----

	static void EnterScene(string name)
	{
		// The scene is made active before anything is created so new objects belong to it. Its
		// loading canvas is then woken, which is how the pop-up flow later finds a running
		// LoadingCanvasController in MainMenu.
		SceneManager.SetActive(name);
		Wake(LoadingCanvas().gameObject);
	}

	/// <summary>
	/// Read on every access rather than cached, so after a new GameInfo is assigned or Engine.Reset
	/// runs these return the current objects.
	/// </summary>
	static GameInfo Game => Globals.instance.gameInfo;
	static PlayerDataNew Player => Object.FindObjectOfType<UserPreferences>().playerData;

	// ---- GameRoom ----

	/// <summary>The GameRoom scene: the prefabs it instantiates (with the waiting overlay), its objects and its controller.</summary>
	static void GameRoom()
	{
		EnterScene("GameRoom");
		GameRoomPrefabs();
		// The waiting overlay is only registered as a prefab for the room to instantiate;
		// WaitForOthers finds it only when the room has actually shown one.
		Prefab("UI/UI_Waiting_For_Others", Inactive("UI_Waiting_For_Others", typeof(Animator), typeof(WaitingForOtherPlayers)));
		// GameController is created inactive and woken together with the camera, bench, wind and
		// HUD, so all of them exist when it starts.
		Wake(MainCamera(), Bench(), Wind(), Hud(), Inactive("GameController", typeof(GameController)));
		// Two frames let the room finish starting, because callers read Game.roundType and jump
		// right after this returns.
		Engine.RunFrames(2);
	}

	/// <summary>
	/// Looked up on each use because the summary screen only exists after a round has ended.
	/// </summary>
	static SummaryScreenInGameController Results => Object.FindObjectOfType<SummaryScreenInGameController>();

	static Button ResultsButton(string name) => Results.transform.Find(name).GetComponent<Button>();

	/// <summary>
	/// The human jumps the distance, the jump card's enter animation plays, its Next button is pressed, and the waiting
	/// overlay, if one shows, leads on to the round's results.
	/// </summary>
	static void PlayJump(float distance)
	{
		Jump(distance);
		// The jump card is searched for only after Jump, since it appears once the jump is done.
		var card = Object.FindObjectOfType<JumpSummary>();
		card.GetComponentInChildren<Animator>().Play("Enter");
		card.GetComponentInChildren<DecideNextScreen>().GetComponent<Button>().onClick.Invoke();
		WaitForOthers();
	}

	/// <summary>The waiting overlay, if one shows, ends with the animation event that shows the round's results.</summary>
	static void WaitForOthers()
	{
		// One frame lets an overlay appear; if none is found, the method returns without running
		// further frames.
		Engine.RunFrame();
		var waiting = Object.FindObjectOfType<WaitingForOtherPlayers>();
		if (waiting != null)
		{
			// The two fade-out events are called in the order the overlay's animation raises them,
			// and the frame after them lets the results screen come up.
			waiting.EndOfFadeOut();
			waiting.EndOfFadeOut2();
			Engine.RunFrame();
		}
	}

	/// <summary>One hill won with the same jump in every round: eliminations (career and cups), series 1, series 2.</summary>
	static void PlayHill(float distance)
	{
		// Only the eliminations round adds a jump before series 1. The last jump of series 2 is
		// left without pressing a button, so the caller chooses between Proceed and BackToMenu.
		if (Game.roundType == RoundType.ELIMINATIONS)
		{
			PlayJump(distance);
			ResultsButton("Proceed").onClick.Invoke();
		}
		PlayJump(distance);
		ResultsButton("Proceed").onClick.Invoke();
		PlayJump(distance);
	}

	// ---- MainMenu ----

	/// <summary>MainMenu's cup grid (TournamentsController and its prefabs); a click on a cup opens its ranking.</summary>
	static TournamentsPlayerOrder OpenCup(int cup)
	{
		// The map canvas is woken first; the cup grid and ranking are built inside MainMenu's
		// state from here on.
		Wake(Inactive("UI_Canvas_Map", typeof(Canvas)));
		var panel = Inactive("TournamentObject", typeof(TournamentsPanelController));
		foreach (string text in new[] { "Unlocked/TournamentLabel", "Locked/TournamentLabelLocked", "Locked/LevelToUnlockText", "Locked/LockedText",
			"Gold/TournamentLabelGold", "Gold/TrophyText" })
			At(panel, text, typeof(Text));
		foreach (string image in new[] { "Unlocked/MiddleImageUnlocked", "Unlocked/TrophySlot_1", "Unlocked/TrophySlot_2", "Unlocked/TrophySlot_3",
			"Locked/MiddleImageLocked", "Gold/MiddleImageGold", "Gold/TrophyImage" })
			At(panel, image, typeof(Image));
		// All three panel variants start inactive, leaving it to TournamentsPanelController to
		// switch on the one that matches the cup's state.
		foreach (string variant in new[] { "Unlocked", "Locked", "Gold" })
			At(panel, variant).SetActive(false);
		At(panel, "ClickablePanel", typeof(Button));
		Prefab("Tournaments/TournamentObject", panel);

		// The plain ranking row and the player's own row share the same children, so one loop
		// builds both prefabs.
		foreach (string bar in new[] { "UI_TournamentRankingBar", "UI_TournamentRankingBar_Player" })
		{
			var row = Inactive(bar);
			foreach (string text in new[] { "PlayerName", "PlayerPosition", "PlayerPoints" })
				At(row, text, typeof(Text));
			At(row, "HeadImage", typeof(Image));
			Prefab("Tournaments/" + bar, row);
		}
		var ranking = Inactive("UI_TournamentsRanking", typeof(Animator));
		foreach (string text in new[] { "TournamentName", "HillNumber", "ProceedButton/ProceedButtonText" })
			At(ranking, text, typeof(Text));
		At(ranking, "StartAgainButton");
		// TournamentsPlayerOrder sits on Viewport/Content, and that is the component OpenCup
		// returns.
		At(ranking, "Viewport/Content", typeof(ContentSizeFitter), typeof(TournamentsPlayerOrder));
		Prefab("Tournaments/UI_TournamentsRanking", ranking);

		// The grid starts empty; the controller fills it with one TournamentObject per cup, and
		// the cup test checks there are three.
		var grid = new GameObject("TournamentsGrid");
		Create<TournamentsController>().tournamentsGrid = grid.transform;
		Engine.RunFrame();
		// cup is a child index into the filled grid. The click instantiates the ranking prefab,
		// and the second frame lets it fill before the lookup below.
		grid.transform.GetChild(cup).GetComponent<TournamentsPanelController>().OnTournamentPanelClick();
		Engine.RunFrame();
		return Object.FindObjectOfType<TournamentsPlayerOrder>();
	}

	/// <summary>
	/// The search starts at the ranking's root, so it reaches labels outside Viewport/Content such
	/// as HillNumber.
	/// </summary>
	static string CupText(string name) => Object.FindObjectOfType<TournamentsPlayerOrder>().transform.root.Find(name).GetComponent<Text>().text;

	static TournamentsData SavedCups()
	{
		// Reads the cup state the game saved to tournaments.dat under the persistent data path
		// with BinaryFormatter. The file is opened read-only and closed by the using block.
		using (var file = File.OpenRead(Application.persistentDataPath + "/tournaments.dat"))
			return (TournamentsData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(file);
	}

	/// <summary>Rivalry's hot-seat panel as UI/UI_HotSeat holds it, with the menu canvases it looks up and its hill prefabs.</summary>
	static HotSeatController HotSeatPanel()
	{
		Wake(Inactive("UI_Canvas_Overlay", typeof(Animator), typeof(Canvas)), Inactive("UI_Rivalry", typeof(Canvas)));
		var chooser = Inactive("UI_HotSeat_Choose_Hill", typeof(Canvas), typeof(Animator));
		At(chooser, "bg_blue/ScrollViewHotSeatChooseHill/Viewport/Content", typeof(ContentSizeFitter));
		HillChooserPrefabs();

		var panel = Inactive("UI_HotSeat", typeof(Canvas), typeof(Animator));
		// Creates the clicked markers for Button2 through Button8, one for each selectable player
		// count from 2 to 8.
		for (int i = 2; i <= 8; i++)
			At(panel, "Players/Button" + i + "/clicked");
		// Seven hill slots, indices 0 to 6. The hot-seat test deletes slots 2 to 6 and keeps two
		// hills.
		for (int slot = 0; slot < 7; slot++)
		{
			At(panel, "Slots/UI_Hill_Miniature_" + slot, typeof(Animator));
			At(panel, "Slots/UI_Hill_Miniature_" + slot + "/Image", typeof(Image));
			At(panel, "Slots/UI_Hill_Miniature_" + slot + "/Image/HillName", typeof(Text));
			At(panel, "Slots/UI_Hill_Miniature_" + slot + "/Image/HillKPoint", typeof(Text));
		}
		At(panel, "Buttons/ButtonStart", typeof(Button), typeof(ChangeSceneScript));
		var controller = panel.AddComponent<HotSeatController>();
		Wake(chooser, panel);
		var start = panel.transform.Find("Buttons/ButtonStart").gameObject;
		// UnityEvent invokes listeners in the order they were added, so onClickStart fills
		// GameInfo before ChangeScene asks for GameRoom.
		start.GetComponent<Button>().onClick.AddListener(controller.onClickStart);
		start.GetComponent<Button>().onClick.AddListener(() => start.GetComponent<ChangeSceneScript>().ChangeScene("GameRoom"));
		controller.init();
		Engine.RunFrame();
		return controller;
	}

	/// <summary>The career map's hill panel, showing the hill.</summary>
	static HillInfo HillPanel(string hill)
	{
		var panel = Inactive("HillInfo", typeof(Animator), typeof(HillInfo));
		At(panel, "HillBg", typeof(Image));
		foreach (string text in new[] { "Name", "ConstructionPoint", "LocalValue", "WorldValue", "WorldPlayerName", "FriendRecordDistance" })
			At(panel, text, typeof(Text));
		foreach (string image in new[] { "SkiImage", "MedalImage" })
			At(panel, image, typeof(Image));
		foreach (string dots in new[] { "GlobalRecord", "FriendsRecord" })
			At(panel, dots, typeof(Animator));
		Wake(panel);
		// The hill is given by its id string, such as "0" or "1".
		panel.GetComponent<HillInfo>().ShowInfo(hill, false, MEDAL_TYPE.NONE);
		return panel.GetComponent<HillInfo>();
	}

	/// <summary>
	/// Finds the named Text anywhere under the component through FindDeepChild and returns its
	/// text. It serves panels and scenes alike.
	/// </summary>
	static string Label(Component panel, string name) => panel.transform.FindDeepChild(name).GetComponent<Text>().text;

	/// <summary>GameRoom's record-beaten scene with its animation scene and the world-record canvas it instantiates.</summary>
	static RecordBeatenSceneController RecordBeatenScene()
	{
		var owners = Inactive("RecordAnimationScene");
		foreach (string owner in new[] { "PreviousRecordOwner", "NewRecordOwner" })
			At(owners, owner, typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation));
		Prefab("RecordAnimationScene", owners);
		var canvas = Inactive("GlobalRecordCanvas", typeof(Canvas));
		foreach (string text in new[] { "HillName", "PreviousRecordOwnerName", "PreviousRecordOwnerDistance", "NewRecordOwnerName", "NewRecordOwnerDistance" })
			At(canvas, text, typeof(Text));
		foreach (string image in new[] { "PreviousRecordOwnerAvatar", "NewRecordOwnerAvatar" })
			At(canvas, image, typeof(Image));
		At(canvas, "ContinueButton", typeof(Button));
		Prefab("GlobalRecordCanvas", canvas);

		// The controller gets the camera and both prefabs through its fields, and the scene is
		// woken only after they are set.
		var scene = Inactive("RecordBeatenScene", typeof(RecordBeatenSceneController));
		var controller = scene.GetComponent<RecordBeatenSceneController>();
		controller.mainCamera = Camera.main;
		controller.animationScenePrefab = owners;
		controller.globalRecordBeatenCanvas = canvas;
		Wake(scene);
		return controller;
	}

	// ---- PrizeScene and the menu's pop-ups ----

	/// <summary>PrizeScene's podium, prize grid and rank bar, with the tile prefabs it holds.</summary>
	static PrizeSceneController PrizeScene()
	{
		EnterScene("PrizeScene");
		Create<Camera>("Main Camera");
		var scene = Inactive("PrizeScene", typeof(ItemTypeTile), typeof(ChestTypeTile));
		foreach (string backdrop in new[] { "Background_Bot", "Background_Top", "BG_Podium" })
			At(scene, backdrop, typeof(SpriteRenderer));
		// Each of the seven podium figures gets the same idle and hurray animation names on its
		// PrizeSpine.
		foreach (string figure in new[] { "Player1", "Player1 (1)", "Player2", "Player2 (1)", "Player3", "Player3 (1)", "PlayerLooser" })
		{
			var spine = At(scene, "Podium/" + figure, typeof(Spine.Unity.SkeletonAnimation), typeof(SpineAttachmentController), typeof(PrizeSpine)).GetComponent<PrizeSpine>();
			spine.idle = "idle";
			spine.hurray = "hurray";
		}
		At(scene, "RankInfoBar/RankInfoBar_Image", typeof(Image));
		At(scene, "RankInfoBar/RankInfoBar_Image/RankImage", typeof(Image));
		At(scene, "RankInfoBar/RankInfoBar_Image/RankText", typeof(Text));
		foreach (string text in new[] { "PlayerName_Text", "PlayerPlace_Text" })
			At(scene, text, typeof(Text));
		At(scene, "other_place");
		At(scene, "Next_Button");
		// The prize grid is four cells wide.
		At<UIBiasGrid>(scene, "Panel_Prizes_Image/Grid").horizontalCells = 4;
		At(scene, "Panel_Prizes_Image/Grid/slot_1/Frame");
		var tiles = scene.GetComponent<ItemTypeTile>();
		// Every tile kind shares one empty sprite, because the checks here read texts and not
		// images.
		tiles.tileNormal = tiles.tileElite = tiles.tileMoney = tiles.tileDiamonds = tiles.tileXP = new Sprite();
		scene.GetComponent<ChestTypeTile>().chestTile = new Sprite();
		// Two tile prefabs are built: one with an ItemCount text and one with the image only. Each
		// is assigned to its ItemTypeTile field.
		foreach (bool withText in new[] { true, false })
		{
			var tile = Inactive(withText ? "TileWithText" : "TileNoText", typeof(Image));
			At(tile, "ItemImage", typeof(Image));
			if (withText)
				At(tile, "ItemCount", typeof(Text));
			Prefab(tile.name, tile);
			if (withText)
				tiles.TileWithText = tile;
			else
				tiles.TileNoText = tile;
		}
		// The controller is added last, after its children and tile prefabs exist. The frame after
		// waking lets it fill the podium and prize grid; the prize test then finds prizeDataDTO
		// cleared.
		scene.AddComponent<PrizeSceneController>();
		Wake(scene);
		Engine.RunFrame();
		return scene.GetComponent<PrizeSceneController>();
	}

	/// <summary>The menu's pop-up prefabs: rate app, new rank, new level, ranked unlocked.</summary>
	static void PopUpPrefabs()
	{
		Prefab("UI/UI_RateApp", Inactive("UI_RateApp", typeof(CanvasGroup), typeof(RateAppController)));
		var rank = Inactive("NewRankPopUp", typeof(Animator));
		foreach (string image in new[] { "RankImage", "RankImageShadow" })
			At(rank, image, typeof(Image));
		foreach (string text in new[] { "NewRankName", "NewRankText" })
			At(rank, text, typeof(Text));
		At(rank, "SpineRankUp", typeof(Spine.Unity.SkeletonGraphic));
		At(rank, "Glow", typeof(CanvasGroup), typeof(Image));
		rank.AddComponent<NewRankPopUp>();
		Prefab("UI/NewRankPopUp", rank);
		var level = Inactive("UI_PrizesLevelPanel", typeof(Animator));
		At(level, "CircleShine_SpineAnimation", typeof(Spine.Unity.SkeletonGraphic));
		// The four Text children are created in the same order as the field names below. Zip pairs
		// them by position: Big with bigLevelText, Small with smallLevelText, Gems with
		// gemsPrizeText and Coins with coinsPrizeText.
		var levelTexts = new[] { "Big", "Small", "Gems", "Coins" }.Select(t => At<Text>(level, t)).ToArray();
		var levelPopUp = level.AddComponent<NewLevelPopUp>();
		foreach (var (field, text) in new[] { "bigLevelText", "smallLevelText", "gemsPrizeText", "coinsPrizeText" }.Zip(levelTexts))
			Set(levelPopUp, field, text);
		Prefab("UI/UI_PrizesLevelPanel", level);
		Prefab("UI/RankedUnlockedCanvas", Inactive("RankedUnlockedCanvas", typeof(Animator), typeof(RankedUnlockedPopUpController)));
	}

	// ---- skills and equipment ----

	/// <summary>A development panel prefab (skills or equipment) with one bar for a jumper statistic, and the bar's prefabs.</summary>
	static void UpgradePanel(string path, Type panelType, string bar, string field, InfoAboutBarData.BarType type)
	{
		// The bar type picks the prefab names. SKILL gives UI_Bar_Skill_Button and
		// UI_Bar_Point_Skill, and EQUIPMENT gives the Equipment forms.
		string kind = type == InfoAboutBarData.BarType.SKILL ? "Skill" : "Equipment";
		var button = Inactive("UI_Bar_" + kind + "_Button", typeof(Button));
		At(button, "Price", typeof(Text));
		Prefab("UI/UI_Bar_" + kind + "_Button", button);
		var point = Inactive("UI_Bar_Point_" + kind, typeof(UIBarPoint));
		point.GetComponent<UIBarPoint>().shineImage = At<Image>(point, "Shine");
		Prefab("UI/UI_Bar_Point_" + kind, point);

		var panel = Inactive(path, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasPanelAnimation));
		panel.GetComponent<CanvasPanelAnimation>().content = (RectTransform)At(panel, "Content").transform;
		At(panel, "Content/" + bar + "/" + bar + "_RightPart");
		At(panel, "Content/" + bar + "/" + bar + "_MiddlePart");
		// The bar reads its prices from the UpgradePrices file, in the skill or equipment section.
		// fieldName names the jumper statistic the bar raises, such as jumpLevel.
		var data = At(panel, "Content/" + bar, typeof(InfoAboutBarData)).GetComponent<InfoAboutBarData>();
		data.fieldName = field;
		data.barType = type;
		data.fileName = "UpgradePrices";
		data.sectionToRead = type == InfoAboutBarData.BarType.SKILL ? "skill" : "equipment";
		panel.AddComponent(panelType);
		Prefab(path, panel);
	}

	/// <summary>
	/// The bar's button sits under its RightPart, and the button's child Text shows the current
	/// price.
	/// </summary>
	static Button BarButton(string bar) => GameObject.Find(bar + "_RightPart").GetComponentInChildren<Button>();

	// ---- jobs ----

	[Fact]
	public void CareerHillWinPaysLevelsUpUnlocksNextHillAndAsksForPrizes()
	{
		Utilities();
		EnterScene("MainMenu");
		// Setting 60 experience before the hill makes the win cross one level: afterwards the
		// jumper is at level 2 with 15 left.
		Player.jumperData.currentExp = 60;
		HillPanel("0").OnPlayButtonClick();

		Assert.Equal(GameType.SINGLEPLAYER, Game.gameType);
		Assert.Equal("GameRoom", AskedScene());
		GameRoom();
		// The balance is read after the room starts, so the later check counts only what the hill
		// pays.
		int money = Player.money;

		PlayHill(150);
		Assert.Equal(RoundType.END_GAME, Game.roundType);
		Assert.Equal(1, Game.getHumanData().position);

		ResultsButton("Proceed").onClick.Invoke();
		Assert.Equal("PrizeScene", AskedScene());
		Assert.Equal(2, Player.jumperData.characterLevel);
		Assert.Equal(15, Player.jumperData.currentExp);
		Assert.Equal(money + 120 + 100, Player.money);
		Assert.Equal(1, Player.unlockedLevels.GetBestRankingPosition("0"));
		Assert.Equal(2, Player.levelsUnlocked);
		// A fresh HillsManager re-reads the unlocked levels, showing that hill 1 opens once hill 0
		// is won.
		var hills = new HillsManager();
		hills.CheckUnlockedLevels();
		Assert.False(hills.GetHill(1).isLocked);
		Assert.Single(Player.lootBoxesInInventory.lootBoxes);
		Assert.Equal(1, Globals.instance.prizeDataDTO.localPlayerPosition);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CupIsPlayedOverTwoHillsAcrossARestartAndPaysTheWinner()
	{
		// The path is kept so Engine.Reset restarts on the same persistent files; that is how the
		// cup's progress survives the restart.
		string dataPath = Application.persistentDataPath;
		Utilities();
		EnterScene("MainMenu");
		var cup = OpenCup(0);
		Assert.Equal(3, GameObject.Find("TournamentsGrid").transform.childCount);
		Assert.Equal("1 / 2", CupText("HillNumber"));
		cup.onClickStart();
		Assert.Equal("GameRoom", AskedScene());
		GameRoom();
		PlayHill(150);
		// BackToMenu after the first hill leaves the cup half played and saved.
		ResultsButton("BackToMenu").onClick.Invoke();
		Assert.Equal("MainMenu", AskedScene());
		// The saved cup points at its second hill and holds a 75-player classification, in which
		// the human (unique_id 0) has 100 points.
		TourData saved = SavedCups().tournaments[0];
		Assert.Equal(1, saved.currentHill);
		Assert.Equal(100f, saved.classification.Single(p => p.unique_id == 0).score);
		Assert.Equal(75, saved.classification.Count);

		Engine.Reset(dataPath);
		Utilities();
		EnterScene("MainMenu");
		cup = OpenCup(0);
		Assert.Equal("2 / 2", CupText("HillNumber"));
		int money = Player.money, exp = Player.jumperData.currentExp;
		cup.onClickStart();
		Assert.Equal("GameRoom", AskedScene());
		GameRoom();
		// The cup's second hill has id "8".
		Assert.Equal("8", Game.hillId);
		PlayHill(150);
		// After the hill's last jump, two Proceed presses lead on to PrizeScene.
		ResultsButton("Proceed").onClick.Invoke();
		ResultsButton("Proceed").onClick.Invoke();

		Assert.Equal("PrizeScene", AskedScene());
		// The winner is the human, with 200 points, which is 100 for each of the two hills.
		PlayerScore winner = Game.getGlobalData()[0];
		Assert.Equal(0, winner.unique_id);
		Assert.Equal(200f, winner.score);
		// The expected money and experience start from values read just before the second hill, so
		// they hold whatever the first run left.
		Assert.Equal(money + 500 + 100 + 125, Player.money);
		Assert.Equal(3, Player.jumperData.characterLevel);
		Assert.Equal(exp + 300 - 100 - 150, Player.jumperData.currentExp);
		saved = SavedCups().tournaments[0];
		// A won cup is saved as reset: one win counted, back to hill 0 and an empty
		// classification.
		Assert.Equal(1, saved.timesWon);
		Assert.Equal(0, saved.currentHill);
		Assert.Empty(saved.classification);
		Assert.Equal(LootBoxType.EPIC, Globals.instance.prizeDataDTO.prizesLootBoxes.Single().lootBoxType);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HotSeatRotatesThreePlayersOverTwoChosenHillsAndKeepsWinnersAndClassification()
	{
		Utilities();
		EnterScene("MainMenu");
		// Ranking first on hill 0 is what lets hill 1 be chosen; the loop below asserts that its
		// button is interactable.
		Player.unlockedLevels.SetBestRankingPosition("0", 1);
		var hotSeat = HotSeatPanel();
		hotSeat.setPlayersNumber(3);
		// Random hills fill all seven slots, and deleting slots 2 to 6 leaves two.
		hotSeat.onClickRandomHills();
		for (int slot = 2; slot < 7; slot++)
			hotSeat.onClickDeleteButton(slot);
		// The chooser's hill buttons sit in the Grid of the content's first child and are named by
		// hill id.
		Transform hills = GameObject.Find("UI_HotSeat_Choose_Hill").transform.Find("bg_blue/ScrollViewHotSeatChooseHill/Viewport/Content").GetChild(0).Find("Grid");
		// Slot 0 gets hill "1" and slot 1 gets hill "0", which is why hillsId is expected in the
		// order "1", "0".
		foreach (var (slot, hill) in new[] { (0, "1"), (1, "0") })
		{
			hotSeat.showChooseHillPanel(slot);
			Button button = hills.Find(hill).GetComponent<Button>();
			Assert.True(button.interactable);
			button.onClick.Invoke();
		}
		GameObject.Find("ButtonStart").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(GameType.HOTSEAT, Game.gameType);
		Assert.Equal(new[] { "1", "0" }, Game.hillsId);
		Assert.Equal("GameRoom", AskedScene());

		// Each row holds one hill's distances indexed by unique_id. On the first hill id 2 jumps
		// farthest, and on the second id 0 does.
		var distances = new[] { new[] { 100f, 110f, 120f }, new[] { 100f, 80f, 90f } };
		foreach (float[] hill in distances)
		{
			GameRoom();
			foreach (RoundType series in new[] { RoundType.SERIES1, RoundType.SERIES2 })
			{
				Assert.Equal(series, Game.roundType);
				// The turn order may differ from one series to the next, so it is checked as a
				// permutation of 0 to 2. Each turn must then belong to the human who is next in
				// it.
				var turns = Game.humanPlayersOrder.ToList();
				Assert.Equal(new[] { 0, 1, 2 }, turns.OrderBy(id => id));
				for (int turn = 0; turn < 3; turn++)
				{
					Assert.Equal(turns[turn], Game.getHumanData().unique_id);
					PlayJump(hill[turns[turn]]);
				}
				ResultsButton("Proceed").onClick.Invoke();
			}
			ResultsButton("Proceed").onClick.Invoke();
			// After the first hill the room loads again for the second, and after the second the
			// flow returns to MainMenu.
			Assert.Equal(hill == distances[0] ? "GameRoom" : "MainMenu", AskedScene());
		}

		Assert.Equal(new[] { "Player 3", "Player 1" }, Game.playersWinHill.Select(w => w.name));
		Assert.Equal(new[] { "Player 3:180", "Player 1:160", "Player 2:140" }, Game.getGlobalData().Select(p => p.playerName + ":" + p.score));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WorldRecordsAreFetchedBeatenShownAndUploaded()
	{
		Utilities();
		EnterScene("MainMenu");
		// The local player and a second user both exist on the fake server. The other user holds
		// 95 on hills 0 and 1, while the local 130 on hill 1 exists only on the device.
		Player.userId = "555";
		Player.playerName = "ME";
		server.AddUser("555", "ME");
		var other = server.AddUser("777", "OTHER");
		other.HillRecords[0] = 95f;
		other.HillRecords[1] = 95f;
		Singleton<RecordsManagerNew>.instance.setNewLocalRecord("1", 130f);
		Globals.instance.ServerLoggedIn = true;

		var panel = HillPanel("1");
		// Opening hill 1's panel while logged in uploads the local 130 with hill_id 1.
		RunUntil(() => server.Count("SaveHillRecord") == 1);
		Assert.Contains("\"hill_id\":1", server.Requests.Single(r => r.Path == "SaveHillRecord").Body);
		Assert.Equal(130f, server.GetUser("555").HillRecords[1]);
		Assert.Equal("95 m", Label(panel, "WorldValue"));
		Assert.Equal("OTHER - ", Label(panel, "WorldPlayerName"));

		HillPanel("0").OnPlayButtonClick();
		// Playing hill 0 fetches its world record, 95, from the other user.
		RunUntil(() => Singleton<RecordsManagerNew>.instance.getRecord("0").worldRecord == 95f);
		Assert.Equal("GameRoom", AskedScene());
		GameRoom();
		var recordScene = RecordBeatenScene();

		// 94 falls short of 95 in eliminations. 120 in series 1 beats it, so the record-beaten
		// scene shows and the round stays SERIES1 until Continue is pressed.
		PlayJump(94);
		ResultsButton("Proceed").onClick.Invoke();
		PlayJump(120);
		Assert.Equal("120 m", Label(recordScene, "NewRecordOwnerDistance"));
		Assert.Equal("95 m", Label(recordScene, "PreviousRecordOwnerDistance"));
		Assert.Equal(RoundType.SERIES1, Game.roundType);
		recordScene.transform.FindDeepChild("ContinueButton").GetComponent<Button>().onClick.Invoke();
		WaitForOthers();
		Assert.Equal(RoundType.SERIES2, Game.roundType);

		RunUntil(() => server.GetUser("555").HillRecords.ContainsKey(0));
		Assert.Equal(120f, server.GetUser("555").HillRecords[0]);
		// RecordsManager.dat holds Base64 text that DES.DecryptFromBase64 turns back into the JSON
		// of RecordsDataNew.
		var saved = JsonUtility.FromJson<RecordsDataNew>(DES.DecryptFromBase64(File.ReadAllText(Application.persistentDataPath + "/RecordsManager.dat"), "KEY_HERE"));
		Assert.Equal(120f, saved.records.Single(r => r.hillId == "0").localRecord);
		// Two uploads in all: hill 1 from the panel and hill 0 after the record jump.
		Assert.Equal(2, server.Count("SaveHillRecord"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PrizeSceneShowsTheWinThenTheMenuOpensItsPopUpsOneByOne()
	{
		// Rank ranges are served as 50, 100, 200 and 300; with 120 ranked points the new-rank
		// pop-up shows Bronze II.
		server.RanksRange = new System.Collections.Generic.List<int> { 50, 100, 200, 300 };
		Utilities();
		Player.playerName = "ME";
		Player.rankedPoints = 120;
		Player.jumperData.characterLevel = 5;
		Player.jumperData.currentExp = 250;
		// One experience point at level 5 with 250 stored gives level 6, which the new-level
		// pop-up shows as "6".
		Globals.instance.playerExpInfo.addExp(1);
		// These two flags, together with the level gained, queue the rate-app, new-rank and
		// new-level pop-ups.
		Globals.instance.showRateAppPanel = true;
		Globals.instance.RankUp = true;
		Globals.instance.gameInfo = new GameInfo(GameType.SINGLEPLAYER, new[] { "0" }.ToList(), new[] { "ME" }.ToList());
		// The podium is ordered ME, BOT A, BOT B, with positions 1 to 3.
		var podium = new[] { "ME", "BOT A", "BOT B" }.Select((name, i) => new PlayerScore(name) { position = i + 1 }).ToList();
		// The prize grid shows these as "120", "55" and "1" for the single common loot box.
		Globals.instance.prizeDataDTO = new PrizeDataDTO(podium, "ME", "background_1",
			new[] { new PrizeTypeItem(ItemType.MONEY, 120, true), new PrizeTypeItem(ItemType.XP, 55, true) }.ToList(),
			new[] { new PrizeTypeLootBox(LootBoxType.COMMON, true) }.ToList());

		var prizes = PrizeScene();
		Assert.Equal("ME", Label(prizes, "PlayerName_Text"));
		Assert.StartsWith("1", Label(prizes, "PlayerPlace_Text"));
		Assert.False(prizes.transform.FindDeepChild("other_place").gameObject.activeSelf);
		Transform grid = prizes.transform.FindDeepChild("Grid");
		Assert.Equal(new[] { "120", "55", "1" }, Enumerable.Range(0, 3).Select(i => grid.GetChild(i).GetComponentInChildren<Text>().text));
		Assert.Equal(1, Player.chestsButtonNotifications);
		Assert.Null(Globals.instance.prizeDataDTO);
		prizes.StartCoroutine(prizes.ShowPrizes());
		Engine.RunSeconds(3);

		// The end-of-game summary is built only now. LoadMainMenu fills it from the same prizes,
		// giving "1st", "120" and "55".
		var summary = Inactive("EndOfGame");
		foreach (string text in new[] { "Text_YourPlace", "Text_PlaceNumber", "CountMoney", "CountExp" })
			At(summary, text, typeof(Text));
		At(summary, "Next_End_Game", typeof(Button));
		summary.AddComponent<LoadMainMenu>();
		Wake(summary);
		Engine.RunFrame();
		Assert.Equal(new[] { "1st", "120", "55" }, new[] { "Text_PlaceNumber", "CountMoney", "CountExp" }.Select(t => Label(summary.transform, t)));

		prizes.OnClickNext();
		Assert.Equal("MainMenu", AskedScene());
		EnterScene("MainMenu");
		PopUpPrefabs();
		// The pop-up controller shows one pop-up at a time. Each is closed through its own end
		// callback, and one frame later the next one appears: rate app, new rank, new level, then
		// ranked unlocked. After that the queue is empty.
		Create<PlayerProgressPopUpsController>();
		Engine.RunFrame();
		Object.FindObjectOfType<LoadingCanvasController>().OnAnimationSlideOutEnd();
		Engine.RunFrame();
		Object.FindObjectOfType<RateAppController>().OnBackButtonClick();
		Engine.RunSeconds(1);
		Assert.Null(Object.FindObjectOfType<RateAppController>());
		Assert.Equal("Bronze II", Label(Object.FindObjectOfType<NewRankPopUp>(), "NewRankName"));
		Object.FindObjectOfType<NewRankPopUp>().OnPanelDisappear();
		Engine.RunFrame();
		Assert.Equal("6", Label(Object.FindObjectOfType<NewLevelPopUp>(), "Big"));
		Object.FindObjectOfType<NewLevelPopUp>().EndAnimation();
		Engine.RunFrame();
		Object.FindObjectOfType<RankedUnlockedPopUpController>().OnPanelFadeOutCompleted();
		Engine.RunFrame();
		Assert.Null(Object.FindObjectOfType<RankedUnlockedPopUpController>());
		Assert.Empty(Object.FindObjectOfType<PlayerProgressPopUpsController>().popUpsInitialization);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RankRangesAndPointsComeFromTheServerAndTheRangesAreCached()
	{
		string dataPath = Application.persistentDataPath;
		server.AddUser("555", "ME").RankPoints = 250;
		// Builds the persistent objects the way the loading scene does, with the server user
		// holding 250 rank points.
		LoadingScene.BuildPersistent();
		Player.userId = "555";
		Engine.RunFrame();
		// Waits for both the points download and the cached RankedData.txt, the file the second
		// run relies on.
		RunUntil(() => Player.rankedPoints == 250 && File.Exists(dataPath + "/RankedData.txt"));
		RankedDataController ranks = Globals.instance.rankedDataController;
		RunUntil(() => ranks.GetCurrentRank(250) == 2);
		Assert.True(Globals.instance.RankUp);
		Assert.Equal("Bronze II", ranks.GetCurrentRankName());
		Assert.Equal("rank_bronze_2", ranks.GetRankIcon(false).name);
		Assert.Equal("rank_bronze_2_small", ranks.GetRankIcon(true).name);

		Engine.Reset(dataPath);
		// The host mapping is cleared before the restart, so the second run's rank name is checked
		// against what the first run saved.
		UnityEngine.Networking.HostMapping.Clear();
		Utilities();
		Engine.RunFrames(10);
		Assert.Equal(250, Player.rankedPoints);
		Assert.Equal("Bronze II", Globals.instance.rankedDataController.GetCurrentRankName());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PointsAndCoinsRaiseJumperStatisticsThatTheJumpUses()
	{
		Utilities();
		EnterScene("MainMenu");
		// With 500 coins, the skis cost 100 and then 200, leaving 400 after one purchase.
		Player.money = 500;
		UpgradePanel("PlayerDevelopement/UI_SkillsPanel", typeof(UISkillsPanel), "JumpBar", "jumpLevel", InfoAboutBarData.BarType.SKILL);
		UpgradePanel("PlayerDevelopement/UI_EquipmentPanel", typeof(UIEquipmentPanel), "SkisBar", "skiesLevel", InfoAboutBarData.BarType.EQUIPMENT);
		UISkillsPanel.ShowPanel();
		UIEquipmentPanel.ShowPanel();
		Engine.RunSeconds(1);
		Assert.Equal("100", BarButton("SkisBar").GetComponentInChildren<Text>().text);

		// The jump bar spends the jumper's one unused point and the skis bar spends coins; one
		// second lets both bars update.
		BarButton("JumpBar").onClick.Invoke();
		BarButton("SkisBar").onClick.Invoke();
		Engine.RunSeconds(1);

		Assert.Equal(1, Player.jumperData.jumpLevel);
		Assert.Equal(0, Player.jumperData.unusedPoints);
		Assert.Equal(1, Player.jumperData.skiesLevel);
		Assert.Equal(400, Player.money);
		Assert.Equal("200", BarButton("SkisBar").GetComponentInChildren<Text>().text);
		// Each bought level adds one point object under the bar's MiddlePart.
		Assert.Equal(1, GameObject.Find("SkisBar_MiddlePart").transform.childCount);
		Assert.Equal(1, Saved().jumperData.skiesLevel);

		var jumper = Inactive("Jumper", typeof(Rigidbody2D), typeof(JumperPhysicOverride), typeof(JumperController));
		Create<CameraController>();
		Wake(jumper);
		// A new jumper reads the raised statistics from the saved preferences, and the physics
		// scale is compared to 3 decimals.
		jumper.GetComponent<JumperController>().SetJumperStatisticsFromUserPreferences();
		Assert.Equal(0.91f, jumper.GetComponent<JumperPhysicOverride>().physicsScale, 3);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- rules ----

	[Fact]
	public void EliminationsKeepFiftyAndFirstSeriesThirty()
	{
		Utilities();
		// A fresh single-hill GameInfo starts the room without the menu, in the eliminations
		// round.
		Globals.instance.gameInfo = new GameInfo(GameType.SINGLEPLAYER, new[] { "0" }.ToList(), new[] { "ME" }.ToList());
		GameRoom();

		// A 10 m jump in eliminations leaves the human out of the 50 to 52 survivors, and the
		// retry button reloads only GameRoom.
		PlayJump(10);
		Assert.InRange(Game.PlayersCount(), 50, 52);
		Assert.Null(Game.getHumanData());
		Assert.True(ResultsButton("Retry_GoldButton").gameObject.activeSelf);
		ResultsButton("Retry_GoldButton").onClick.Invoke();
		Engine.RunFrame();
		Assert.Equal("GameRoom", SceneManager.history.Single());

		GameRoom();
		// The retried room starts again with 75 players. 150 m gets the human through
		// eliminations, and 10 m in series 1 leaves them out of the 30 to 32 who go on.
		Assert.Equal(75, Game.PlayersCount());
		PlayJump(150);
		ResultsButton("Proceed").onClick.Invoke();
		PlayJump(10);
		Assert.InRange(Game.PlayersCount(), 30, 32);
		Assert.Null(Game.getHumanData());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ExperiencePastTwoLevelsRaisesBothAndKeepsTheRest()
	{
		Utilities();
		Player.jumperData.currentExp = 200;
		int money = Player.money;

		// 200 stored plus one point crosses two levels at once: both levels are counted, 50
		// experience remains and three unused points are granted.
		Globals.instance.playerExpInfo.addExp(1, true);

		Assert.Equal(3, Player.jumperData.characterLevel);
		Assert.Equal(50, Player.jumperData.currentExp);
		Assert.Equal(3, Player.jumperData.unusedPoints);
		Assert.Equal(2, Globals.instance.playerExpInfo.levelGained);
		Assert.Equal(money + 120 + 100 + 125, Player.money);

		// Experience without a placing (an online tournament's) pays the level's coins too.
		money = Player.money;
		// AddClearExp raises the level from 3 to 4 and pays 150 coins.
		Globals.instance.playerExpInfo.AddClearExp(150);
		Assert.Equal(4, Player.jumperData.characterLevel);
		Assert.Equal(money + 150, Player.money);
	}
}
