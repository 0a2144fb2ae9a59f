/*
 * Tests the main menu's panel switching and back key, the career map's region unlocking and level
 * buttons, the options switches, links and scene changes, and the loading of texts by device
 * language. The menu tests build the scene with MainMenu and CareerMap and then assert on
 * canvases, saved data and loaded scenes after advancing the engine. The language tests work on
 * LanguageController directly against the language files.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : MenuScene
{
	/// <summary>
	/// The active image's alpha marks the selected overlay button: 1 for the selected button and 0
	/// for the others, as the assertions use it.
	/// </summary>
	static float Alpha(OverlayButtonAnimator button) => button.activeImage.color.a;

	[Fact]
	public void MainMenuReopensLastPanelSwitchesPanelsAndBackClosesOptionsThenQuits()
	{
		// Two chest notifications, one friend message, a pending no-ads offer and ChestsShop as
		// the last menu are set before the menu is built.
		var prefs = Utilities();
		prefs.playerData.chestsButtonNotifications = 2;
		Globals.instance.friendsMessaging.AddMessage(new FriendBeatRecordMessage(1, "f1", 0));
		Globals.instance.showBuyNoAdsPanel = true;
		LastActiveMenu.Set(LastActiveMenu.Menu.ChestsShop);

		var menu = MainMenu();
		Engine.RunSeconds(1);

		// The no-ads panel is shown and its flag cleared.
		Assert.NotNull(GameObject.Find("UI_BuyNoAdsPanel(Clone)"));
		Assert.False(Globals.instance.showBuyNoAdsPanel);

		// The chests canvas is reopened because it was the last menu. Opening it clears the chests
		// notifications and stores 0, while the career badge reads "1", matching the single friend
		// message.
		Assert.True(GameObject.Find("ChestsCanvas").GetComponent<Canvas>().enabled);
		Assert.Equal(1f, Alpha(menu.chestsButton));
		Assert.False(menu.chestsButton.notification.activeSelf);
		Assert.Equal(0, Saved().chestsButtonNotifications);
		Assert.Equal("1", menu.careerButton.notificationNumber.text);
		Assert.True(menu.careerButton.notification.activeSelf);

		// Switching to the career panel records Regions as the last menu, hides the chests canvas
		// and resets the countries scroll to zero.
		menu.OnCareerPanelClick();
		Engine.RunSeconds(1);

		Assert.True(LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Regions));
		Assert.True(GameObject.Find("UI_StoryModeCanvas").GetComponent<Canvas>().enabled);
		Assert.False(GameObject.Find("ChestsCanvas").GetComponent<Canvas>().enabled);
		Assert.Equal(Vector2.zero, GameObject.Find("UI_CountriesScroll").GetComponent<RectTransform>().anchoredPosition);
		Assert.Equal(1f, Alpha(menu.careerButton));
		Assert.Equal(0f, Alpha(menu.chestsButton));

		menu.OnOptionsButtonPressed();
		Engine.RunSeconds(1);
		Assert.True(GameObject.Find("UI_OptionsPanel").GetComponent<Canvas>().enabled);

		// The first Escape only closes the options panel; the second, with no panel open, requests
		// quitting.
		Input.PressKey(KeyCode.Escape);
		Engine.RunSeconds(1);
		Assert.False(GameObject.Find("UI_OptionsPanel").GetComponent<Canvas>().enabled);
		Assert.False(Application.quitRequested);

		Input.PressKey(KeyCode.Escape);
		Engine.RunFrame();
		Assert.True(Application.quitRequested);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The hills' lock flags are kept for the run (static); a test of a new profile starts them afresh.</summary>
	static void FreshHills()
	{
		// HillsManager keeps its hills in private static fields. Resetting initialized and
		// clearing the list makes the next use start again from the new profile.
		var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
		typeof(HillsManager).GetField("initialized", flags).SetValue(null, false);
		((System.Collections.Generic.List<Hill>)typeof(HillsManager).GetField("hills", flags).GetValue(null)).Clear();
	}

	static UIStoryModeCountry[] Countries() =>
		GameObject.Find("UI_Countries").GetComponentsInChildren<UIStoryModeCountry>();

	static bool Padlock(UIStoryModeCountry country) => country.transform.Find("Padlock").GetComponent<Image>().enabled;

	[Fact]
	public void CareerMapOpensTheNextRegionAfterTheFirstIsWonWithItsNineLevelsAndLevelOpensHillWindow()
	{
		FreshHills();
		var prefs = Utilities();
		var hills = new HillsManager();
		// Winning every Poland hill with a first place is expected to open the second country.
		foreach (Hill won in hills.GetHillsSortedByHillPositionInWorld("World_Poland"))
			prefs.playerData.unlockedLevels.AddLevel(new UnlockedLevels.Level(won.id.ToString()) { bestRankingPosition = 1 });
		MainMenu(CareerMap);
		Engine.RunSeconds(1);

		var countries = Countries();
		// Seven countries are listed, and seven scroll positions are stored, one per country.
		Assert.Equal(7, countries.Length);
		Assert.False(Padlock(countries[1]));
		Assert.Equal(7, Saved().countriesScrollRectPosition.Count);

		// Selecting the second country opens the map after 2 seconds with Region_2's prefab. Its 9
		// level labels follow the Germany hills in position order as "K" plus the construction
		// point.
		countries[1].OnCountrySelected();
		Engine.RunSeconds(2);
		Assert.True(LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Map));
		Assert.True(GameObject.Find("UI_Map").GetComponent<Canvas>().enabled);
		var levels = GameObject.Find("Region_2(Clone)").transform.Find("Levels");
		Assert.Equal(9, levels.childCount);
		var germany = hills.GetHillsSortedByHillPositionInWorld("World_Germany");
		Assert.Equal(germany.Select(h => "K" + h.constructionPoint), levels.Cast<Transform>().Select(l => l.GetComponent<MapLevelButton>().kPointText.text));
		// The first level's snow lock has faded out while the second's is still active, so
		// pressing the second opens the locked-hill window.
		Assert.True(levels.GetChild(0).Find("SnowLock").GetComponent<Image>().color.a <= 0f);
		Assert.True(levels.GetChild(1).Find("SnowLock").gameObject.activeSelf);

		levels.GetChild(1).GetComponent<Button>().onClick.Invoke();
		Assert.True(GameObject.Find("UI_HillJumpLocked").GetComponent<Canvas>().enabled);

		// Pressing the open level requests the hill record and shows the hill window with that
		// hill's name and "K " plus its construction point.
		levels.GetChild(0).GetComponent<Button>().onClick.Invoke();
		RunUntil(() => server.Count("GetHillRecord") > 0);
		var window = GameObject.Find("UI_HillInfoPanel(Clone)");
		Assert.Equal(germany[0].name, window.transform.Find("Name").GetComponent<Text>().text);
		Assert.Equal("K " + germany[0].constructionPoint, window.transform.Find("ConstructionPoint").GetComponent<Text>().text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RegionsUnlockAtTheGoldMedalCountsOfTheRulesFile()
	{
		// Each pair is a number of first places and the number of countries then expected open: 0
		// gives 1, 2 gives 3, 5 gives 6 and 6 gives 7. For every case the engine is reset, and the
		// hills with ids "0" up to gold - 1 are won.
		foreach (var (gold, unlocked) in new[] { (0, 1), (2, 3), (5, 6), (6, 7) })
		{
			Engine.Reset();
			var prefs = Utilities();
			for (int hill = 0; hill < gold; hill++)
				prefs.playerData.unlockedLevels.AddLevel(new UnlockedLevels.Level(hill.ToString()) { bestRankingPosition = 1 });
			// A bare object holding UI_Countries is enough, because CareerMap finds that child by
			// name.
			var career = Inactive("Career");
			At(career, "UI_Countries");
			CareerMap(career);
			Wake(career);

			var countries = Countries();
			Assert.Equal(unlocked, countries.Count(c => !Padlock(c)));
			// When every country is open there is none left to select. Otherwise the first locked
			// country's pop-up shows a requirement value of "1", for example countries[3] after 2
			// golds.
			if (unlocked < countries.Length)
			{
				countries[unlocked].SelectCountry();
				Assert.Equal("1", GameObject.Find("LockedCountryPopUp(Clone)").transform.Find("Value").GetComponent<Text>().text);
			}
		}
	}

	/// <summary>The sound and music switches of the options panel, as its prefab holds them (the animator on the switch's parent).</summary>
	static (SoundSliderController, MusicSliderController) Switches(GameObject options)
	{
		// The sliders sit under switch objects that carry the animators, and each slider's "On"
		// image is attached.
		var sound = At<SoundSliderController>(At(options, "SoundSwitch", typeof(Animator)), "Slider");
		sound.soundOn = At<Image>(sound.gameObject, "On");
		var music = At<MusicSliderController>(At(options, "MusicSwitch", typeof(Animator)), "Slider");
		music.musicOn = At<Image>(music.gameObject, "On");
		return (sound, music);
	}

	[Fact]
	public void OptionsSwitchSoundAndMusicOffSavedOpenLinksAndAskForNicknameAndTutorialScenes()
	{
		Utilities();
		MainMenu();
		var options = GameObject.Find("UI_OptionsPanel");
		var (sound, music) = Switches(options);
		// One frame lets the audio start, so the background music is checked afterwards.
		Engine.RunFrame();
		var audio = AudioController.instance;
		Assert.Equal("background_music", audio.GetBackground());

		// Turning off both switches stores false for each, mutes every sound, makes Play return
		// null, empties the background track and sets the switch animator's Enabled to false.
		sound.Change();
		music.Change();
		Assert.False(Saved().sound);
		Assert.False(Saved().music);
		Assert.All(audio.GetSounds(), s => Assert.True(s.mute));
		Assert.Null(audio.Play("snd_button"));
		Assert.Equal("", audio.GetBackground());
		Assert.False(options.transform.Find("SoundSwitch").GetComponent<Animator>().GetBool("Enabled"));

		var panel = options.GetComponent<Options>();
		// The Facebook entry is hidden; the three link buttons open their URLs in the order
		// pressed.
		Assert.False(options.transform.Find("Facebook").gameObject.activeSelf);
		panel.OnRateAppButton();
		panel.OurGamesButton();
		panel.OnOurFacebookButton();
		Assert.Equal(new[] { Globals.instance.rateAppLink_Android, Globals.instance.ourGamesLink, Globals.instance.fbFanpageLink }, Application.openedUrls);

		// Changing the nickname slides the loading canvas in; starting the load and running one
		// frame records SelectAvatarAndNicknameScene as the last scene.
		panel.OnChangeNickButton();
		var loading = GameObject.Find("LoadingCanvas").GetComponent<LoadingCanvasController>();
		Assert.True(loading.animator.GetBool("LoadingCanvasSlideIn"));
		loading.StartLoadingAsyncScene();
		Engine.RunFrame();
		Assert.Equal("SelectAvatarAndNicknameScene", UnityEngine.SceneManagement.SceneManager.history.Last());

		// A rebuilt menu reopens the options panel and clears backToOptions.
		MainMenu();
		Engine.RunSeconds(1);
		options = GameObject.Find("UI_OptionsPanel");
		Assert.True(options.GetComponent<Canvas>().enabled);
		Assert.False(Globals.instance.backToOptions);

		options.GetComponent<Options>().OnTutorialButton();
		GameObject.Find("LoadingCanvas").GetComponent<LoadingCanvasController>().StartLoadingAsyncScene();
		Engine.RunFrame();
		Assert.Equal("TutorialScene", UnityEngine.SceneManagement.SceneManager.history.Last());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TextsComeFromTheDeviceLanguageFile()
	{
		// With Polish as the device language, the language is stored in the profile and the two
		// texts are read from the Polish file.
		Application.systemLanguage = SystemLanguage.Polish;
		var prefs = Utilities();
		var title = Inactive("Title", typeof(Text), typeof(GetTranslatedText));
		title.GetComponent<GetTranslatedText>().sectionName = "FastGame";
		var place = Inactive("Place", typeof(Text), typeof(GetTranslatedText));
		place.GetComponent<GetTranslatedText>().sectionName = "GeneralClassificationBar_Position";
		Wake(title, place);
		Engine.RunFrame();

		Assert.Equal(SystemLanguage.Polish, prefs.playerData.language);
		Assert.Equal(19, Globals.instance.applicationId);
		Assert.Equal("Szybka\ngra", title.GetComponent<Text>().text);
		Assert.Equal(". miejsce", place.GetComponent<Text>().text);
	}

	[Fact]
	public void EveryMappedDeviceLanguageReadsItsOwnTextForEveryKeyOfTheEnglishFile()
	{
		// The keys are taken from the lines of the English file that begin with a bracketed name.
		string english = Resources.Load<TextAsset>("Languages/Strings_English").text;
		var keys = System.Text.RegularExpressions.Regex.Matches(english, @"^\[(.+)\]", System.Text.RegularExpressions.RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
		// Each mapped language is checked after an engine reset: its name must match
		// userLanguageString, World_Germany must differ from the English "Germany", and no key may
		// read empty or blank.
		foreach (var language in new[] { SystemLanguage.Czech, SystemLanguage.German, SystemLanguage.Norwegian, SystemLanguage.Polish,
			SystemLanguage.Russian, SystemLanguage.Slovenian, SystemLanguage.Finnish, SystemLanguage.Japanese })
		{
			Engine.Reset();
			Application.systemLanguage = language;
			var controller = LanguageController.instance;
			Assert.Equal(language.ToString(), controller.userLanguageString);
			Assert.NotEqual("Germany", controller.GetLocalizedString("World_Germany"));
			Assert.All(keys, key => Assert.NotEqual("", controller.GetLocalizedString(key).Trim()));
		}
	}

	[Fact]
	public void UnsupportedDeviceLanguageFallsBackToEnglishAndMissingKeyReadsEmpty()
	{
		// An unmapped language falls back to English. A missing key returns an empty string and
		// logs a MISSING LANG line naming the key.
		Application.systemLanguage = SystemLanguage.French;
		var language = LanguageController.instance;

		Assert.Equal("English", language.userLanguageString);
		Assert.Equal("Poland", language.GetLocalizedString("World_Poland"));
		Assert.Equal("", language.GetLocalizedString("NoSuchKey"));
		Assert.Contains(Debug.logs, l => l.Contains("MISSING LANG: sectionName=NoSuchKey"));
	}
}
