/*
 * Base behaviour for the screen shown between rounds. It lists player results, shows titles and
 * the map counter, builds the general classification strip across all hills, and decides which
 * buttons lead to the next round, a retry or the main menu. Awake caches UI parts and instantiates
 * a moving background. Init must supply the GameInfo before Start's coroutine reads it, and before
 * Show. Show is the main entry point and runs copy, bars, titles, classification and button wiring
 * in that order. Subclasses provide the game-mode text and the series-2 win buttons, and can
 * override how the classification is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public abstract class SummaryScreenInGameController : MonoBehaviour
{
    private UserPreferences uprefs;
    protected JumpSummary jumpSummary;
    private Animator anim;
    protected SummaryScreenInGameGUI summaryScreenInGameGUI;
    protected LanguageController lang;
    protected GameInfo gameInfo;
    protected Globals globals;

    public Text title;
    public Text subTitle;


    protected Button backToMenuButton;
    protected Button proceedButton;
    protected Button retryButton;

    protected Text backToMenuButtonText;
    protected Text proceedButtonText;
    protected Text retryButtonText;
    protected Text gameModeText;

    public MainMenuBackgroundController movingBackground;

    // GENERAL CLASSIFICATION
    protected GameObject generalClassificationContainer;
    protected GameObject seriesSummaryContainer;

    protected AudioController audioController;

    protected abstract void SetGameModeText();

    /// <summary>
    /// Caches everything by child name or scene lookup. The moving background prefab is
    /// instantiated as a sibling of this screen and starts hidden until FadeIn. Both containers
    /// start inactive. If the scene has no AudioController, one is added to this object so that the
    /// audio calls in FadeIn have a target.
    /// </summary>
    protected virtual void Awake()
    {
        globals = Globals.instance;
        uprefs = GameObject.FindObjectOfType<UserPreferences>();
        jumpSummary = GameObject.FindObjectOfType<JumpSummary>();
        anim = GetComponent<Animator>();
        summaryScreenInGameGUI = transform.GetComponent<SummaryScreenInGameGUI>();
        lang = GameObject.FindObjectOfType<LanguageController>();
        title = transform.FindDeepChild("Series").GetComponent<Text>();
        subTitle = transform.FindDeepChild("HillName").GetComponent<Text>();
        backToMenuButton = transform.FindDeepChild("BackToMenu").GetComponent<Button>();
        proceedButton = transform.FindDeepChild("Proceed").GetComponent<Button>();
        retryButton = transform.FindDeepChild("Retry_GoldButton").GetComponent<Button>();
        backToMenuButtonText = backToMenuButton.GetComponentInChildren<Text>();
        proceedButtonText = proceedButton.GetComponentInChildren<Text>();
        retryButtonText = retryButton.GetComponentInChildren<Text>();
        gameModeText = transform.FindDeepChild("GameMode_Text").GetComponent<Text>();

        GameObject movingBackgroundPreafab = Resources.Load<GameObject>("MainMenuMovingBackground/MovingBackground");
        GameObject movingBackgroundObject = GameObject.Instantiate(movingBackgroundPreafab, transform.parent);
        movingBackground = movingBackgroundObject.GetComponentInChildren<MainMenuBackgroundController>();
        movingBackground.hiddenOnStart = true;

        generalClassificationContainer = transform.FindDeepChild("GeneralClassificationContainer").gameObject;
        generalClassificationContainer.SetActive(false);

        seriesSummaryContainer = transform.FindDeepChild("SeriesSummaryContainer").gameObject;
        seriesSummaryContainer.SetActive(false);

        audioController = FindObjectOfType<AudioController>();

        if (audioController == null)
        {
            audioController = gameObject.AddComponent<AudioController>();
        }
    }

    /// <summary>
    /// Raises the background canvas by one and this canvas by two. When both start at the same
    /// order, this screen ends up drawn above the background.
    /// </summary>
    protected virtual void Start()
    {
        movingBackground.transform.GetComponentInParent<Canvas>().sortingOrder += 1;
        GetComponent<Canvas>().sortingOrder += 2;
        StartCoroutine(SetMovingBackground());
    }

    /// <summary>
    /// Waits until the end of the first frame, so it reads gameInfo after Init has normally been
    /// called. The hill id string at currentHill is parsed with int.Parse, which throws on
    /// non-numeric text.
    /// </summary>
    private IEnumerator SetMovingBackground()
    {
        yield return new WaitForEndOfFrame();
        HillsManager hillsManager = new HillsManager();
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.currentHill]));

        Sprite backgroundSprite = Resources.Load<Sprite>(hill.backgroundSprite);
        movingBackground.ReplaceBackgroundSprite(backgroundSprite);
    }

    /// <summary>
    /// Deep-copies each score through a JsonUtility round trip, so the bars and classification do
    /// not share objects with the caller's list. Entries that are BotScore are deserialized as
    /// BotScore, so their runtime type survives the copy.
    /// </summary>
    private List<PlayerScore> CopyPlayerList(List<PlayerScore> playersLists)
    {
        List<PlayerScore> copy = new List<PlayerScore>();
        for (int i = 0; i < playersLists.Count; i++)
        {
            //Copy PlayersScore objetct
            string playerScoreJson = JsonUtility.ToJson(playersLists[i]);
            PlayerScore playerscore = null;
            if (playersLists[i] is BotScore)
                playerscore = JsonUtility.FromJson<BotScore>(playerScoreJson);
            else
                playerscore = JsonUtility.FromJson<PlayerScore>(playerScoreJson);

            copy.Add(playerscore);
        }
        return copy;
    }

    /// <summary>
    /// position is the human player's place, and it decides the button setup. The whole list is
    /// passed to the GUI regardless of round. Titles, map counter and game-mode text are skipped
    /// for SHOW_GLOBAL_DATA, so they keep their previous values.
    /// </summary>
    public virtual void Show(List<PlayerScore> playersList, string player, int maxWiningPosition, RoundType roundType, int position)
    {
        List<PlayerScore> copyPlayerList = CopyPlayerList(playersList);

        summaryScreenInGameGUI.ClearAll();

        int humanPlayerImediatGlobalPosition = 0;

        if (jumpSummary != null)
        {
            humanPlayerImediatGlobalPosition = jumpSummary.GetPlayerScore().position;
        }

        summaryScreenInGameGUI.AddBars(copyPlayerList, player, maxWiningPosition, roundType, gameInfo.gameType, position);

        if (roundType != RoundType.SHOW_GLOBAL_DATA)
        {
            SetCurrentMapValue();
            SetHillNameAndTitle(roundType);
            SetGameModeText();
        }

        if (EnableGeneralClassification())
        {
            generalClassificationContainer.SetActive(true);
        }

        GenerateGeneralClassificationBar(copyPlayerList);

        SetButtonsActions(maxWiningPosition, roundType, position);
    }

    /// <summary>
    /// Builds the strip only when the container is really active in the hierarchy, meaning it and
    /// all its parents are active. A subclass that returns false from EnableGeneralClassification
    /// therefore gets no strip.
    /// </summary>
    protected virtual void GenerateGeneralClassificationBar(List<PlayerScore> copyPlayerList)
    {
        if (generalClassificationContainer.activeInHierarchy)
        {
            SetGeneralClassificationBarData(copyPlayerList, gameInfo.getHumanData().playerName);
        }
    }

    protected virtual bool EnableGeneralClassification()
    {
        return true;
    }

    /// <summary>
    /// The subtitle is the hill name followed by " K " and the K-point; for example "Hill", 120
    /// gives "Hill K 120". Round types other than the three listed leave the title unchanged.
    /// </summary>
    private void SetHillNameAndTitle(RoundType roundType)
    {
        subTitle.text = gameInfo.hillName + " K " + gameInfo.kPoint.ToString();

        switch (roundType)
        {
            case RoundType.ELIMINATIONS:
                {
                    title.text = lang.GetLocalizedString("SeriesElimination");
                    break;
                }
            case RoundType.SERIES1:
                {
                    title.text = lang.GetLocalizedString("SeriesSeries1");
                    break;
                }
            case RoundType.SERIES2:
                {
                    title.text = lang.GetLocalizedString("SeriesSeries2");
                    break;
                }
        }
    }

    /// <summary>
    /// Writes "current / max", for example "3 / 5". With a single map the counter and both hill
    /// images are hidden. The back button is centred horizontally, keeping its height, whenever the
    /// general classification is disabled.
    /// </summary>
    protected virtual void SetCurrentMapValue()
    {
        GameObject mapsContainer = transform.FindDeepChild("HillName (1)").gameObject;

        if (mapsContainer != null)
        {
            mapsContainer.GetComponentInChildren<Text>(true).text = gameInfo.getCurrentMap().ToString() + " / " + gameInfo.getMaxMaps().ToString();

            if (gameInfo.getMaxMaps() == 1)
            {
                mapsContainer.SetActive(false);
                transform.FindDeepChild("HillImage").gameObject.SetActive(false);
                transform.FindDeepChild("Hill_Bg").gameObject.SetActive(false);
            }

            /*  CHANGE backToMenuButton POSITION IF GENERAL CLASSIFICATION IS DISABLE */
            if (!EnableGeneralClassification())
            {
                backToMenuButton.transform.localPosition = new Vector3(0, backToMenuButton.transform.localPosition.y);
            }
        }


    }

    /// <summary>
    /// Must be called before Show and before the first frame ends. Every gameInfo access in this
    /// class assumes it was called.
    /// </summary>
    public void Init(GameInfo gameInfo)
    {
        this.gameInfo = gameInfo;
    }

    /// <summary>
    /// Activates the summary container, fades in the background and plays the animator trigger. It
    /// stops the "wind" sound and starts "background_music" with the clip low-pass filter set to
    /// 512.
    /// </summary>
    public void FadeIn()
    {
        seriesSummaryContainer.SetActive(true);
        movingBackground.FadeIn(false);
        anim.SetTrigger("FadeIn");
        audioController.StopSounds("wind");
        audioController.Play("background_music", null, false, true);
        audioController.SetClipLowPassFilter("background_music", 512);
    }

    public void FadeOut()
    {
        movingBackground.FadeOut(false);
        anim.SetTrigger("FadeOut");
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is true if the next-map flag is set, or if
    /// this is the last of more than one map. For example, current 5 and max 5 give true, while
    /// current 1 and max 1 give false unless the flag is set.
    /// </summary>
    protected bool IsNextMapReady()
    {
        return gameInfo.getNextMapFlag() || (gameInfo.getCurrentMap() == gameInfo.getMaxMaps()) && (gameInfo.getMaxMaps() > 1);
    }

    /// <summary>
    /// The back button always leads to the main menu. A player qualifies when position &lt;=
    /// maxWiningPosition. A qualified player in SHOW_GLOBAL_DATA or any unlisted round gets no
    /// proceed or retry setup here.
    /// </summary>
    private void SetButtonsActions(int maxWiningPosition, RoundType roundType, int position)
    {
        SetNewListenerForButton(backToMenuButton, OnClickButtonMainMenu);

        if (position <= maxWiningPosition) //player qualified
        {
            switch (roundType)
            {
                case RoundType.ELIMINATIONS:
                    {
                        SetButtonsActionsWinInEliminations();
                        break;
                    }

                case RoundType.SERIES1:
                    {
                        SetButtonsActionsWinInSeries1();
                        break;
                    }
                case RoundType.SERIES2:
                    {
                        SetButtonsActionsWinInSeries2();
                        break;
                    }
            }
        }
        else // player NOT QUALIFIED
        {
            SetButtonsActionsLose();
        }
    }

    /// <summary>
    /// Labels the proceed button for series 1 and wires it to start the next round.
    /// </summary>
    protected virtual void SetButtonsActionsWinInEliminations()
    {
        SetTranslatedText(proceedButtonText, "ButtonSeries1");
        GoToNextRound();
    }

    protected virtual void SetButtonsActionsWinInSeries1()
    {
        SetTranslatedText(proceedButtonText, "ButtonSeries2");
        GoToNextRound();
    }

    protected abstract void SetButtonsActionsWinInSeries2();

    /// <summary>
    /// Removes all listeners before adding one, so repeated Show calls do not stack click handlers
    /// on the same button.
    /// </summary>
    protected void SetNewListenerForButton(Button btn, UnityAction call)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(call);
    }

    public void SetTranslatedText(Text text, string tag)
    {
        text.text = lang.GetLocalizedStringWithNewLineCharacters(tag);
    }

    /// <summary>
    /// Listeners are removed first so that further clicks during the loading animation trigger
    /// nothing. A LoadingCanvasController must exist in the scene.
    /// </summary>
    protected void OnClickButtonMainMenu()
    {
        ClearAllListenersFromAllButtons();

        LoadingCanvasController loadignCanvasController = GameObject.FindObjectOfType<LoadingCanvasController>();
        loadignCanvasController.StartLoadingCanvasAnimation("MainMenu");
    }

    /// <summary>
    /// Reshuffles the human player order with false as the argument before wiring proceed. The
    /// actual restart happens only when the button is clicked.
    /// </summary>
    protected void GoToNextRound()
    {
        gameInfo.shuffleHumanPlayerOrder(false);
        SetNewListenerForButton(proceedButton, OnClickButtonRestartScene);
    }

    protected void GoToMainMenu()
    {
        SetNewListenerForButton(proceedButton, OnClickButtonMainMenu);
    }

    /// <summary>
    /// uses AD and decides to show to rate the app or show an AD
    /// </summary>
    public void ShowRateAppPanelAndAds()
    {
        AdsAndRateAppController.WhatNext();
    }

    /// <summary>
    /// Continues in the same scene: clears listeners, fades this screen out and asks the scene's
    /// GameController to reset gameplay. No scene reload takes place.
    /// </summary>
    public void OnClickButtonRestartScene()
    {
        ClearAllListenersFromAllButtons();
        FadeOut();

        GameController gameController = GameObject.FindObjectOfType<GameController>();
        gameController.ResetGamePlay();
    }

    /// <summary>
    /// Unlike OnClickButtonRestartScene, this resets the whole game state on Globals and reloads
    /// the active scene by name.
    /// </summary>
    protected void RestartScene()
    {
        ClearAllListenersFromAllButtons();
        GameObject.FindObjectOfType<Globals>().gameInfo.resetGame();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Clears the proceed button's handlers, wires and shows retry, then hands control to the ads
    /// or rate-app decision.
    /// </summary>
    protected virtual void SetButtonsActionsLose()
    {
        proceedButton.onClick.RemoveAllListeners();
        SetNewListenerForButton(retryButton, RestartScene);

        retryButton.gameObject.SetActive(true);

        ShowRateAppPanelAndAds();
    }

    protected void ClearAllListenersFromAllButtons()
    {
        retryButton.onClick.RemoveAllListeners();
        proceedButton.onClick.RemoveAllListeners();
        retryButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Builds one miniature per hill. Hills before the current one get a ribbon from
    /// playersWinHill, the current hill gets only its id, and later hills get a date. The index is
    /// clamped to the range 0 to count-1; for example, currentHill 5 with 4 hills gives 3, so the
    /// last hill is treated as current. The unclamped currentHill is still passed to Init. With no
    /// hills the loop does not run and an empty list is passed.
    /// </summary>
    protected virtual void SetGeneralClassificationBarData(List<PlayerScore> playersList, string player)
    {
        Sprite headSprite = GetSpriteHeadGeneralClassification(playersList, player);
        SummaryScreenGeneralClassificationBar ssgc = transform.FindDeepChild("GeneralClassification").GetComponent<SummaryScreenGeneralClassificationBar>();

        List<GeneralClassificationMiniature> minis = new List<GeneralClassificationMiniature>();

        int CURRENT_HILL = Mathf.Min(gameInfo.currentHill, gameInfo.hillsId.Count - 1);
        CURRENT_HILL = Mathf.Max(0, CURRENT_HILL);
        Debug.Log("CURRENT_HILL=" + CURRENT_HILL + " gameInfo.playersWinHill.Count=" + gameInfo.playersWinHill.Count);

        for (int i = 0; i < gameInfo.hillsId.Count; i++)
        {
            if (i == CURRENT_HILL)
            {
                GeneralClassificationMiniature newGeneralClassificaion = InitCurrentHillGeneralClassification(i);
                minis.Add(newGeneralClassificaion);
            }
            else if (i < CURRENT_HILL)
            {
                GeneralClassificationMiniature newGeneralClassificaion = InitCompletedHillGeneralClassification(i);
                minis.Add(newGeneralClassificaion);
            }
            else
            {
                GeneralClassificationMiniature newGeneralClassificaion = InitNextHillGeneralClassification(i);
                minis.Add(newGeneralClassificaion);
            }
        }

        ssgc.Init(minis, headSprite, gameInfo.currentHill);
    }

    protected GeneralClassificationMiniature InitCurrentHillGeneralClassification(int indexHillIdInGameInfo)
    {
        GeneralClassificationMiniature newGeneralClassificaion = new GeneralClassificationMiniature();
        newGeneralClassificaion.hillId = int.Parse(gameInfo.hillsId[indexHillIdInGameInfo]);
        return newGeneralClassificaion;
    }

    protected GeneralClassificationMiniature InitCompletedHillGeneralClassification(int indexHillIdInGameInfo)
    {
        GeneralClassificationMiniature newGeneralClassificaion = new GeneralClassificationMiniature();
        newGeneralClassificaion.hillId = int.Parse(gameInfo.hillsId[indexHillIdInGameInfo]);
        newGeneralClassificaion.ribbonType = GetRibbonType(indexHillIdInGameInfo);
        newGeneralClassificaion.ribbonText = GetRibbonText(indexHillIdInGameInfo);
        return newGeneralClassificaion;
    }

    protected GeneralClassificationMiniature InitNextHillGeneralClassification(int indexHillIdInGameInfo)
    {
        GeneralClassificationMiniature newGeneralClassificaion = new GeneralClassificationMiniature();
        newGeneralClassificaion.hillId = int.Parse(gameInfo.hillsId[indexHillIdInGameInfo]);
        newGeneralClassificaion.date = GetDateNextHill(indexHillIdInGameInfo);
        return newGeneralClassificaion;
    }

    /// <summary>
    /// Needs a playersWinHill entry at the given index, otherwise the list indexer throws. Places 1
    /// to 3 map to their ribbons and every other place maps to OTHER_PLACE.
    /// </summary>
    protected virtual GeneralClassificationMinatureRibbon GetRibbonType(int indexHillIdInGameInfo)
    {
        PlayerWinHill playerWinHill = gameInfo.playersWinHill[indexHillIdInGameInfo];

        switch (playerWinHill.place)
        {
            case (1):
                return GeneralClassificationMinatureRibbon.FIRST_PLACE;
            case (2):
                return GeneralClassificationMinatureRibbon.SECOND_PLACE;
            case (3):
                return GeneralClassificationMinatureRibbon.THIRD_PLACE;
        }
        return GeneralClassificationMinatureRibbon.OTHER_PLACE;
    }

    /// <summary>
    /// The place number is followed directly by the localized suffix, for example 4 followed by the
    /// suffix text.
    /// </summary>
    protected virtual string GetRibbonText(int indexHillIdInGameInfo)
    {
        PlayerWinHill playerWinHill = gameInfo.playersWinHill[indexHillIdInGameInfo];
        string positionText = lang.GetStringWithNewLinesAndSpaces("GeneralClassificationBar_Position");

        return playerWinHill.place.ToString() + positionText;
    }

    /// <summary>
    /// Next hills get no date unless a subclass overrides this.
    /// </summary>
    protected virtual string GetDateNextHill(int indexHillIdInGameInfo)
    {
        return string.Empty;
    }

    /// <summary>
    /// Uses the first entry whose name matches exactly and loads "SkinsMenu/" plus its avatar.
    /// Returns null when no name matches.
    /// </summary>
    protected virtual Sprite GetSpriteHeadGeneralClassification(List<PlayerScore> playersList, string player)
    {
        Sprite headSprite = null;
        for (int i = 0; i < playersList.Count; i++)
        {
            if (playersList[i].playerName == player)
            {
                headSprite = Resources.Load<Sprite>("SkinsMenu/" + playersList[i].avatar);
                break;
            }
        }
        return headSprite;
    }

    /// <summary>
    /// Destroys the background controller's parent object, so the background instantiated in Awake
    /// goes away together with this screen.
    /// </summary>
    void OnDestroy()
    {
        if (movingBackground != null && movingBackground.gameObject != null)
        {
            Destroy(movingBackground.transform.parent.gameObject);
        }
    }
}
