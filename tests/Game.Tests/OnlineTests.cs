/*
 * Drives the game's online flows against a local game server: each test seeds users, rooms and
 * tournaments through the server object or through HTTP posts that act as other players' clients,
 * builds the scene objects, calls the UI handlers, then runs frames until the server has received
 * the expected request. The tests then assert on the server's stored records, the client's player
 * data and globals, and that the engine raised no exceptions. The order matters: MainMenu comes
 * before Rivalry, and the prefabs a button opens must be registered before that button is pressed.
 * Request JSON is built by string concatenation in the helpers below.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online jobs (quick game, friends games, Facebook, rankings, online tournaments, friend-record badges, rivalry,
/// push registration) against the game-server stand-in; other players' clients are the test's own requests to it.
/// </summary>
public partial class OnlineTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this constructor runs before each one.
	/// </summary>
	public OnlineTests()
	{
		// Clears the Facebook user, friends and login result that an earlier test may have set, so
		// every test starts without a Facebook login.
		FB.StandIn.Reset();
		// With no token set, only a test that sets its own token (as the push registration test
		// does) has one to send.
		FirebaseMessaging.StandIn.Token = null;
	}

	/// <summary>A user the server knows, with a saved (older) profile and no records, as a login returns them.</summary>
	GameServer.User KnownUser(string userId, string name)
	{
		var profile = new PlayerDataNew();
		profile.userId = userId;
		profile.playerName = name;
		// Dates the saved profile one day back so that it counts as older.
		profile.saveDate = DateTime.Now.AddDays(-1).ToString();
		// The profile and an empty records object are each serialized to JSON and encrypted to
		// Base64 with the same key before the server stores them. A login then returns them in
		// that encoded form.
		return server.AddUser(userId, name, DES.EncryptToBase64(JsonUtility.ToJson(profile), "DES_KEY_"),
			DES.EncryptToBase64(JsonUtility.ToJson(new NetworkLocalRecords()), "DES_KEY_"));
	}

	/// <summary>What another player's client (or the test's seeding) sends the server.</summary>
	string Post(string path, string json)
	{
		// Blocks on `.Result` so that the reply body comes back synchronously. Callers parse it,
		// for example for a room id. Each call creates its own client and disposes it.
		using (var client = new System.Net.Http.HttpClient())
			return client.PostAsync(server.Address + path, new System.Net.Http.StringContent(json)).Result.Content.ReadAsStringAsync().Result;
	}

	/// <summary>A move as the clients send it.</summary>
	static string Move(int round, int hill, float distance, float score) =>
		"{\"roundId\":" + round + ",\"hillId\":" + hill + ",\"distance\":" + distance + ",\"score\":\"" + score.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "\"}";

	/// <summary>A friends-game move the player or Bob sends for the round.</summary>
	void FriendsMove(string userId, int room, int round, float distance) =>
		Post("SetFacebookNewMove", "{\"user_id\":\"" + userId + "\",\"room_id\":" + room + ",\"move\":" + Move(round, 0, distance, distance) + "}");

	/// <summary>Bob (user 602, Facebook fb2) starts a friends game with the player (fb1) on the hills; the room id.</summary>
	int BobInvites(params int[] hills)
	{
		// Bob is added only on the first call, so repeated invites in one test reuse user 602. His
		// Facebook id fb2 matches the friend passed to Facebook().
		if (server.GetUser("602") == null) server.AddUser("602", "BOB").FacebookId = "fb2";
		// For example, BobInvites(0) sends "hills":[0] and BobInvites(1, 2) sends "hills":[1,2].
		// The only invited friend is fb1.
		string room = Post("CreateNewFriendsGame", "{\"user_id\":\"602\",\"name\":\"BOB\",\"avatar\":{\"head\":2,\"torso\":1,\"foot\":1},"
			+ "\"invited_friends\":[\"fb1\"],\"hills\":[" + string.Join(",", hills) + "]}");
		// The server replies with the new room, and only its id is kept.
		return JsonUtility.FromJson<NetworkGameRoomData>(room).room_id;
	}

	/// <summary>The server's time (UTC) the hours from now, as the server writes times.</summary>
	static string ServerTime(double hours) => DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss");

	/// <summary>A tournament on hill 0 whose two series start at the given hours from now and last an hour each.</summary>
	static string Tournament(int id, double registrationEnd, double firstSeries, double secondSeries, int price = 20, int minimalRank = 0)
	{
		// For example, Tournament(7, 2, 3, 5) closes registration in 2 hours and runs series 0
		// from +3h to +4h and series 1 from +5h to +6h. Its begin_date equals the first series
		// start, it offers no prizes and its name is "Cup 7".
		return "{\"id\":" + id + ",\"registration_end\":\"" + ServerTime(registrationEnd) + "\",\"begin_date\":\"" + ServerTime(firstSeries)
			+ "\",\"is_active\":true,\"minimal_rank\":" + minimalRank + ",\"maximal_rank\":100000,\"price\":" + price + ",\"hills\":[0],"
			+ "\"series_times\":[{\"seriesId\":0,\"startTime\":\"" + ServerTime(firstSeries) + "\",\"endTime\":\"" + ServerTime(firstSeries + 1)
			+ "\"},{\"seriesId\":1,\"startTime\":\"" + ServerTime(secondSeries) + "\",\"endTime\":\"" + ServerTime(secondSeries + 1) + "\"}],"
			+ "\"client_data\":{\"tournament_prefab\":\"Cup\",\"tournament_names\":[{\"Lang\":\"English\",\"Name\":\"Cup " + id + "\"}],\"tournament_prizes\":[]}}";
	}

	/// <summary>The player (ANN, 555) presses quick game and RIVAL (777) joins the room on hill 0; the room id, once the game room is asked for.</summary>
	int QuickGameRoom()
	{
		// Limits quick games to hill 0, so the room's hill is known in advance.
		server.QuickGameHills = new System.Collections.Generic.List<int> { 0 };
		// Removes the server's waits between rounds and series so the test moves on without
		// pausing.
		server.TimeBetweenRounds = server.TimeBetweenSeries = 0;
		server.AddUser("777", "RIVAL");
		// The player starts at 240 rank points. The prize test below waits for 250, a gain of 10.
		KnownUser("555", "ANN").RankPoints = 240;
		MainMenu();
		var rivalry = Rivalry();
		QuickGamePrefabs();

		// Pressing quick game with a signed-in, logged-in player starts the search for a room.
		rivalry.OnClickQuickGame();
		// The first room-state poll shows that the client is waiting in a room.
		RunUntil(() => server.Count("GetRoomState") > 0);
		// RIVAL's client asks for a game. The reply's room id is returned at the end.
		string rivalRoom = Post("CreateNewGame", "{\"user_id\":\"777\",\"name\":\"RIVAL\",\"avatar\":{\"head\":2,\"torso\":1,\"foot\":1}}");
		// The lobby shows one banner per player, so a count of two means RIVAL has joined.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<FastGameController>().transform.Find("Players").childCount == 2);
		// A full lobby makes the loading canvas ask for the network game room scene.
		Assert.Equal("NetworkGameRoom", NextScene());
		return JsonUtility.FromJson<NetworkGameRoomData>(rivalRoom).room_id;
	}

	[Fact]
	public void QuickGameFindsARoomWaitsForTheRivalAndPlaysItToThePrizes()
	{
		// A Polish device writes decimals with a comma; the moves' scores travel with a dot.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
		// The culture is set before any moves are formatted, so every score the client sends is
		// written under pl-PL.
		int roomId = QuickGameRoom();
		var data = UserPreferences.userPreferences.playerData;
		// Experience and money are read before the game so that the prizes can be checked as
		// differences.
		int exp = data.jumperData.currentExp, money = data.money;
		var game = (GameInfoMultiplayer)Globals.instance.gameInfo;
		// The names are sorted because the score list's order is not what is being tested.
		Assert.Equal(new[] { "ANN", "RIVAL" }, game.getScore().Select(p => p.playerName).OrderBy(n => n));

		GameRoom<NetworkGameRoomController>();
		// Plays both rounds of the series, with the player and RIVAL each sending one move per
		// round.
		for (int round = 0; round < 2; round++)
		{
			Jump();
			// Waits until the player's move for this round has reached the server, so the count is
			// 1 after round 0 and 2 after round 1.
			RunUntil(() => server.Requests.Count(r => r.Path == "SetNewData" && r.Body.Contains("\"user_id\":\"555\"")) == round + 1);
			// RIVAL's move is 80 with a score of 60. That is shorter than the player's 95, which
			// is why the player finishes first.
			Post("SetNewData", "{\"user_id\":\"777\",\"room_id\":" + roomId + ",\"move\":" + Move(round, 0, 80, 60) + "}");
			// After round 0, waits for the results screen to fade out. After the last round, waits
			// for the game to re-enable Proceed.
			UntilAnimated(() => round == 0 ? Results().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut") : ProceedWired());
		}
		var proceed = Results().transform.Find("Proceed").GetComponent<Button>();
		// The first press settles the ranking, which raises rankedPoints from 240 to 250.
		proceed.onClick.Invoke();
		RunUntil(() => data.rankedPoints == 250);
		// The second press leaves the results for the prize scene.
		proceed.onClick.Invoke();

		Assert.Equal("PrizeScene", NextScene());
		// Every move the player sent has the distance 95.0 with a dot, even though the pl-PL
		// culture writes a comma.
		Assert.All(server.Requests.Where(r => r.Path == "SetNewData" && r.Body.Contains("\"user_id\":\"555\"")), r => Assert.Contains("\"distance\":95.0", r.Body));
		Assert.Equal(1, game.getHumanData().position);
		// Winning the quick game gives 55 experience, 120 money, one epic loot box and 10 ranking
		// points (240 to 250).
		Assert.Equal(exp + 55, data.jumperData.currentExp);
		Assert.Equal(money + 120, data.money);
		Assert.Equal(LootBoxType.EPIC, data.lootBoxesInInventory.lootBoxes.Single().lootBoxType);
		Assert.Equal(10, Globals.instance.prizeDataDTO.gainedRankingPoints);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeavingTheAppLongerThanTheRoomsLimitDisqualifiesAndAShortLeaveDoesNot()
	{
		QuickGameRoom();
		var room = GameRoom<NetworkGameRoomController>();
		// Sets the room's limit on time away from the app to one second.
		Set(room, "howManySecondsAppCanBeMinimaze", 1);
		var endTime = GameObject.Find("UI_EndTimeForJump").GetComponent<Animator>();

		// An immediate pause and resume stays under the limit, so the end-time warning does not
		// fade in.
		Engine.PauseApp(true);
		Engine.PauseApp(false);
		Assert.False(endTime.GetBool("FadeIn"));

		Engine.PauseApp(true);
		// Sleeps 1.1 seconds, just over the one-second limit, so on resume the room fades in the
		// end-time warning.
		System.Threading.Thread.Sleep(1100);
		Engine.PauseApp(false);
		Assert.True(endTime.GetBool("FadeIn"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FriendsGameIsCreatedForTheChosenFriendAndHillAndTheTurnIsSent()
	{
		// Ann has Facebook id fb1 and Bob has fb2, matching the Facebook login below.
		KnownUser("555", "ANN").FacebookId = "fb1";
		server.AddUser("602", "BOB").FacebookId = "fb2";
		MainMenu();
		Facebook("fb1", "Ann", new FB.Person("fb2", "Bob"));
		var rivalry = Rivalry();
		FriendsGamePrefabs();
		rivalry.OnClickFbGame();
		// Waits for both the friend entry in the list and the first friends-rooms poll.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<Friend>() != null && server.Count("GetFriendsAllRoomsData") > 0);

		// Clicking the friend's bar chooses Bob as the invited player.
		UnityEngine.Object.FindObjectOfType<Friend>().GetComponent<Button>().onClick.Invoke();
		var hills = UnityEngine.Object.FindObjectOfType<FbGameCanvasController>().transform.Find("UI_FriendsGameInvitePlayers");
		hills.gameObject.SetActive(true);
		hills.GetComponent<FriendsGameInvitePlayersController>().showChooseHillPanel(0);
		// The button named "3" picks hill 3, which the game then carries as its only hill id.
		hills.FindDeepChild("3").GetComponent<Button>().onClick.Invoke();
		var start = GameObject.Find("UI_FbGame").transform.Find("ButtonStart").GetComponent<Button>();
		// With a friend and a hill chosen, Start can be pressed.
		Assert.True(start.interactable);
		start.onClick.Invoke();

		Assert.Equal("NetworkGameRoomFriends", NextScene());
		var game = (GameInfoMultiplayerFriends)Globals.instance.gameInfo;
		Assert.Equal(new[] { "3" }, game.hillsId);
		// The room is created for Bob's Facebook id, not for his server user id.
		Assert.Contains("\"invited_friends\":[\"fb2\"]", server.Requests.Single(r => r.Path == "CreateNewFriendsGame").Body);

		GameRoom<NetworkGameRoomFriendsController>();
		Jump();
		RunUntil(() => server.Count("SetFacebookNewMove") == 1);
		// Waits until the client's own copy of the room holds the player's first move, after the
		// server has received it.
		RunUntil(() => game.orginalgameRoomData.users.Any(u => u.facebook_id == "fb1" && u.moves.Count == 1));

		// Reads the room as Bob's client does, to confirm that the server kept the player's move.
		var room = JsonUtility.FromJson<NetworkGameRoomData>(Post("GetFacebookGameState", "{\"user_id\":\"602\",\"room_id\":" + game.orginalgameRoomData.room_id + "}"));
		Assert.Equal(new[] { "ANN", "BOB" }, room.users.Select(u => u.name).OrderBy(n => n));
		Assert.Equal(95f, room.users.Single(u => u.facebook_id == "fb1").moves[0].distance);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FriendsGameListFollowsEachRoomThroughItsRoundsAndForgetsADisqualifiedOne()
	{
		KnownUser("555", "ANN").FacebookId = "fb1";
		MainMenu();
		var facebook = Facebook("fb1", "Ann", new FB.Person("fb2", "Bob"));
		// Logs in before Bob's invites, so the player's Facebook id is fb1 when the rooms are
		// created.
		facebook.LogInUser();
		// This room, on hill 0, has the server's normal round time.
		int room = BobInvites(0);
		// With zero round time, the next room's turn runs out at once, so the list shows it as
		// disqualified.
		server.FriendsRoundTime = 0;
		int lost = BobInvites(1);
		var rivalry = Rivalry();
		FriendsGamePrefabs();

		rivalry.OnClickFbGame();
		RunUntil(() => ShownRoom(room) != null && ShownRoom(lost) != null);
		// A new room starts on the player's turn.
		Assert.True(ShownRoom(room).isGameReadyToJump);
		Assert.True(ShownRoom(lost).transform.Find("FbGameElement_DisqualificationPanel").gameObject.activeSelf);

		// After the player's round 0 move of 120, the room waits for Bob, so jumping is off and
		// the info panel shows.
		FriendsMove("555", room, 0, 120);
		NextListPoll();
		Assert.False(ShownRoom(room).isGameReadyToJump);
		Assert.True(ShownRoom(room).transform.FindDeepChild("FbGameElement_InfoPanel").GetComponent<Image>().enabled);
		// Bob's 118 completes round 0, so current_round becomes 1 and it is the player's turn
		// again.
		FriendsMove("602", room, 0, 118);
		NextListPoll();
		Assert.True(ShownRoom(room).isGameReadyToJump);
		Assert.Equal(1, ShownRoom(room).room.current_round);
		// Both round 1 moves end the two-round game, so finished becomes 1 and the finished button
		// shows.
		FriendsMove("555", room, 1, 125);
		FriendsMove("602", room, 1, 119);
		NextListPoll();
		Assert.Equal(1, ShownRoom(room).room.finished);
		Assert.True(ShownRoom(room).transform.Find("FbGameElement_FinishedButton").GetComponent<Image>().enabled);

		// Clicking the disqualified room asks the server to forget it and removes its element from
		// the list.
		ShownRoom(lost).OnPanelClick();
		RunUntil(() => server.Count("ForgetFriendsRoom") == 1 && ShownRoom(lost) == null);
		// After a further poll the room is still missing, so the server no longer returns it.
		NextListPoll();
		Assert.Null(ShownRoom(lost));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FacebookLogInLoadsMeAndFriendsAndSendsThemToTheServer()
	{
		MainMenu();
		// Bob has no photo URL and Cid has one, so both kinds of friend are loaded.
		var facebook = Facebook("fb1", "Ann", new FB.Person("fb2", "Bob"), new FB.Person("fb3", "Cid", "http://photos.example/fb3.png"));
		var rivalry = Rivalry();

		rivalry.OnClickFbGame();
		// Opening the friends game triggers the Facebook login. The test waits until the friends
		// have been sent.
		RunUntil(() => server.Count("SetFacebookFriends") > 0);

		Assert.Equal("Ann", facebook.GetCurrentUser().userName);
		Assert.True(facebook.IsFriendsListDownloaded());
		Assert.Equal("Bob", facebook.GetUserNameFromFacebookId("fb2"));
		Assert.Equal("fb1", server.GetUser("555").FacebookId);
		// The server stores the friend ids in the order Facebook returned them.
		Assert.Equal(new[] { "fb2", "fb3" }, server.GetUser("555").Friends);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RankingsListBestPlayersAndFriendsBestFirst()
	{
		MainMenu();
		// ZED has 900 points, BOB 300 and YOU 50. The known user ANN comes out last in the global
		// grid.
		server.AddUser("600", "ZED").RankPoints = 900;
		server.AddUser("601", "YOU").RankPoints = 50;
		var bob = server.AddUser("602", "BOB");
		bob.RankPoints = 300;
		bob.FacebookId = "fb2";
		var facebook = Facebook("fb1", "Ann", new FB.Person("fb2", "Bob"));
		// Linking the player to fb1 lets the friends ranking pair the player with Bob.
		server.GetUser("555").FacebookId = "fb1";
		facebook.LogInUser();
		RunUntil(facebook.IsFriendsListDownloaded);
		var rivalry = Rivalry();
		RankingsPrefabs();

		rivalry.OnRankingPressed();
		RunUntil(() => RowNames("FriendsRankingGrid").Length == 2 && RowNames("GlobalRankingGrid").Length == 4);

		Engine.RunSeconds(0.5f);
		// The global grid uses server names in descending points. The friends grid below uses
		// Facebook names.
		Assert.Equal(new[] { "ZED", "BOB", "YOU", "ANN" }, RowNames("GlobalRankingGrid"));
		Assert.Equal(new[] { "Bob", "Ann" }, RowNames("FriendsRankingGrid"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TournamentSignUpPaysRegistersAndSchedulesTheReminders()
	{
		MainMenu();
		// With 50 points and the default price of 20, signing up leaves 30.
		UserPreferences.userPreferences.playerData.jumperData.unusedPoints = 50;
		// Registration is open for another 2 hours, so the panel offers sign-up.
		server.AddTournament(Tournament(7, registrationEnd: 2, firstSeries: 3, secondSeries: 5));
		var rivalry = Rivalry();
		TournamentPrefabs();

		rivalry.OnOnlineTournamentsPressed();
		RunUntil(() => ShownPanel(7)?.PanelState == OnlineTournamentGridPanel.State.SignUp);
		ShownPanel(7).GetComponentInChildren<OnlineTournamentSignUpStateButton>().GetComponentInChildren<Button>().onClick.Invoke();
		RunUntil(() => ShownPanel(7)?.PanelState == OnlineTournamentGridPanel.State.StartInfo);

		Assert.Equal(1, server.Count("RegisterToTournament"));
		Assert.Equal(30, UserPreferences.userPreferences.playerData.jumperData.unusedPoints);
		// Signing up schedules topics for the start and the reward, each carrying the tournament
		// id 7.
		Assert.True(Globals.instance.notificationsManager.IsTopicActive("tournament_started_7"));
		Assert.True(Globals.instance.notificationsManager.IsTopicActive("tournament_reward_7"));

		// Back in the app after a short pause the list is kept; after one longer than the canvas's limit it is asked again.
		int lists = server.Count("GetActiveTournaments");
		Engine.PauseApp(true);
		Engine.PauseApp(false);
		Engine.RunFrames(2);
		Assert.Equal(lists, server.Count("GetActiveTournaments"));
		// Lowers the canvas's limit to 0.01 seconds. The 20 ms sleep below is longer, so the list
		// is requested again.
		Set(UnityEngine.Object.FindObjectOfType<OnlineTournamentCanvasController>(), "minTimeOfMinimazeApp", 0.01f);
		Engine.PauseApp(true);
		System.Threading.Thread.Sleep(20);
		Engine.PauseApp(false);
		RunUntil(() => server.Count("GetActiveTournaments") == lists + 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TournamentJumpGoesThroughTheRankingToTheRoomAndSendsTheMove()
	{
		MainMenu();
		server.AddUser("777", "RIVAL");
		// Registration closed an hour ago and series 0 runs from half an hour ago until half an
		// hour from now, so registered players can jump.
		server.AddTournament(Tournament(5, registrationEnd: -1, firstSeries: -0.5, secondSeries: 2));
		// Both players are registered through the server before the client opens the list.
		foreach (var user in new[] { "555", "777" }) Post("RegisterToTournament", "{\"user_id\":\"" + user + "\",\"tournament\":5}");
		var rivalry = Rivalry();
		TournamentPrefabs();
		// The ranking is shown on the results screen, so its prefabs are needed before Jump is
		// pressed.
		SummaryPrefabs();

		rivalry.OnOnlineTournamentsPressed();
		RunUntil(() => ShownPanel(5)?.PanelState == OnlineTournamentGridPanel.State.Jump);
		ShownPanel(5).GetComponentInChildren<OnlineTournamentJumpStateButton>().GetComponentInChildren<Button>().onClick.Invoke();
		// Waits until the results screen's Proceed label reads the localized player-turn text,
		// which is when it leads to the room.
		UntilAnimated(() => Results()?.transform.Find("Proceed/ProceedImage/Text").GetComponent<Text>().text == Singleton<LanguageController>.instance.GetLocalizedString("FbGame_PlayerTurn"));
		Results().transform.Find("Proceed").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("NetworkGameRoomOnlineTournaments", NextScene());

		var game = (GameInfoMultiplayerOnlineTournament)Globals.instance.gameInfo;
		Assert.Equal(5, game.tournamentData.id);
		GameRoom<NetworkGameRoomOnlineTournamentsController>();
		Jump();
		RunUntil(() => server.Count("SetTournamentMove") == 1);

		// RIVAL's view of the tournament game holds the player's single move.
		var room = JsonUtility.FromJson<NetworkGameRoomData>(Post("GetTournamentGame", "{\"user_id\":\"777\",\"tournament\":5}"));
		Assert.Equal(95f, room.users.Single(u => u.name == "ANN").moves.Single().distance);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TournamentPanelStateFollowsRegistrationRankTimesAndMoves()
	{
		MainMenu();
		// Starting at 0 points shows the refund below in full.
		UserPreferences.userPreferences.playerData.jumperData.unusedPoints = 0;
		(int Id, string Json, bool Registered)[] tournaments =
		{
			(1, Tournament(1, registrationEnd: 2, firstSeries: 3, secondSeries: 5), false),
			(2, Tournament(2, registrationEnd: 2, firstSeries: 3, secondSeries: 5, minimalRank: 500), false),
			(3, Tournament(3, registrationEnd: -1, firstSeries: 3, secondSeries: 5), false),
			(4, Tournament(4, registrationEnd: -1, firstSeries: 2, secondSeries: 4), true),
			(5, Tournament(5, registrationEnd: -1, firstSeries: -0.5, secondSeries: 2), true),
			(6, Tournament(6, registrationEnd: -1, firstSeries: -0.5, secondSeries: 2), true),
			(7, Tournament(7, registrationEnd: -1, firstSeries: -2.5, secondSeries: -0.5), true),
			(8, Tournament(8, registrationEnd: -9, firstSeries: -6, secondSeries: -3), true),
			(9, Tournament(9, registrationEnd: -1, firstSeries: -0.5, secondSeries: 2, price: 15).Replace("\"is_active\":true", "\"is_active\":false"), true),
		};
		// The canvas opens with no tournaments. The table's entries are added later and reach the
		// client on a later request.
		var rivalry = Rivalry();
		TournamentPrefabs();
		rivalry.OnOnlineTournamentsPressed();
		Engine.RunSeconds(1);
		// An empty list still removes the loading indicator.
		Assert.Null(UnityEngine.Object.FindObjectOfType<OnlineTournamentCanvasController>().GetComponentInChildren<LoadingIndicatorController>());

		foreach (var t in tournaments)
		{
			server.AddTournament(t.Json);
			if (t.Registered) Post("RegisterToTournament", "{\"user_id\":\"555\",\"tournament\":" + t.Id + "}");
		}
		// A round 0 move for tournament 6 during series 0 means its next round is yet to come.
		// Tournament 7's round 1 move during series 1 leaves it waiting for the prize.
		Post("SetTournamentMove", "{\"user_id\":\"555\",\"tournament\":6,\"move\":" + Move(0, 0, 120, 110) + "}");
		Post("SetTournamentMove", "{\"user_id\":\"555\",\"tournament\":7,\"move\":" + Move(1, 0, 120, 110) + "}");
		// Seven panels appear. Tournament 3 is dropped because its registration closed without the
		// player signing up. Inactive tournament 9 is forgotten on the server.
		RunUntil(() => server.Count("ForgetOnlineTournament") == 1 && ShownPanels().Length == 7 && ShownPanel(9) == null);

		var states = ShownPanels().ToDictionary(p => p.GetTournamentData().id, p => p.PanelState.ToString());
		// Tournament 1 is open, 2 needs rank 500, 4 starts in 2 hours, 5 runs with no move, 6 has
		// its round 0 move, 7 has its round 1 move and 8 has ended.
		Assert.Equal(new[] { "SignUp", "WrongRank", "StartInfo", "Jump", "NextRoundInfo", "WaitForPrize", "GetPrize" },
			new[] { 1, 2, 4, 5, 6, 7, 8 }.Select(id => states[id]));
		// The 15 points equal inactive tournament 9's price, which is credited back from 0.
		Assert.Equal(15, UserPreferences.userPreferences.playerData.jumperData.unusedPoints);
		// The panel the player can jump in sorts first.
		Assert.Equal(OnlineTournamentGridPanel.State.Jump, ShownPanels()[0].PanelState);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TournamentSignUpWithoutEnoughPointsOpensTheShopInsteadOfRegistering()
	{
		MainMenu();
		// 19 points are one short of the price of 20.
		UserPreferences.userPreferences.playerData.jumperData.unusedPoints = 19;
		server.AddTournament(Tournament(7, registrationEnd: 2, firstSeries: 3, secondSeries: 5, price: 20));
		// The shop prefab must be registered before the sign-up can open it.
		ShopPrefab();
		var rivalry = Rivalry();
		TournamentPrefabs();

		rivalry.OnOnlineTournamentsPressed();
		RunUntil(() => ShownPanel(7)?.PanelState == OnlineTournamentGridPanel.State.SignUp);
		ShownPanel(7).GetComponentInChildren<OnlineTournamentSignUpStateButton>().GetComponentInChildren<Button>().onClick.Invoke();
		Engine.RunSeconds(1);

		var opened = UnityEngine.Object.FindObjectOfType<IAPPanelController>();
		// The shop opens on the skills tab, with the coins tab hidden.
		Assert.Equal(1f, opened.SkillsPanel.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0f, opened.CoinsPanel.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0, server.Count("RegisterToTournament"));
		// Nothing is charged, no registration is sent, and the panel stays on sign-up.
		Assert.Equal(19, UserPreferences.userPreferences.playerData.jumperData.unusedPoints);
		Assert.Equal(OnlineTournamentGridPanel.State.SignUp, ShownPanel(7).PanelState);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FriendBeatRecordMessageBadgesTheHillFetchesTheRecordAndIsRemovedWhenHandled()
	{
		var me = server.AddUser("555", "ANN");
		me.FacebookId = "fb1";
		me.Friends.Add("fb2");
		var bob = server.AddUser("602", "BOB");
		bob.FacebookId = "fb2";
		// Bob holds a record of 140.5 on hill 3, which the client should fetch.
		bob.HillRecords[3] = 140.5f;
		// The action message tells player 555 that fb2 beat a record on hill 3.
		server.AddActionMessage("555", FriendBeatRecordMessage.MessageType, "fb2", 3);
		// The player starts logged out of the server. The record and badge are checked only after
		// the login flag is turned on.
		MainMenu(loggedIn: false);
		// Facebook names Bob "Bob Smith". The badge below shows "Bob".
		var facebook = Facebook("fb1", "Ann", new FB.Person("fb2", "Bob Smith"));
		facebook.LogInUser();
		// Level3 is the button for hill 3, which should receive the badge.
		var level = Region().transform.Find("Levels/Level3").GetComponent<MapLevelButton>();
		Engine.RunSeconds(0.5f);

		Globals.instance.ServerLoggedIn = true;
		RunUntil(() => Globals.instance.friendsRecordsController.GetFriendHillRecord(3) != null);

		Assert.NotNull(level.recordNotification);
		Assert.Equal("Bob", level.recordNotification.GetComponent<FriendsRecordNotificationInitializer>().friendName.text);
		Assert.Equal(140.5f, Globals.instance.friendsRecordsController.GetFriendHillRecord(3).distance);
		Assert.Equal(1, Globals.instance.friendsMessaging.MessagesForHillsCount(new System.Collections.Generic.List<int> { 3 }));

		// Handling the hill's message deletes it on the server, which empties the player's stored
		// messages.
		Globals.instance.friendsMessaging.RemoveMessageForHill(3);
		RunUntil(() => server.Count("RemoveActionMessage") > 0);
		Assert.Empty(me.Messages);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RivalryButtonsSignInAndLogInFirstAndOpenTheMenuOnlyWhenPressedAfterSignIn()
	{
		// Gives the platform sign-in a user id, so the first press can sign in.
		Social.StandIn.UserId = "g555";
		KnownUser("555", "ANN");
		MainMenu(loggedIn: false);
		// The player starts neither signed in nor logged in.
		Globals.instance.googlePlayLoggedIn = false;
		var rivalry = Rivalry();
		QuickGamePrefabs();

		// The first press only signs in and logs in. The quick game menu stays closed.
		rivalry.OnClickQuickGame();
		RunUntil(() => server.Count("Login") == 1);
		Engine.RunSeconds(1);
		Assert.True(Globals.instance.googlePlayLoggedIn);
		Assert.Null(UnityEngine.Object.FindObjectOfType<FastGameController>());

		// A second press logs in again, making two logins, and this time opens the lobby and asks
		// for a game.
		rivalry.OnClickQuickGame();
		RunUntil(() => server.Count("CreateNewGame") == 1);
		Assert.Equal(2, server.Count("Login"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FastGameController>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RivalryBadgeCountsFriendsGamesWaitingForThePlayer()
	{
		KnownUser("555", "ANN").FacebookId = "fb1";
		MainMenu();
		var facebook = Facebook("fb1", "Ann", new FB.Person("fb2", "Bob"));
		facebook.LogInUser();
		// Of the four rooms, one awaits the player's first move, one awaits Bob after the player's
		// 110, one is finished after two rounds and one is made with no round time.
		BobInvites(0);
		FriendsMove("555", BobInvites(0), 0, 110);
		int finished = BobInvites(0);
		for (int round = 0; round < 2; round++)
		{
			FriendsMove("602", finished, round, 100);
			FriendsMove("555", finished, round, 100);
		}
		server.FriendsRoundTime = 0;
		BobInvites(0);
		// The notification object and number text are wired by hand, as the scene would wire them.
		var button = Inactive("RivalryButton", typeof(OverlayButtonAnimator), typeof(MainMenuRivalryNotifications));
		var animator = button.GetComponent<OverlayButtonAnimator>();
		animator.notification = At(button, "Notification");
		animator.notificationNumber = At<Text>(button, "Number");

		Wake(button);
		// A single friends-rooms poll is enough to set the badge.
		RunUntil(() => server.Count("GetFriendsAllRoomsData") == 1);
		Engine.RunFrames(2);

		// The badge shows 3 of the four rooms.
		Assert.Equal("3", animator.notificationNumber.text);
		Assert.True(animator.notification.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PushRegistrationSendsTheFirebaseToken()
	{
		// The token is set before the main menu, so registration has a token to send.
		FirebaseMessaging.StandIn.Token = "token-1";
		MainMenu();
		var communication = Inactive("ServerCommunication", typeof(ServerCommunication));
		Wake(communication);
		Engine.RunFrame();

		communication.GetComponent<ServerCommunication>().RegisterPushNotification();
		RunUntil(() => server.Count("PushNotificationRegisterDevice") > 0);

		// The server stores the token as the player's device id.
		Assert.Equal("token-1", server.GetUser("555").DeviceId);
	}
}
