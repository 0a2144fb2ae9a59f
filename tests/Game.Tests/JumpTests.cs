using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The jumping jobs: the objects the GameRoom, training and tutorial scenes and the hill, jumper and summary prefabs
/// hold are built here; the jump is driven by touches as far as the plain physics allows, the test then moves the
/// jumper where the flight would carry it, and the game's own landing, scoring and summary run.
/// </summary>
public class JumpTests : GameTest
{
	[Fact]
	public void JumpRoundLandsAndSummarizesPointsAndPosition()
	{
		var globals = GameRoom();
		var jumper = Object.FindObjectOfType<JumperController>();

		TakeOff(-6f);
		Land();

		var summary = Object.FindObjectOfType<JumpSummary>();
		var info = Info();
		Assert.Equal(LandType.Telemark, jumper.landType);
		Assert.Equal("ANN", info[0].text);
		// Eliminations show the jump in the second distance field (the first holds the cleared first-series distance).
		Assert.Equal("95 m", info[2].text);
		// A take-off 2 m before the edge has strength 0.5, worth no take-off points: the judges score flight and telemark.
		Assert.Equal(0.5f, jumper.jumpStrength);
		Assert.All(Notes(), n => Assert.InRange(n, 9f, 13f));
		Assert.Equal(70f + MiddleThree(Notes()), summary.totalPoints);
		Assert.Equal(summary.totalPoints.ToString("F1"), info[3].text);
		int better = globals.gameInfo.getScore().Count(p => p is BotScore && p.score > summary.totalPoints);
		Assert.Equal((better + 1).ToString(), info[4].text);
		Assert.Equal(95f, UserPreferences.userPreferences.playerData.jumperData.travelDistance);
		// The take-off and landing ratings: their bands rise red, orange, yellow, green, and so do their sentences.
		var takeOff = Object.FindObjectOfType<JumpQualityController>();
		var landing = Object.FindObjectOfType<LandingQualityController>();
		string[] Sentences() => new Component[] { takeOff, landing }.Select(r => r.GetComponentInChildren<Text>(true).text).ToArray();
		Assert.Equal(new[] { "Too early!", "Excellent jump!" }, Sentences());
		takeOff.PlayQualityAnimation(0.8f, 1);
		landing.PlayQualityAnimation(0.4f);
		Assert.Equal(new[] { "Average jump", "Average jump" }, Sentences());
		takeOff.PlayQualityAnimation(0.9f, 1);
		landing.PlayQualityAnimation(0.2f);
		Assert.Equal(new[] { "Good jump", "Good jump" }, Sentences());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FallOnTheSlopeGetsNoLandingNotes()
	{
		var globals = GameRoom();
		var jumper = Object.FindObjectOfType<JumperController>();

		TakeOff();
		jumper.transform.position = LandingPoint(95f);
		jumper.GetComponentInChildren<JumperGroundTrigger>().SendMessage("OnTriggerEnter2D", Object.FindObjectOfType<PolygonCollider2D>());

		Assert.Equal(LandType.FallDown, jumper.landType);
		Assert.Equal(JumperState.OnControllLost, jumper.jumperState);
		Assert.Equal("95 m", Info()[2].text);
		// A perfect take-off (7 points) and the flight (up to 5), no landing points: every note stays below 12.5.
		Assert.Equal(1f, jumper.jumpStrength);
		Assert.All(Notes(), n => Assert.InRange(n, 8f, 12.5f));
		Assert.Equal(70f + MiddleThree(Notes()), Object.FindObjectOfType<JumpSummary>().totalPoints);
		Assert.False(globals.gameInfo.IsLastHumanJumpAccepted());
		Assert.Equal(0f, UserPreferences.userPreferences.playerData.jumperData.travelDistance);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BotsGetNamesAvatarsAndDistancesByZoneAndDifficulty()
	{
		Utilities().playerData.jumperData.head = 2;
		var game = new GameInfo(GameType.SINGLEPLAYER, new List<string> { "0" }, new List<string> { "ANN" });

		game.generateBotData();
		game.setHumanScore(88f, 100f);
		game.generateJumpForBots();

		var bots = game.getScore().OfType<BotScore>().ToList();
		// Hill 0's zones 70-78, 78-85, 85-91 and 91-100 m hold 19, 20, 20 and 15 bots.
		Assert.Equal(new[] { 19, 20, 20, 15 }, bots.GroupBy(b => b.zone.start).OrderBy(g => g.Key).Select(g => g.Count()));
		Assert.Equal(12, bots.Select(b => b.playerName).Distinct().Count());
		Assert.All(bots, b =>
		{
			Assert.Matches("^shop_helmet_[345]_(male|female)$", b.avatar);
			Assert.Equal(b.avatar.Split('_')[2], b.helmetID.ToString());
			Assert.Equal(b.avatar.EndsWith("_male") ? Globals.GENDER.MALE : Globals.GENDER.FEMALE, b.gender);
			// Level 1's first game is very easy: an 88 m jump (zone 3) scales the bots by 0.90 x global 0.90.
			Assert.InRange(b.dist1, b.zone.start * 0.81f - 0.05f, b.zone.end * 0.81f + 0.05f);
			float judges = b.score - CalculateKPoints.getKPoints(100, 90, b.dist1);
			Assert.InRange(judges, 3 * b.judges.min - 1f, 3 * b.judges.max + 1f);
		});
		Assert.Equal(1, UserPreferences.userPreferences.playerData.jumperData.difficultyLevel);
	}

	[Fact]
	public void TrainingKeepsTheWindSetAndShowsTheResultRetryAndLeave()
	{
		TrainingRoomPrefabs();
		BuildGameRoom<TrainingController, JumpSummaryTraining>("UI/UI_JumpSummaryTraining");
		var jumper = Object.FindObjectOfType<JumperController>();
		var wind = Object.FindObjectOfType<WindController>();
		var options = Object.FindObjectOfType<WindTraining>();

		GameObject.Find("TrainingOptions").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(0f, Time.timeScale);
		options.GetComponentInChildren<Slider>().value = 1.5f;
		// The arrow turned a quarter left: the wind blows straight down the hill (+x).
		GameObject.Find("WindArrow").transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		options.okButton.onClick.Invoke();
		options.OnPanelDisapeared();
		Assert.Equal(1f, Time.timeScale);

		Jump();

		Assert.Equal(1.5f, wind.windSpeed);
		Assert.Equal(1f, wind.windDirection.x, 3);
		Assert.Equal(0f, wind.windDirection.y, 3);
		var info = Info();
		Assert.Equal("95 m", info[1].text);
		// Training scores on a fixed K 200 hill of size 200: 95 m is 120 - 105 x 1.2 = -6 K-points.
		float points = Mathf.Max(0f, -6f + MiddleThree(Notes()));
		Assert.Equal(points.ToString("F1"), info[3].text);

		var summary = Object.FindObjectOfType<JumpSummaryTraining>();
		FindButton(summary, "Retry").onClick.Invoke();
		Engine.RunSeconds(1.5f);
		Assert.False(summary.GetComponent<Canvas>().enabled);
		Assert.Equal(JumperState.OnStartBeam, jumper.jumperState);
		Assert.Equal(Object.FindObjectOfType<BenchController>().transform.position, jumper.transform.position);

		FindButton(summary, "LeaveTraining").onClick.Invoke();
		Assert.Equal("MainMenu", AskedScene());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TutorialWaitsForEachStepAndSummarizesTheJump()
	{
		Utilities();
		var tutorialController = Inactive("TutorialController");
		var tutorial = tutorialController.AddComponent<TutorialController>();
		tutorial.onRoadTutorial = At<RectTransform>(tutorialController, "OnRoad");
		tutorial.onAirTutorial = At<RectTransform>(tutorialController, "OnAir");
		tutorial.onLandingTutorial = At<RectTransform>(tutorialController, "OnLanding");
		foreach (var hint in new[] { tutorial.onRoadTutorial, tutorial.onAirTutorial, tutorial.onLandingTutorial }) hint.gameObject.AddComponent<Animator>();
		var jumperObject = Jumper<TutorialJumperController>();
		Set(jumperObject.GetComponent<JumperController>(), "onLeaveBenchInitialVelocity", 5f);
		Wake(MainCamera(), Bench(), Wind(), Hill("Hill"), Summary<JumpSummaryTutorial>("UI_JumpSummaryTutorial"), jumperObject, tutorialController);
		Engine.RunFrames(2);
		var jumper = jumperObject.GetComponent<TutorialJumperController>();

		// The inrun carries the jumper to the ideal take-off point, where it is stopped and the take-off hint shows.
		Touch();
		Tap(TouchPhase.Began);
		Engine.RunFrame();
		jumper.transform.position = new Vector3(-4f, 1f, 0f);
		Engine.RunFrame();
		Assert.True(tutorial.onRoadTutorial.GetComponent<Animator>().GetBool("EnterAnimation"));
		Assert.Equal(0f, jumper.getVelocity().x);
		Tap(TouchPhase.Began, TouchPhase.Began);
		Assert.Equal(JumperState.OnAir, jumper.jumperState);
		Assert.Equal(1f, jumper.jumpStrength);

		// In the air the jumper waits until it is tilted 30 degrees by a finger moving up.
		Engine.RunSeconds(1.6f);
		Assert.True(tutorial.onAirTutorial.GetComponent<Animator>().GetBool("EnterAnimation"));
		for (int y = 0; y <= 300; y += 20)
		{
			Input.SetTouches(new Touch { phase = y == 0 ? TouchPhase.Began : TouchPhase.Moved, position = new Vector2(0f, y) });
			Engine.RunFrame();
		}
		Touch();
		Assert.True(tutorial.onAirTutorial.GetComponent<Animator>().GetBool("ExitAnimation"));

		// Near the slope it waits again for the landing press: two metres up is a plain landing.
		jumper.transform.position = LandingPoint(95f) + new Vector3(0f, 1.8f, 0f);
		Engine.RunFrame();
		Assert.True(tutorial.onLandingTutorial.GetComponent<Animator>().GetBool("EnterAnimation"));
		Tap(TouchPhase.Began, TouchPhase.Began);
		jumper.transform.position = LandingPoint(95f);
		Engine.RunFrames(3);
		RideToCrowd();

		Assert.Equal(LandType.Landfall, jumper.landType);
		var info = Info();
		Assert.Equal("95 m", info[1].text);
		Assert.Equal(Mathf.Max(0f, -6f + MiddleThree(Notes())).ToString("F1"), info[3].text);
		FindButton(Object.FindObjectOfType<JumpSummaryTutorial>(), "LeaveTraining").onClick.Invoke();
		Engine.RunFrame();
		Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.history.Last());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PauseStopsTimeAndAudioThenResumesRestartsAndExits()
	{
		var globals = GameRoom();
		var jumper = Object.FindObjectOfType<JumperController>();
		Object.FindObjectOfType<LoadingCanvasController>().OnAnimationSlideOutEnd();
		Assert.True(AudioController.instance.IsPlaying("wind"));

		Object.FindObjectOfType<Pause>().DoPause();
		var pausePanel = Object.FindObjectOfType<PausePanelController>();
		Assert.Equal(0f, Time.timeScale);
		Assert.False(AudioController.instance.IsPlaying("wind"));
		Assert.True(pausePanel.transform.parent.gameObject.activeSelf);
		Assert.False(jumper.enabled);

		pausePanel.resumeButton.onClick.Invoke();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(AudioController.instance.IsPlaying("wind"));
		Assert.False(pausePanel.transform.parent.gameObject.activeSelf);
		Assert.True(jumper.enabled);

		Object.FindObjectOfType<Pause>().DoPause();
		pausePanel.restartButton.onClick.Invoke();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, globals.gameInfo.PlayersCount());
		Assert.Equal("GameRoom", AskedScene());

		// The room asked again starts the reset game: the bots are generated anew.
		GameRoom(globals);
		Assert.Equal(75, globals.gameInfo.PlayersCount());
		Object.FindObjectOfType<LoadingCanvasController>().OnAnimationSlideOutEnd();
		Object.FindObjectOfType<Pause>().DoPause();
		Object.FindObjectOfType<PausePanelController>().exitButton.onClick.Invoke();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("MainMenu", AskedScene());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void KPointPointsBelowAtAndAboveK()
	{
		// Normal hill (size 100, K 90): 60 points at K, 2.0 a metre.
		Assert.Equal(40f, CalculateKPoints.getKPoints(100, 90, 80f));
		Assert.Equal(60f, CalculateKPoints.getKPoints(100, 90, 90f));
		Assert.Equal(71f, CalculateKPoints.getKPoints(100, 90, 95.5f));
		// Mammoth hill (size 240, K 200): 120 points at K, 1.2 a metre.
		Assert.Equal(108f, CalculateKPoints.getKPoints(240, 200, 190f));
		Assert.Equal(120f, CalculateKPoints.getKPoints(240, 200, 200f));
		Assert.Equal(132.6f, CalculateKPoints.getKPoints(240, 200, 210.5f));
	}

	[Fact]
	public void JudgesNotesDropTheHighestAndLowest()
	{
		var holder = Inactive("Notes");
		var notes = NotesGroup(holder);
		holder.SetActive(true);

		for (int i = 0; i < 10; i++)
		{
			float total = notes.calculateNotes(1f, 0f, LandType.Telemark);
			notes.showNotes();
			float[] shown = Notes();
			Assert.Equal(MiddleThree(shown), total);
			// 20 raw points (7 take-off, 5 flight, 8 telemark) times each judge's 0.88 to 1.02, in half points, at most 20.
			Assert.All(shown, n => Assert.True(n >= 17.5f && n <= 20f && n * 2 == Mathf.Round(n * 2)));
		}
	}

	// ---------- driving the jump ----------

	/// <summary>Globals with a single-player game on hill 0 (as the hill's play button sets it), then the GameRoom.</summary>
	static Globals GameRoom(Globals globals = null)
	{
		if (globals == null)
		{
			Utilities();
			globals = Globals.instance;
			globals.gameInfo = new GameInfo(GameType.SINGLEPLAYER, new List<string> { "0" }, new List<string> { "ANN" });
		}
		UnityEngine.SceneManagement.SceneManager.SetActive("GameRoom");
		BuildGameRoom<GameController, JumpSummary>("UI/UI_JumpSummary");
		return globals;
	}

	static Button FindButton(Component root, string name) => root.transform.FindDeepChildAsGameObject(name).GetComponent<Button>();

	static Text[] Info() => GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();

	static float[] Notes() => GameObject.FindGameObjectsWithTag("Note")
		.Select(n => float.Parse(n.GetComponentInChildren<Text>().text, CultureInfo.InvariantCulture)).ToArray();

	static float MiddleThree(float[] notes) => notes.Sum() - notes.Max() - notes.Min();

	/// <summary>Globals with hill 0 chosen, then the training room's own prefabs: its options button and wind panel.</summary>
	static void TrainingRoomPrefabs()
	{
		Utilities();
		Globals.instance.gameInfo = new GameInfo(GameType.SINGLEPLAYER, new List<string> { "0" }, new List<string> { "ANN" });
		UnityEngine.SceneManagement.SceneManager.SetActive("TrainingScene");

		Prefab("Overlay/UI_TrainingOptionsButton", Inactive("UI_TrainingOptionsButton", typeof(Button)));

		var options = Inactive("UI_TrainingOptions", typeof(Animator));
		var windTraining = options.AddComponent<WindTraining>();
		windTraining.okButton = At<Button>(options, "Ok");
		windTraining.closeButton = At<Button>(options, "Close");
		At(options, "Slider", typeof(Slider));
		At(options, "WindArrow");
		Prefab("Overlay/UI_TrainingOptions", options);
	}

	// ---------- the objects scenes and prefabs hold ----------

	/// <summary>The GameRoom (or training room): its prefabs, then its objects woken together with the controller last.</summary>
	static TController BuildGameRoom<TController, TSummary>(string summaryPath)
		where TController : GameController where TSummary : JumpSummary
	{
		string hillPrefab = Globals.instance.gameInfo.hillPrefab;
		Prefab("Hills/" + hillPrefab, Hill(hillPrefab));
		Prefab("Jumper/Jumper", Jumper<JumperController>());
		OverlayPrefabs("UI_GamePausePanel");
		Prefab("UI/UI_SeriesSummary", Inactive("UI_SeriesSummary", typeof(Canvas)));
		Prefab(summaryPath, Summary<TSummary>(summaryPath.Substring(3)));

		var room = Inactive("GameController");
		var controller = room.AddComponent<TController>();
		Wake(MainCamera(), Bench(), Wind(), LoadingCanvas().gameObject, Hud(), room);
		Engine.RunFrames(2);
		return controller;
	}

	/// <summary>A summary card: blocking panel, animated card with three groups, player info texts, five judges' notes, buttons.</summary>
	static GameObject Summary<T>(string name) where T : JumpSummary
	{
		var summary = Inactive(name, typeof(Canvas));
		At(summary, "Panel");
		var card = At(summary, "Card", typeof(Animator));
		for (int i = 0; i < 3; i++) At(card, "Group" + i, typeof(CanvasGroup));
		foreach (var text in new[] { "Name", "Distance1", "Distance2", "Points", "Position" }) At(card, "PlayerInfo/" + text, typeof(Text));
		NotesGroup(card);
		At(card, "Retry", typeof(Button));
		At(card, "LeaveTraining", typeof(Button));
		summary.AddComponent<T>();
		return summary;
	}
}
