/*
 * Exercises the account flow of the game from end to end, against a test server and an engine that
 * steps frames. Each test builds players, scene objects or server state and then triggers game
 * code: login, the version gate, the profile scene, saving, the server clock or the new-season
 * pop-up. It then runs frames until a condition holds and checks the player data, the saved copy
 * and the server's request counters. Engine.Reset followed by Utilities() stands for a fresh
 * device or a restart. Within each test, order matters: objects are created and woken, and a frame
 * is run before any button is pressed.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 2-7: login merge, version gate, profile setup, profile persistence, server clock, new-season reward.</summary>
public class AccountTests : GameTest
{
	/// <summary>
	/// Keeps only the login answer, which stays null until OnLoginResponse runs, so the test sets
	/// it back to null before each LoginUser and waits for it to become non-null.
	/// </summary>
	class Responses : IServerResponse
	{
		public LOGIN_RESPONSE? login;
		public void OnLoginResponse(LOGIN_RESPONSE response) => login = response;
		public void OnRegisterResponse(REGISTER_RESPONSE response) { }
		public void OnUsernameChangeResponse(NEW_USERNAME_RESPONSE response) { }
	}

	/// <summary>
	/// Sums every amount the timer hands out, so totals can be compared before and after a run of
	/// frames or a pause.
	/// </summary>
	class Listener : ITimeElapsed
	{
		public double seconds;
		public void TimeElapsed(double s) => seconds += s;
	}

	[Fact]
	public void LoginMergeAdoptsNewerProfileKeepsFlagsRaisesRecordsAndWipesForNewSeason()
	{
		// User 42 is the player under test; user 7 holds a record of 140 on hill 1, which should
		// come back after login as the world record and its holder.
		server.AddUser("42", "ANNA");
		server.AddUser("7", "RIVAL").HillRecords[1] = 140f;

		// First device: the logged-in player reaches level 5 and jumps records that go to the server.
		var first = Utilities();
		first.playerData.userId = "42";
		// Logged in before saving so that the saves reach the server; the wait expects one
		// preferences save and two hill records, one per setNewLocalRecord.
		Globals.instance.ServerLoggedIn = true;
		first.playerData.jumperData.characterLevel = 5;
		first.playerData.money = 999;
		RecordsManagerNew.instance.setNewLocalRecord("0", 120f);
		RecordsManagerNew.instance.setNewLocalRecord("2", 90f);
		first.Save(true);
		RunUntil(() => server.Count("SaveUserPreferences") == 1 && server.Count("SaveHillRecord") == 2);

		// Second device: a level 1 profile with bought flags and a better record on hill 0 logs in.
		Engine.Reset();
		// After the reset, this device's profile has level 1 and the bought flags. Login should
		// take level 5 and money 999 from the server, keep the flags, and keep 150 on hill 0
		// because it beats the 120 that was sent.
		var local = Utilities();
		local.playerData.userId = "42";
		local.playerData.adsDisabled_IAP = true;
		local.playerData.lord = true;
		local.playerData.allLevelsUnlocked_IAP = true;
		RecordsManagerNew.instance.setNewLocalRecord("0", 150f);
		var communication = Create<ServerCommunication>();
		var responses = new Responses();
		communication.serverResponse = responses;
		// A frame is run so that the new component has started before LoginUser is called.
		Engine.RunFrame();

		communication.LoginUser();
		RunUntil(() => responses.login != null);

		Assert.Equal(LOGIN_RESPONSE.SUCCESS, responses.login);
		var player = UserPreferences.userPreferences.playerData;
		Assert.Equal(5, player.jumperData.characterLevel);
		Assert.Equal(999, player.money);
		Assert.True(player.adsDisabled_IAP);
		Assert.True(player.lord);
		Assert.True(player.allLevelsUnlocked_IAP);
		// Having the lord flag, the merged profile is also expected to own the lord skin set.
		Assert.True(player.purchaseItemsData.IsSkinSetPurchased(SkinsManager.instance.GetLordSet().id));
		// Checked on Saved() as well as in memory, so the merged level must have been written.
		Assert.Equal(5, Saved().jumperData.characterLevel);
		var records = RecordsManagerNew.instance;
		Assert.Equal(150f, records.getRecord("0").localRecord);
		Assert.Equal(90f, records.getRecord("2").localRecord);
		// This device never played hill 1; its world record and holder come only from the server.
		Assert.Equal(140f, records.getRecord("1").worldRecord);
		Assert.Equal("RIVAL", records.getRecord("1").worldRecordName);

		// The local profile saved later than the server's, at the same level: it is kept as it is.
		player.money = 5;
		// A saveDate one day ahead makes the local profile the newer one; Assert.Same then shows
		// that the object was not replaced, and money stays 5 instead of the server's 999.
		player.saveDate = DateTime.Now.AddDays(1).ToString();
		responses.login = null;
		communication.LoginUser();
		RunUntil(() => responses.login != null);
		Assert.Same(player, UserPreferences.userPreferences.playerData);
		Assert.Equal(5, player.money);
		Assert.True(player.allLevelsUnlocked_IAP);

		// A new season on the server: local records wiped, the season pop-up due, the wipe reported.
		server.GetUser("42").NewSeason = true;
		responses.login = null;
		communication.LoginUser();
		// The wait needs the wipe report as well as the answer, so the asserts below see both.
		RunUntil(() => responses.login != null && server.Count("WipeoutDataForNewSeasonSucess") == 1);

		Assert.Equal(LOGIN_RESPONSE.SUCCESS, responses.login);
		// Every local record drops to 0, while the world record of 140 on hill 1 is untouched.
		Assert.All(records.GetRecordsList(), r => Assert.Equal(0f, r.localRecord));
		Assert.Equal(140f, records.getRecord("1").worldRecord);
		Assert.False(UserPreferences.userPreferences.playerData.newSeasonInfoShown);
		// After the report, the server's NewSeason flag reads false.
		Assert.False(server.GetUser("42").NewSeason);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Runs the version gate of the first scene against the given server version; true if the update pop-up is up.</summary>
	bool VersionGate(string serverVersion, bool serverUp = true)
	{
		// Resetting on every call gives each run an empty SceneManager.history, which is why the
		// later asserts expect exactly one LoadingScene entry.
		Engine.Reset();
		// The app is 1.2.9, so 1.3.0 on the server is newer and must bring up the pop-up, while an
		// equal 1.2.9 must not.
		Application.version = "1.2.9";
		// With the host mapping cleared the server cannot be reached, which stands for being
		// offline.
		if (!serverUp) UnityEngine.Networking.HostMapping.Clear();
		server.AndroidVersion = serverVersion;
		// Registered under its resource path, inactive, so that the gate can load it like the real
		// pop-up.
		Prefab("NewVersionPopUp/NewVersionCanvas", Inactive("NewVersionPopUp/NewVersionCanvas", typeof(NewVersionCanvasController), typeof(CanvasGroup)));
		Create<NewVersionCheckBeforeLogin>();

		Engine.RunUntil(() => SceneManager.history.Count > 0 || UnityEngine.Object.FindObjectOfType<NewVersionCanvasController>() != null, 600);
		// Extra frames after the wait, so the pop-up check runs only once the gate has settled
		// either way.
		Engine.RunFrames(30);
		return UnityEngine.Object.FindObjectOfType<NewVersionCanvasController>() != null;
	}

	[Fact]
	public void VersionGateShowsUpdatePopUpForNewerVersionElseGoesToLoadingScene()
	{
		Assert.True(VersionGate("1.3.0"));
		Assert.Empty(SceneManager.history);
		Assert.Equal(1, server.Count("VersionTest.php"));
		// Losing and regaining focus while the pop-up is up must repeat the check: a second
		// VersionTest.php request.
		Engine.FocusApp(false);
		Engine.FocusApp(true);
		RunUntil(() => server.Count("VersionTest.php") == 2);

		Assert.False(VersionGate("1.2.9"));
		Assert.Equal(new[] { "LoadingScene" }, SceneManager.history);

		// An unreachable server does not block the player: the gate goes on to LoadingScene even
		// though 2.0.0 would be newer.
		Assert.False(VersionGate("2.0.0", serverUp: false));
		Assert.Equal(new[] { "LoadingScene" }, SceneManager.history);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>SelectAvatarAndNicknameScene's objects (Utilities and AudioController come from LoadingScene), woken together.</summary>
	static PickAvatarAndNicknameSceneController ProfileScene()
	{
		SceneManager.SetActive("SelectAvatarAndNicknameScene");
		// Every child and component is added under an inactive root before Wake, so each one's
		// start-up code can find the others.
		var root = Inactive("Scene");
		At(root, "LanguageController", typeof(LanguageController));
		At(root, "MaleCharacter", typeof(PickCharacterController));
		At(root, "FemaleCharacter", typeof(PickCharacterController));
		At(root, "NicknameInputField", typeof(InputField));
		At(root, "NicknameMessageBoxText", typeof(Text));
		At(root, "BlockInputPanel", typeof(Image));
		var canvas = At(root, "LoadingCanvas");
		At(canvas, "BlockingInputPanel");
		canvas.AddComponent<LoadingCanvasController>().animator = canvas.AddComponent<Animator>();
		var controllerObject = At(root, "PickAvatarAndNicknameSceneController", typeof(ServerCommunication), typeof(ValidateNickname));
		var controller = controllerObject.AddComponent<PickAvatarAndNicknameSceneController>();
		controller.pickAvatarAnimator = controllerObject.AddComponent<Animator>();
		Wake(root);
		// One frame after waking lets start-up code run before the test clicks anything.
		Engine.RunFrame();
		return controller;
	}

	/// <summary>The player taps the nickname field, types and leaves it.</summary>
	static void Type(PickAvatarAndNicknameSceneController scene, string nickname)
	{
		scene.OnInputFieldPointerClick();
		GameObject.Find("NicknameInputField").GetComponent<InputField>().text = nickname;
		scene.OnInputEnd();
	}

	/// <summary>
	/// Empty while the nickname is fine, so a wait for it to change shows that the scene has
	/// answered.
	/// </summary>
	static string Message => GameObject.Find("NicknameMessageBoxText").GetComponent<Text>().text;

	[Fact]
	public void ProfileSetupRegistersFreeNicknameThenRenames()
	{
		// User 9 already owns the nickname that the second attempt upper-cases to; the bad-word
		// list set below rejects any name containing it.
		server.AddUser("9", "BOBBY");
		var preferences = Utilities();
		preferences.playerData.userId = "42";
		preferences.playerData.gameRuns = 1;
		var scene = ProfileScene();

		scene.OnFemaleCharacterClick();
		server.BadWords = new System.Collections.Generic.List<string> { "ugly" };
		Type(scene, "uglyduck");
		// Both refused attempts must leave the player logged out, with no user 42 created on the
		// server.
		scene.OnReadyButtonClick();
		RunUntil(() => Message != "");
		Assert.Equal("This nickname is not allowed", Message);
		Type(scene, "bobby");
		scene.OnReadyButtonClick();
		RunUntil(() => Message != "This nickname is not allowed");
		Assert.Equal("This nickname is already taken", Message);
		Assert.False(Globals.instance.ServerLoggedIn);
		Assert.Null(server.GetUser("42"));

		Type(scene, "anna");
		scene.OnReadyButtonClick();
		// A free name registers user 42 with gender 1 for the female pick and goes on to
		// TutorialScene.
		Assert.Equal("TutorialScene", NextScene(600));
		Assert.True(Globals.instance.ServerLoggedIn);
		Assert.Equal("ANNA", server.GetUser("42").Nickname);
		Assert.Equal(1, server.GetUser("42").Gender);
		var saved = Saved();
		Assert.Equal("ANNA", saved.playerName);
		Assert.Equal(Globals.GENDER.FEMALE, saved.playerGender);
		Assert.True(saved.tutorialShown);

		// Later, from the options: the logged-in player renames and goes back to the main menu.
		scene = ProfileScene();
		Type(scene, "anna maria");
		scene.OnReadyButtonClick();
		Assert.Equal("MainMenu", NextScene(600));
		Assert.Equal("ANNA MARIA", server.GetUser("42").Nickname);
		Assert.Equal(1, server.Count("SetNewUserName"));
		Assert.Equal("ANNA MARIA", Saved().playerName);
		// Gender stays female although no character was clicked this time, so a rename keeps the
		// earlier pick.
		Assert.Equal(Globals.GENDER.FEMALE, Saved().playerGender);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NicknameRulesGiveTheLanguageFileMessages()
	{
		// The LanguageController is created first and a frame is run, so ValidateNickname's
		// messages come from the language file.
		Create<LanguageController>();
		var validate = Create<ValidateNickname>();
		Engine.RunFrame();

		Assert.Equal("Enter a nickname", validate.Validate(""));
		Assert.Equal("Invalid characters: #, $", validate.Validate("AB#C$"));
		// Four invalid characters give the general message, while the two in the line above are
		// listed by name.
		Assert.Equal("The nickname has invalid characters", validate.Validate("A#B$C%D&"));
		Assert.Equal("The nickname cannot start with a space", validate.Validate(" ANNA"));
		Assert.Equal("The nickname cannot have two spaces in a row", validate.Validate("AN  NA"));
		// 26 letters is one over the limit.
		Assert.Equal("The nickname can have at most 25 characters", validate.Validate(new string('A', 26)));
		// Five characters, no leading or doubled space, yet still too short.
		Assert.Equal("The nickname is too short", validate.Validate("A B C"));
		// An empty string means valid: accented letters, a digit, an underscore and a dot all
		// pass.
		Assert.Equal("", validate.Validate("ŁUKASZ_2.0"));
	}

	/// <summary>A pop-up prefab of the centre-panel kind, with the OK and close buttons the panels look up.</summary>
	static void PanelPrefab<T>(string path) where T : Component
	{
		var panel = Inactive(path);
		At(panel, "AcceptButton", typeof(Button));
		At(panel, "ClosePanelButton", typeof(Button));
		panel.AddComponent<T>();
		Prefab(path, panel);
	}

	/// <summary>
	/// Invokes the AcceptButton's onClick listeners directly, as a click would; this throws if no
	/// panel of that type exists.
	/// </summary>
	static void PressOk<T>() where T : Component =>
		UnityEngine.Object.FindObjectOfType<T>().transform.Find("AcceptButton").GetComponent<Button>().onClick.Invoke();

	[Fact]
	public void RegisterAndRenameServerErrorsOpenTheirPanels()
	{
		PanelPrefab<NoInternetPanelManager>("UI/UI_NoInternetPanel");
		PanelPrefab<ServerProblemPanelManager>("UI/UI_ServerProblemPanel");
		var preferences = Utilities();
		preferences.playerData.userId = "42";

		// Register without a connection: the no-internet panel, whose OK goes on without a name.
		UnityEngine.Networking.HostMapping.Clear();
		var scene = ProfileScene();
		Type(scene, "anna");
		scene.OnReadyButtonClick();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<NoInternetPanelManager>() != null);
		PressOk<NoInternetPanelManager>();
		Assert.Equal("TutorialScene", NextScene(600));
		Assert.False(Globals.instance.ServerLoggedIn);
		Assert.Equal("", preferences.playerData.playerName);

		// Rename answered with an HTTP error (an address the server does not serve): the server-problem panel.
		UnityEngine.Networking.HostMapping.Map("game-server.example", "127.0.0.1:" + server.Port + "/unknown");
		server.AddUser("42", "ANNA");
		Globals.instance.ServerLoggedIn = true;
		scene = ProfileScene();
		Type(scene, "anna maria");
		scene.OnReadyButtonClick();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ServerProblemPanelManager>() != null);
		PressOk<ServerProblemPanelManager>();
		Assert.Equal("MainMenu", NextScene(600));
		Assert.Equal("ANNA", server.GetUser("42").Nickname);

		// Rename while offline: the no-internet panel, whose OK goes back to the menu with the old name kept.
		UnityEngine.Networking.HostMapping.Clear();
		// The name is set by hand because the first part left it empty and the failed rename did
		// not change it.
		preferences.playerData.playerName = "ANNA";
		scene = ProfileScene();
		Type(scene, "anna maria");
		scene.OnReadyButtonClick();
		RunUntil(() => UnityEngine.Object.FindObjectOfType<NoInternetPanelManager>() != null);
		PressOk<NoInternetPanelManager>();
		Assert.Equal("MainMenu", NextScene(600));
		Assert.Equal("ANNA", Saved().playerName);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OldSaveIsMigratedAndSentToServerWhenLoggedIn()
	{
		// A save in the old BinaryFormatter format at the path the game reads; Utilities() is
		// expected to convert it and delete the file.
		var old = new PlayerData { playerName = "OLDIE", money = 777, userId = "42" };
		// Record 3's best ranking of 2 should reappear in unlockedLevels after the migration.
		old.recordsManager.records.Add(new Record("3") { bestRankingPosition = 2, unlockedNextLevel = true });
		using (var file = File.Create(Application.persistentDataPath + "/userPreferences.dat"))
#pragma warning disable SYSLIB0011
			new BinaryFormatter().Serialize(file, old);
#pragma warning restore SYSLIB0011
		server.AddUser("42", "OLDIE");

		var preferences = Utilities();

		Assert.False(File.Exists(Application.persistentDataPath + "/userPreferences.dat"));
		var saved = Saved();
		Assert.Equal(777, saved.money);
		Assert.Equal("OLDIE", saved.playerName);
		Assert.Equal(2, saved.unlockedLevels.GetBestRankingPosition("3"));
		// The migration alone sends nothing, because the player is not logged in yet.
		Assert.Equal(0, server.Count("SaveUserPreferences"));

		Globals.instance.ServerLoggedIn = true;
		preferences.playerData.money = 800;
		preferences.Save();
		// Two saves in a row must still give one SaveUserPreferences request; the ten frames after
		// the wait leave time for a second request to show up if one were sent.
		preferences.Save();
		RunUntil(() => server.GetUser("42").Preferences != "");
		Engine.RunFrames(10);

		// The server keeps the preferences as DES-encrypted Base64 JSON; decrypted, they carry the
		// 800 of the later save.
		Assert.Equal(800, JsonUtility.FromJson<PlayerDataNew>(DES.DecryptFromBase64(server.GetUser("42").Preferences, "DES_KEY_")).money);
		Assert.Equal(1, server.Count("SaveUserPreferences"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SaveIsReadBackAfterRestart()
	{
		var preferences = Utilities();
		preferences.playerData.playerName = "ANNA";
		preferences.playerData.playerGender = Globals.GENDER.FEMALE;
		preferences.playerData.jumperData.characterLevel = 7;
		preferences.playerData.purchaseItemsData.BuySet(5);
		preferences.Save();

		// Reset keeping the persistent data path, so Utilities() reads back the file Save() wrote,
		// as after a restart.
		Engine.Reset(Application.persistentDataPath);
		var player = Utilities().playerData;

		Assert.Equal("ANNA", player.playerName);
		Assert.Equal(Globals.GENDER.FEMALE, player.playerGender);
		Assert.Equal(7, player.jumperData.characterLevel);
		Assert.True(player.purchaseItemsData.IsSkinSetPurchased(5));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ServerClockSetsBaselineFeedsListenersEveryFrameAndCatchesUpAfterAPause()
	{
		var listener = new Listener();
		var timer = Create<GlobalTimer>();
		timer.RegisterTimer(listener);
		// The first tick needs the server baseline, so before is read only after it arrives.
		RunUntil(() => listener.seconds > 0);
		double before = listener.seconds;
		Engine.RunFrames(60);

		Assert.Equal(1, server.Count("GetServerTime"));
		// Sixty frames must add one second within 0.001, with a single GetServerTime call so far.
		Assert.Equal(1.0, listener.seconds - before, 3);
		// GetTimeZone must match the machine's UTC offset to within 5 seconds.
		Assert.InRange((timer.GetTimeZone() - (DateTime.Now - DateTime.UtcNow)).TotalSeconds, -5, 5);

		// Paused for ten minutes of the server's time: no ticks; on resume the server is asked once more and the
		// timers get the time it saw pass since the baseline.
		Engine.PauseApp(true);
		double paused = listener.seconds;
		Engine.RunFrames(60);
		Assert.Equal(paused, listener.seconds);
		// The server clock jumps 10 minutes while the app is paused; that jump is what brings the
		// running total to between 600 and 602 seconds after resume.
		server.TimeShift = TimeSpan.FromMinutes(10);
		Engine.PauseApp(false);
		RunUntil(() => listener.seconds > paused);
		Assert.Equal(2, server.Count("GetServerTime"));
		Assert.InRange(listener.seconds, 600, 602);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NewSeasonRewardIsGrantedOnceSavedAndShownOnCounters()
	{
		var preferences = Utilities();
		// Prize of 500 coins, 20 gems and 3 card sets; newSeasonInfoShown set to false makes the
		// reward due.
		Globals.instance.newSeasonsCoinsValue = 500;
		Globals.instance.newSeasonsGemsValue = 20;
		Globals.instance.newSeasonsCardSetValue = 3;
		preferences.playerData.newSeasonInfoShown = false;
		int money = preferences.playerData.money, gems = preferences.playerData.jumperData.unusedPoints;
		// A main menu with coin and gem counters, so the test can see them refreshed after the
		// reward.
		var menu = Inactive("MainMenu");
		At(menu, "Updater", typeof(MoneyAndPointsUpdater));
		var coins = At<GetMoney>(menu, "Money");
		At(menu, "Money/Text", typeof(Text));
		var points = At<GetPoints>(menu, "Points");
		At(menu, "Points/Text", typeof(Text));
		Wake(menu);
		var prefab = Inactive("UI/UI_NewSeason");
		var season = prefab.AddComponent<NewSeasonController>();
		season.CoinsPrizeValueText = At<Text>(prefab, "Coins");
		season.GemsPrizeValueText = At<Text>(prefab, "Gems");
		season.CardsPrizeValueText = At<Text>(prefab, "Cards");
		var panel = prefab.AddComponent<CanvasPanelAnimation>();
		panel.content = (RectTransform)At(prefab, "Content").transform;
		// destroyOnHide lets the test wait for the pop-up object to be gone after closing.
		panel.destroyOnHide = true;
		Prefab("UI/UI_NewSeason", prefab);

		var popUp = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/UI_NewSeason"));
		// Two frames for the pop-up to fill its texts, giving +500 for the coins.
		Engine.RunFrames(2);
		Assert.Equal("+500", popUp.transform.Find("Coins").GetComponent<Text>().text);

		popUp.GetComponent<NewSeasonController>().OnBackAction();
		RunUntil(() => popUp == null);
		// The back action is invoked again after the pop-up is gone, yet money must rise by
		// exactly 500, so the prize is counted once.
		Globals.instance.backManager.InvokeBackAction();

		var player = preferences.playerData;
		Assert.Equal(money + 500, player.money);
		Assert.Equal(gems + 20, player.jumperData.unusedPoints);
		Assert.Equal(3, player.cardsSet);
		Assert.True(Saved().newSeasonInfoShown);
		Assert.Equal((money + 500).ToString(), coins.GetComponentInChildren<Text>().text);
		Assert.Equal((gems + 20).ToString(), points.GetComponentInChildren<Text>().text);
		Assert.Empty(Engine.Exceptions);
	}
}
