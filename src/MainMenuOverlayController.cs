/*
 * Drives the main menu overlay, which switches between the career (story mode), rivalry and chests
 * panels, animates the three overlay buttons and fades the panels in or out. Start caches scene
 * objects and fills in the player name and rank icon. It may open a new-season or no-ads pop-up,
 * registers with the back manager, and at the end of the frame reopens the panel LastActiveMenu
 * recorded. The click handlers share one guard: the chests panel is looked up again, and nothing
 * happens while any panel animation is running or while the target canvas is already shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuOverlayController : MonoBehaviour, IBackAction
{
	public bool animationRunning;

	private UserPreferences userPreferences;
	private Animator overlayAnimator;
	private Animator tournamentPanelAnimator;
	private Text playerNameTextBox;
	private Image playerRankIcon;
	private Image playerNameFadeOutImage;

	private GameObject UI_Rivalry;
	private GameObject UI_Chests;
	private GameObject UI_StoryMode;
	private GameObject optionsPanel;
	private Canvas otherGamesAd;
	private Canvas options;
	private CanvasGroup lockedHillInfo;

	[HideInInspector]
	public OverlayButtonAnimator careerButton;
	[HideInInspector]
	public OverlayButtonAnimator chestsButton;
	[HideInInspector]
	public OverlayButtonAnimator rivalryButton;

	private ChestsCanvasController chestsCanvasController;

	private bool isSceneChanging;

	private void Start()
	{
		animationRunning = false;
		DefineConnections();
		InitializePlayerName();
		InitializePlayerRank();
		// The no-ads panel is offered only when the new-season pop-up did not open, so this Start
		// never shows both.
		bool popUpAppeared = ShowNewSeasonPopUp();
		if (!popUpAppeared) {
			CheckForNoAdsPanel();
		}
		options = GameObject.Find("UI_OptionsPanel").GetComponent<Canvas>();
		lockedHillInfo = GameObject.Find("UI_HillJumpLocked").GetComponent<CanvasGroup>();
		Globals.instance.rankedDataController.UpdateRankPoints();

		careerButton = transform.FindDeepChild("CareerButton").GetComponent<OverlayButtonAnimator>();
		chestsButton = transform.FindDeepChild("ChestsButton").GetComponent<OverlayButtonAnimator>();
		rivalryButton = transform.FindDeepChild("RivalryButton").GetComponent<OverlayButtonAnimator>();

		FindChestsPanel();

		Globals.instance.backManager.RegisterObject(this);
		// Waiting until the end of the frame lets the Start methods of other scene objects run
		// before a panel is reopened through them.
		StartCoroutine(DelayedDetectLastScene());
	}

	private IEnumerator DelayedDetectLastScene()
	{
		yield return new WaitForEndOfFrame();
		DetectLastScene();
	}

	private void DetectLastScene()
	{
		// From the map, only the first country whose region id matches the stored region is
		// selected.
		if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Map)) {
			careerButton.SetToActive();

			UIStoryModeCountry[] countries = FindObjectsOfType<UIStoryModeCountry>();
			for (int i = 0; i < countries.Length; i++) {
				if (countries[i].GetRegionId() == Globals.instance.lastActiveMapRegion) {
					countries[i].SelectCountry();
					break;
				}
			}
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Regions)) {
			careerButton.SetToActive();
			LastActiveMenu.Set(LastActiveMenu.Menu.Regions);
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Competitions)) {
			careerButton.SetToActive();
			FindObjectOfType<UIStoryModeController>().OnCompetitionButtonPressed();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.RankingRivalry)) {
			ShowRivalryPanel();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.FriendsRivalry)) {
			ShowRivalryPanel();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.HotSeat)) {
			ShowRivalryPanel();
			FindObjectOfType<RivalryController>().onClickHotSeat();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.Facebook)) {
			ShowRivalryPanel();
			FindObjectOfType<RivalryController>().OnClickFbGame();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.OnlineTournaments)) {
			ShowRivalryPanel();
			FindObjectOfType<RivalryController>().OnOnlineTournamentsPressed();
		} else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.ChestsShop) || LastActiveMenu.IsLastActive(LastActiveMenu.Menu.ChestsEquipment)) {
			ShowChestsPanel();
		} else {
			// Any other recorded menu falls back to career and is stored as Regions.
			careerButton.SetToActive();
			LastActiveMenu.Set(LastActiveMenu.Menu.Regions);
		}
	}

	private void DefineConnections()
	{
		userPreferences = GameObject.Find("Utilities").GetComponent<UserPreferences>();
		overlayAnimator = GetComponent<Animator>();
		playerNameTextBox = GameObject.Find("PlayerName").GetComponent<Text>();
		playerRankIcon = transform.FindDeepChild("RankIcon").GetComponent<Image>();
		playerNameFadeOutImage = transform.FindDeepChild("PlayerNameFadeOut").GetComponent<Image>();

		optionsPanel = GameObject.Find("UI_OptionsPanel");

		UI_Rivalry = GameObject.Find("UI_Rivalry");
		UI_StoryMode = GameObject.Find("UI_StoryModeCanvas");
	}

	/// <summary>
	/// Back switches to career only on Android or in the Windows editor, with no full-screen ad
	/// present. The rivalry canvas must also be visible, and none of the overlays tested below may
	/// be open.
	/// </summary>
	protected void OnBackButtonPressed()
	{
		if (!IsBackButtonAllowedPlatform() || IsFullScreenAdExists()) {
			return;
		}

		// GameObject.Find sees only active objects, so the "(Clone)" names detect instantiated
		// pop-ups that are still shown.
		if (GameObject.Find("UI_OtherGamesAd") != null
            || options.enabled
            || lockedHillInfo.alpha > 0
		    || GameObject.Find("IAPpanel(Clone)") != null
		    || GameObject.Find("UI_HillInfoPanel(Clone)") != null
		    || GameObject.Find("UI_TournamentsRanking(Clone)") != null
            || GameObject.Find("UI_FbGame").GetComponent<Canvas>().enabled
			|| !UI_Rivalry.GetComponent<Canvas>().enabled)
        {
			return;
		}

		// tylko tryb kariery ma swoj wlasny "context" do ktorego wracamy w przypadku przycisku back, pozostale pojedynczo przechodza do trybu kariery
		OnCareerPanelClick();
	}

	public void OnBackAction()
	{
		// This is the back action registered with the back manager in Start; it quits the
		// application.
		Application.Quit();
	}
	
	protected bool IsFullScreenAdExists()
	{
		return FindObjectOfType<FullScreenAd>() != null;
	}

	private bool IsBackButtonAllowedPlatform()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor;
	}

	protected void CheckForNoAdsPanel()
	{
		if (Globals.instance.showBuyNoAdsPanel) {
			// The flag is cleared before the panel is instantiated, so one setting of the flag
			// shows the panel once.
			Globals.instance.showBuyNoAdsPanel = false;
			GameObject BuyNoAdsPanel = (GameObject) Resources.Load("UI/UI_BuyNoAdsPanel");
			Instantiate(BuyNoAdsPanel);
		}
	}

	private void InitializePlayerName()
	{
		playerNameTextBox.text = userPreferences.playerData.playerName;
		StartCoroutine(CheckPlayerNameSize());
	}

	private void InitializePlayerRank()
	{
		RankedDataController rdc = FindObjectOfType<RankedDataController>();
		playerRankIcon.sprite = rdc.GetRankIcon(true);
		playerRankIcon.SetNativeSize();
	}

	private IEnumerator CheckPlayerNameSize()
	{
		// Waiting one frame lets the Text generate its layout, after which characterCount holds
		// how many characters fit.
		yield return null;
		int charactersVisible = playerNameTextBox.cachedTextGenerator.characterCount;
		if (charactersVisible < playerNameTextBox.text.Length) {
			// Keeps charactersVisible minus 3 characters and appends three dots. For example, if
			// 20 characters of a 25-character name fit, the first 17 are shown followed by "...".
			playerNameTextBox.text = playerNameTextBox.text.Substring(0, charactersVisible - 3) + "...";
		}
	}

	public void OnCareerPanelClick()
	{
		// Refreshed first because IsAllAnimationEnded reads UI_Chests.
		FindChestsPanel();

		if (!IsAllAnimationEnded()) {
			return;
		}

		// Career does nothing while the story mode canvas is already enabled.
		if (animationRunning || UI_StoryMode.GetComponent<Canvas>().enabled) {
			return;
		}
		FindObjectOfType<AudioController>().Play("button_and_swipe");

		rivalryButton.AnimateToInactive();
		chestsButton.AnimateToInactive();
		careerButton.AnimateToActive();
		// Rivalry fades out only when it is shown; the chests and map panels are faded out
		// unconditionally.
		if (UI_Rivalry.GetComponent<Canvas>().enabled) {
			UI_Rivalry.GetComponent<RivalryController>().FadeOut();
		}
		FindObjectOfType<UIStoryModeController>().FadeIn();

		chestsCanvasController.FadeOut();

		FindObjectOfType<MainMenuMapController>().FadeOut();

		// Records career so DetectLastScene can restore it on the next Start.
		LastActiveMenu.Set(LastActiveMenu.Menu.Regions);
	}

	public void OnRivalryPanelClick()
	{
		FindChestsPanel();

		if (!IsAllAnimationEnded()) {
			return;
		}

		if (animationRunning || UI_Rivalry.GetComponent<Canvas>().enabled) {
			return;
		}
		Singleton<AudioController>.instance.Play("button_and_swipe");
		ShowRivalryPanel();
	}

	/// <summary>
	/// Skips the animation guards and the click sound, so DetectLastScene can call it to restore
	/// the rivalry panel.
	/// </summary>
	public void ShowRivalryPanel()
	{
		careerButton.AnimateToInactive();
		chestsButton.AnimateToInactive();
		rivalryButton.AnimateToActive();
		UI_Rivalry.GetComponent<RivalryController>().FadeIn(this);
		FindObjectOfType<UIStoryModeController>().FadeOut();
		FindObjectOfType<MainMenuMapController>().FadeOut();
		chestsCanvasController.FadeOut();
	}

	public void OnChestsPanelClick()
	{
		FindChestsPanel();

		if (!IsAllAnimationEnded()) {
			return;
		}

		if (animationRunning || UI_Chests.GetComponent<Canvas>().enabled) {
			return;
		}
		Singleton<AudioController>.instance.Play("button_and_swipe");
		ShowChestsPanel();
	}

	public void ShowChestsPanel()
	{
		careerButton.AnimateToInactive();
		rivalryButton.AnimateToInactive();
		chestsButton.AnimateToActive();
		if (UI_Rivalry.GetComponent<Canvas>().enabled) {
			UI_Rivalry.GetComponent<RivalryController>().FadeOut();
		}
		FindObjectOfType<UIStoryModeController>().FadeOut();
		FindObjectOfType<MainMenuMapController>().FadeOut();
		chestsCanvasController.FadeIn();
	}

	public void OnOptionsButtonPressed()
	{
		Singleton<AudioController>.instance.Play("snd_button");
		optionsPanel.GetComponent<Options>().FadeIn();
	}

	public void OnCharacterDevelopementButtonPressed()
	{
		if (!isSceneChanging) {
			FindObjectOfType<LoadingCanvasController>().StartLoadingCanvasAnimation("PlayerDevelopmentRoom");
			isSceneChanging = true;
		}
	}

	/// <summary>
	/// ChestsCanvas is looked up again only when either cached reference is null. Unity's == null
	/// also treats destroyed objects as null.
	/// </summary>
	public void FindChestsPanel()
	{
		if (UI_Chests == null || chestsCanvasController == null) {
			UI_Chests = GameObject.Find("ChestsCanvas");
			chestsCanvasController = UI_Chests.GetComponent<ChestsCanvasController>();
		}
	}

	private bool ShowNewSeasonPopUp()
	{
		// The pop-up is created on every Start while the flag is false; this class never sets the
		// flag.
		if (!userPreferences.playerData.newSeasonInfoShown) {
			Instantiate(Resources.Load<GameObject>("UI/UI_NewSeason"));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Panels may switch only when story mode, rivalry and chests all report their animations
	/// ended.
	/// </summary>
	private bool IsAllAnimationEnded()
	{
		if (!UI_StoryMode.GetComponent<UIStoryModeController>().IsAnimationEnded()) {
			return false;
		}
		if (!UI_Rivalry.GetComponent<RivalryController>().IsAnimationEnded()) {
			return false;
		}
		if (!UI_Chests.GetComponent<ChestsCanvasController>().IsAnimationEnded()) {
			return false;
		}
		return true;
	}
}
