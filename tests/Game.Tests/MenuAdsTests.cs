/*
 * Tests the menu's consent panels, the choice between an interstitial, the rate panel and the
 * no-ads offer after games, the promotional ad from the ads server, the other-games ad, analytics
 * events and tournament reminders. Each test builds the objects it needs with the MenuScene and
 * GameTest helpers, advances the engine by frames or seconds and then asserts on stored player
 * data, static service state, opened URLs and request counts on the test server. Static state
 * outlives a test, so tests that depend on it clear or re-initialise it first. Engine.Reset(data)
 * with the earlier persistent data path stands for a restart that keeps saved files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ads;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Inherits the MainMenu builder, and a base constructor that clears the remembered menu, from
/// MenuScene.
/// </summary>
public class MenuAdsTests : MenuScene
{
	/// <summary>The consent panels the game loads: RODO_Info, RODO_Privacy_Menu, RODO_CancelConsent_Sucessfully.</summary>
	static void ConsentPrefabs()
	{
		// The info panel gets the text, animator and counter children that the consent test later
		// reads by name. The other two panels need only their animator and controller.
		var info = Inactive("RODO_Info", typeof(Animator), typeof(RODOInfoPanelController));
		At<Text>(info, "MainTextField");
		At<Animator>(info, "AgreementTextGroup");
		At<Text>(info, "Counter");
		Prefab("RODO_Info", info);
		Prefab("RODO_Privacy_Menu", Inactive("RODO_Privacy_Menu", typeof(Animator), typeof(RODOPrivacyMenu)));
		Prefab("RODO_CancelConsent_Sucessfully", Inactive("RODO_CancelConsent_Sucessfully", typeof(Animator), typeof(RODOCancelConsentSucessfully)));
	}

	[Fact]
	public void ConsentAskedInMenuSavedWhenAgreedTwiceAndAskedAgainWhenWithdrawn()
	{
		AdService.Initialize(false); // the ad service's state is static: start unpersonalised
		// prefs is kept so the in-memory player data can be checked after the first agreement,
		// when nothing should be accepted yet. Saved() is used where the value is expected to have
		// been stored.
		var prefs = Utilities();
		ConsentPrefabs();
		MainMenu();
		// No call opens the consent panel, so the test expects the menu to show it by itself
		// within this time.
		Engine.RunSeconds(1.5f);

		var info = GameObject.Find("RODO_Info(Clone)");
		Assert.True(info.GetComponent<Animator>().GetBool("Appear"));
		Assert.Equal("We use your data to run the game and to show ads.\nYou can withdraw your consent in the options.",
			info.transform.Find("MainTextField").GetComponent<Text>().text);
		var panel = info.GetComponent<RODOInfoPanelController>();
		// Agreement takes two presses: the first only moves the counter to "2 / 2" and leaves
		// RODOAccepted false.
		panel.OnAgreeButtonPressed();
		Assert.Equal("2 / 2", info.transform.Find("Counter").GetComponent<Text>().text);
		Assert.False(prefs.playerData.RODOAccepted);
		// The second press both stores the acceptance and turns on personalised ads.
		panel.OnAgreeButtonPressed();
		Assert.True(Saved().RODOAccepted);
		Assert.True(AdService.Personalized);
		// The end of the closing animation is signalled by hand, and a frame is run before the
		// options panel is used.
		panel.OnEndAnimation();
		Engine.RunFrame();

		GameObject.Find("UI_OptionsPanel").GetComponent<Options>().OnPrivatePolicyButton();
		var privacy = Object.FindObjectOfType<RODOPrivacyMenu>();
		privacy.OnClickPrivacy();
		// The exact one-element array proves the privacy link is the only URL opened in this test
		// so far.
		Assert.Equal(new[] { Globals.instance.privacyPolicyLink }, Application.openedUrls);
		// Withdrawing consent turns personalisation off at once. The stored flag is checked only
		// after 1.5 seconds, by which time the info panel must be shown again.
		privacy.OnClickCancelConsent();
		Assert.False(AdService.Personalized);
		Engine.RunSeconds(1.5f);
		Assert.False(Saved().RODOAccepted);
		Assert.NotNull(GameObject.Find("RODO_Info(Clone)"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AfterGamesAnInterstitialOrTheRatePanelAndRatingIsSaved()
	{
		LoadingCanvasController.OnLoadingAnimationEnd = null; // static: no handlers left by earlier tests
		Utilities();
		AdService.Initialize(true);
		// InterstitialsShown is static and keeps counting across tests, so it is only compared
		// with the value taken here.
		int shown = AdService.InterstitialsShown;

		// Each WhatNext call counts one completed game. The first shows an interstitial; the
		// second shows none but raises the rate-panel flag, leaving completedGamesNumber stored as
		// 2.
		AdsAndRateAppController.WhatNext();
		Assert.Equal(shown + 1, AdService.InterstitialsShown);
		AdsAndRateAppController.WhatNext();
		Assert.Equal(shown + 1, AdService.InterstitialsShown);
		Assert.True(Globals.instance.showRateAppPanel);
		Assert.Equal(2, Saved().completedGamesNumber);

		// The rate panel is registered as a prefab under UI/UI_RateApp. Because showRateAppPanel
		// is set, the panel is expected to appear once the loading canvas has slid out.
		Prefab("UI/UI_RateApp", Inactive("UI_RateApp", typeof(CanvasGroup), typeof(RateAppController)));
		var loading = LoadingCanvas();
		Wake(loading.gameObject, Inactive("PopUps", typeof(PlayerProgressPopUpsController)));
		Engine.RunFrame();
		// The slide-out end is signalled directly rather than waiting for the animation to finish.
		loading.OnAnimationSlideOutEnd();
		var rate = Object.FindObjectOfType<RateAppController>();
		Engine.RunSeconds(1);
		// An alpha of 1 after a second means the panel has fully faded in.
		Assert.Equal(1f, rate.GetComponent<CanvasGroup>().alpha);

		rate.OnRateButtonClick();
		Assert.True(Saved().gameRated);
		Assert.Equal(new[] { Globals.instance.rateAppLink_Android }, Application.openedUrls);
		Engine.RunSeconds(1);
		// Unity's overloaded == reports a destroyed object as null while the C# reference is still
		// set, so Assert.Null would not detect the destroyed panel.
		Assert.True(rate == null);
		Assert.False(Globals.instance.showRateAppPanel);
	}

	[Fact]
	public void RatePanelInterstitialAndNoAdsOfferFollowTheirFrequencies()
	{
		var prefs = Utilities();
		AdService.Initialize(true);
		var globals = Globals.instance;
		var rate = new List<int>();
		var ads = new List<int>();
		var noAds = new List<int>();
		// Records which game numbers raised each outcome. The flags are cleared after every call
		// so that a flag left set is not counted against the next game.
		void Game(int game)
		{
			int before = AdService.InterstitialsShown;
			AdsAndRateAppController.WhatNext();
			if (globals.showRateAppPanel) rate.Add(game);
			if (AdService.InterstitialsShown > before) ads.Add(game);
			if (globals.showBuyNoAdsPanel) noAds.Add(game);
			globals.showRateAppPanel = globals.showBuyNoAdsPanel = false;
		}

		// Traced over 17 games: interstitials come on odd games, the rate panel on even ones, and
		// the no-ads offer on games 7 and 17, together with those games' interstitials.
		for (int game = 1; game <= 17; game++) Game(game);
		Assert.Equal(new[] { 2, 4, 6, 8, 10, 12, 14, 16 }, rate);
		Assert.Equal(new[] { 1, 3, 5, 7, 9, 11, 13, 15, 17 }, ads);
		Assert.Equal(new[] { 7, 17 }, noAds);

		// Once the game is rated, game 18 still gets an interstitial but no rate panel. Once ads
		// are bought, game 19 gets neither an interstitial nor a no-ads offer.
		prefs.playerData.gameRated = true;
		Game(18);
		prefs.playerData.adsDisabled_IAP = true;
		Game(19);
		Assert.Equal(new[] { 1, 3, 5, 7, 9, 11, 13, 15, 17, 18 }, ads);
		Assert.Equal(8, rate.Count);
		Assert.Equal(2, noAds.Count);
	}

	/// <summary>
	/// The three images differ only in their query, so the server counts all of them under one
	/// path; this is why three requests are expected for Image.png.
	/// </summary>
	static string AdImage(string part) => "http://ws.ads-server.example/AdsData/Image.png?" + part;

	/// <summary>
	/// Builds the menu scene for the promo test: the full-screen ad prefab with its image, close
	/// button and background, a camera tagged MainCamera, and the NetworkAdsManager that fetches
	/// the ad. It is called again after the restart.
	/// </summary>
	static void PromoScene()
	{
		Utilities();
		SceneManager.SetActive("MainMenu");
		var ad = Inactive("UI_FullScreenAd", typeof(Canvas), typeof(Animator), typeof(AdsAnimationsController));
		At(ad, "FullScreenAdImage", typeof(Image), typeof(Button));
		At(ad, "FullScreenAdCloseButton", typeof(Image), typeof(Button));
		At(ad, "Background", typeof(Image), typeof(Button));
		Prefab("UI_FullScreenAd", ad);
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		new GameObject("NetworkAdsManager").AddComponent<NetworkAdsManager>();
	}

	[Fact]
	public void PromoAdFromTheAdsServerShowsOnceAndIsRememberedWhenClicked()
	{
		// The server's ad data is the JSON of one full-screen ad with three images and a link.
		server.Ad = JsonUtility.ToJson(new AdJson
		{
			AdName = "promo1", ShowType = AdShowType.FullScreen, AdUrl = "https://store.example/promo1",
			AdImagePath = AdImage("center"), ButtonPressed = AdImage("pressed"), ButtonReleased = AdImage("released")
		});
		string data = Application.persistentDataPath;
		PromoScene();
		// Wait until the ad exists and its Apear flag is set. By then one ad-data request and one
		// request per image (three in all) have been made.
		RunUntil(() => GameObject.Find("UI_FullScreenAd") != null && GameObject.Find("UI_FullScreenAd").GetComponent<Animator>().GetBool("Apear"));
		Assert.Equal(1, server.Count("AdsData/GetAdData.php"));
		Assert.Equal(3, server.Count("AdsData/Image.png"));

		var ad = GameObject.Find("UI_FullScreenAd");
		// The animation callbacks are invoked by hand. Clicking the image opens AdUrl, and after
		// the disappear callback and one frame the ad object is gone.
		ad.GetComponent<AdsAnimationsController>().OnApearAnimationEnd();
		ad.transform.Find("FullScreenAdImage").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "https://store.example/promo1" }, Application.openedUrls);
		ad.GetComponent<AdsAnimationsController>().OnDisapearAnimationEnd();
		Engine.RunFrame();
		Assert.Null(GameObject.Find("UI_FullScreenAd"));

		// After the restart the ad data is fetched again, making two requests, yet 30 frames later
		// no ad is shown, because the stored click is kept in the persistent data.
		Engine.Reset(data);
		PromoScene();
		RunUntil(() => server.Count("AdsData/GetAdData.php") == 2);
		Engine.RunFrames(30);
		Assert.Null(GameObject.Find("UI_FullScreenAd"));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The canvas starts disabled so that a test can tell whether OtherGamesAds enabled it during
	/// its first frame.
	/// </summary>
	static GameObject OtherGamesAd()
	{
		var ad = Inactive("UI_OtherGamesAd", typeof(Canvas), typeof(Animator), typeof(OtherGamesAds));
		ad.GetComponent<Canvas>().enabled = false;
		At<Image>(ad, "OtherGame");
		foreach (var button in new[] { "Close", "Later", "Game" }) At(ad, button, typeof(Image), typeof(Button));
		Wake(ad);
		Engine.RunFrame();
		return ad;
	}

	[Fact]
	public void OtherGameAdShowsOnPolishDevicesEveryThirdRunUntilItsGameIsVisited()
	{
		// With the device language Polish and gameRuns at 3, the ad appears showing the "1_splash"
		// sprite and sets gamesAdAlreadyShown; Application.Quit clears that flag again.
		Application.systemLanguage = SystemLanguage.Polish;
		var prefs = Utilities();
		prefs.playerData.gameRuns = 3;
		string data = Application.persistentDataPath;

		var ad = OtherGamesAd();
		Assert.True(ad.GetComponent<Canvas>().enabled);
		Assert.True(ad.GetComponent<Animator>().GetBool("Apear"));
		Assert.Equal("1_splash", ad.transform.Find("OtherGame").GetComponent<Image>().sprite.name);
		Assert.True(Globals.instance.gamesAdAlreadyShown);
		Application.Quit();
		Assert.False(Globals.instance.gamesAdAlreadyShown);
		// Pressing the game button opens the first Android link and stores it in gamesAdsVisited.
		ad.GetComponent<OtherGamesAds>().OnGameButton();
		string game = Globals.instance.otherGames_Android[0];
		Assert.Equal(new[] { game }, Application.openedUrls);
		Assert.Equal(new[] { game }, Saved().gamesAdsVisited);

		// After the restart only the stored visit and the run count of 6 differ, and the ad's
		// canvas stays disabled.
		Engine.Reset(data);
		Application.systemLanguage = SystemLanguage.Polish;
		Utilities().playerData.gameRuns = 6;
		Assert.False(OtherGamesAd().GetComponent<Canvas>().enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GameEventsGoToAnalyticsLastWorldEventsToTheAnalyticsAddressAndAppOpenToFirebase()
	{
		var prefs = Utilities();
		// Both event lists are static and accumulate across tests, so they are cleared before
		// counting.
		UnityEngine.Analytics.Analytics.SentEvents.Clear();
		FirebaseAnalytics.LoggedEvents.Clear();

		// Setting the best ranking of level "0" sends exactly one Unity Analytics event, whose
		// parameter carries the position 2.
		prefs.playerData.unlockedLevels.SetBestRankingPosition("0", 2);
		var unlocked = Assert.Single(UnityEngine.Analytics.Analytics.SentEvents);
		Assert.Equal("Osiagniecie skoczni", unlocked.Key);
		Assert.Equal(2, unlocked.Value["Odblokowany poziom"]);

		// Finishing level 129 posts to the events logger; the request body names the English
		// language, the last world and the level number.
		new NearEndOfGameAnalytics().OnLevelFinished(129);
		RunUntil(() => server.Count("EventsLogger/EventsLogger.php") == 1);
		Assert.Contains("ski_jump_challenge_English-first_level_last_world-129",
			server.Requests.Single(r => r.Path == "EventsLogger/EventsLogger.php").Body);

		// AnalyticsLogin logs only the app-open event to Firebase, on its first frame.
		new GameObject("Analytics").AddComponent<AnalyticsLogin>();
		Engine.RunFrame();
		Assert.Equal(new[] { FirebaseAnalytics.EventAppOpen }, FirebaseAnalytics.LoggedEvents);
	}

	/// <summary>
	/// Both times are formatted as "yyyy-MM-dd HH:mm:ss", and the end time is the start time plus
	/// the given minutes.
	/// </summary>
	static NetworkOnlineTournamentsSeriesTimes Series(DateTime start, int minutes) => new NetworkOnlineTournamentsSeriesTimes
	{
		startTime = start.ToString("yyyy-MM-dd HH:mm:ss"), endTime = start.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss")
	};

	[Fact]
	public void TournamentRemindersAreScheduledKeptAcrossRestartAndCancelled()
	{
		NotificationService.Scheduled.Clear();
		string data = Application.persistentDataPath;
		Utilities();
		// Noon tomorrow keeps every fire date in the future.
		var start = DateTime.Now.Date.AddDays(1).AddHours(12);
		// For two 30-minute series 40 minutes apart, the scheduler makes four notifications: one
		// at each start and one 5 minutes before each end. These fall at start, +25, +40 and +65
		// minutes, each checked within 2 seconds.
		new OnlineTournamentsNotificationsScheduler().ScheduleSeriesNotifications(7,
			new List<NetworkOnlineTournamentsSeriesTimes> { Series(start, 30), Series(start.AddMinutes(40), 30) });

		var fireDates = NotificationService.Scheduled.Values.Select(n => n.FireDate).OrderBy(d => d).ToList();
		Assert.Equal(4, fireDates.Count);
		Assert.Equal(start, fireDates[0], TimeSpan.FromSeconds(2));
		Assert.Equal(start.AddMinutes(25), fireDates[1], TimeSpan.FromSeconds(2));
		Assert.Equal(start.AddMinutes(40), fireDates[2], TimeSpan.FromSeconds(2));
		Assert.Equal(start.AddMinutes(65), fireDates[3], TimeSpan.FromSeconds(2));

		// After the restart, the topic named with the tournament 7 and series 0 passed to the
		// removal call is still active. Removing that jump reminder deactivates it and drops only
		// the +25 minute notification, leaving 3.
		Engine.Reset(data);
		Utilities();
		var manager = Globals.instance.notificationsManager;
		Assert.True(manager.IsTopicActive("tournament_jump_7_0"));
		Globals.instance.localPushNotificationsController.RemoveJumpReminderNotificationOnTournament(7, 0);
		Assert.False(manager.IsTopicActive("tournament_jump_7_0"));
		Assert.Equal(3, NotificationService.Scheduled.Count);
		Assert.DoesNotContain(NotificationService.Scheduled.Values, n => Math.Abs((n.FireDate - start.AddMinutes(25)).TotalSeconds) < 2);
	}
}
