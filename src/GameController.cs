/*
 * Builds a ski-jump round scene and drives its reset, pause and on-screen feedback. Awake fetches
 * shared objects, loads hill and bot data when Globals exists, spawns or reuses the hill and
 * jumper, instantiates overlays, places the K-point and record markers, then finds and hides the
 * pause panel. Start wires the reset button and landing callback, caches the info bars, and defers
 * the first ResetGamePlay to the end of the frame. Each reset puts the jumper back on the bench
 * and, with Globals present, regenerates bot jumps and shows the hill name and the first-place
 * target, which the jumper's leave-bench event hides again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameController : MonoBehaviour {
    
    protected Globals globals;
	protected UserPreferences userPreferences;
    protected RecordsManagerNew recordsManager;
   	
    public Sprite KPoint;
    public Sprite Record;
    public Sprite FirstPlace;

    protected PausePanelController pausePanel;
    protected GameObject gameCanvas;
    protected GameObject firstPlaceLine;
	protected GameObject recordObjectLine;
    protected GameObject kPointLine;
    
	protected GameObject jumpSummaryPanel;
	protected GameObject firstPlacePredictedDistancePanel;
    
	protected Text firstPlacePredictedText;
	protected GameObject seriesSummaryPanel;

	protected GameObject firstPlaceHolder;
	protected ResetHillBarTrigger hillNameBar;

    protected GameObject hotSeatName;

	private LanguageController lang;
    protected JumpQualityController jumpQualityController;
    protected LandingQualityController landingQualityController;
    protected SkiHillController skiHillController;
    protected JumpSummary jumpSummary;
    protected BenchController bench;

	protected JumperController jumper;
	protected CameraController cameraController;
    

	/// <summary>
	/// Fallback values used when no Globals object is found; InitializeHillData overwrites all
	/// three when it is.
	/// </summary>
	protected string hillName = "Planica_K200";
	protected string backButton = "Cancel";
    public float kPointDistance = 200f;
    public float recordDistance = 251f;
	protected float firstPlace = -2f;
    /// <summary>
    /// Shared scale for all three marker sprites, applied when each is created; InitializeHillData
    /// replaces only x with the hill's line scale.
    /// </summary>
    private Vector3 hillsIndicatorsScale = new Vector3(1f, 2.25f , 1f);
	
	#region SetUp Methods
    /// <summary>
    /// The order matters: hill data must be loaded before CreateHill reads hillName and before the
    /// markers read kPointDistance and recordDistance, and the pause overlay must exist before its
    /// panel is searched for.
    /// </summary>
    protected virtual void Awake()
    {
        CreateGlobalDependecies();
        LoadHillAndBotsData();
        InitializeGameRoom();
        CreateSceneDependecies();
        FindAndDeactivatePausePanel();
    }

    protected virtual void CreateGlobalDependecies()
    {
        globals = FindObjectOfType<Globals>();
        userPreferences = FindObjectOfType<UserPreferences>();
        recordsManager = Singleton<RecordsManagerNew>.instance;
    }

   

    protected virtual void LoadHillAndBotsData()
    {
        // Without Globals the field defaults above stay in force and no bot data is generated.
        if (globals != null)
        {
            InitializeHillData();
            globals.gameInfo.generateBotData();
        }
    }


    protected void InitializeGameRoom()
    {
        CreateHill();
        CreateJumper();
        CreateGameAndPausePanels();
        CreateHillPointsIdicatiors();
    }

    protected virtual void CreateSceneDependecies()
    {
        skiHillController = FindObjectOfType<SkiHillController>();
        cameraController = FindObjectOfType<CameraController>();
        bench = FindObjectOfType<BenchController>();
        jumpQualityController = FindObjectOfType<JumpQualityController>();
        landingQualityController = FindObjectOfType<LandingQualityController>();
    }

    /// <summary>
    /// The panel stays hidden until BackButtonPressAction activates it; OnGameResume hides it
    /// again.
    /// </summary>
    protected void FindAndDeactivatePausePanel()
    {
        pausePanel = FindObjectOfType<PausePanelController>();
        pausePanel.Deactivate();
    }
    #endregion

    #region Initialize Hill and its data methods
    protected virtual void InitializeHillData()
    {
        hillName = globals.gameInfo.hillPrefab;
        kPointDistance = globals.gameInfo.kPoint;
        recordDistance = recordsManager.getBestScore(globals.gameInfo.hillId);
        hillsIndicatorsScale.x = globals.gameInfo.lineScale;
    }

    /// <summary>
    /// An existing hill in the scene is reused and its root moved to the origin; otherwise hillName
    /// must name a prefab under Resources/Hills.
    /// </summary>
    protected void CreateHill()
    {
        if (FindObjectOfType<SkiHillController>() == null)
        {
            GameObject hill_prefab = Resources.Load<GameObject>("Hills/" + hillName);
            GameObject hill_object = Instantiate(hill_prefab);
            hill_object.SetActive(true);
            hill_object.name = hillName;
            hill_object.transform.position = Vector3.zero;
        }
        else
        {
            FindObjectOfType<SkiHillController>().transform.root.position = Vector3.zero;
        }
    }
    #endregion

    #region Game and pause panels
    protected void CreateGameAndPausePanels()
    {
        CreateGameOverlay();
        CreatePauseOverlay();
    }
	#endregion
    #region Hill Point Indicators
    protected void CreateHillPointsIdicatiors()
    {
        // CreateSceneDependecies runs after this in Awake, so skiHillController is still null here
        // and must be looked up first.
        ValidateSkiHillController();
        CreateKPointAndSetOnPosition();
        CreateRecordPointAndSetOnPosition();
    }

    protected void ValidateSkiHillController()
    {
        if (skiHillController == null)
        {
            skiHillController = FindObjectOfType<SkiHillController>();
        }
    }
    #endregion
    
    /// <summary>
    /// The clone is renamed so later lookups see "UI_GameCanvas" rather than the default "(Clone)"
    /// suffix.
    /// </summary>
    public virtual void CreateGameOverlay()
    {
        GameObject game_overlay = Resources.Load<GameObject>("Overlay/UI_GameCanvas");
        gameCanvas = Instantiate(game_overlay);
        gameCanvas.name = "UI_GameCanvas";
    }

    protected virtual void CreatePauseOverlay()
    {
        GameObject pause_overlay = Resources.Load<GameObject>("Overlay/UI_GamePausePanel");
        GameObject gamePauseCanvas = Instantiate(pause_overlay);
        gamePauseCanvas.name = "UI_GamePausePanel";
    }
    
    /// <summary>
    /// LoadInfoBars needs gameCanvas, which Awake created; the assignment with = replaces any
    /// delegate already set on the jumper.
    /// </summary>
    protected virtual void Start()
    {
        
		AddResetButtonListener();
        CreateJumpSummaryPanel();
        CreateSeriesSummaryPanel();

        jumper.OnPlayerLanded = OnPlayerLandedDelegate;
        jumper.SetJumperStatisticsFromUserPreferences();
        DeactivateResetButtonInHotseatGameType();
        LoadInfoBars();
        if (globals != null) globals.gameInfo.setJumperController(jumper);
        
        // Waiting for end of frame lets the reset run after the other Start methods of this frame.
        StartCoroutine(DelayedResetGamePlay());
    }

    protected void DeactivateResetButtonInHotseatGameType()
    {
        // Any exception in this block, such as a null globals or no active object named Retry, is
        // caught and only logged.
        try
        {
            if(globals.gameInfo.gameType == GameType.HOTSEAT){
                // GameObject.Find only returns active objects, so Retry must be active at this
                // point.
                GameObject.Find("Retry").SetActive(false);
            }
        }catch
        {
            Debug.Log("Null Pointer Exception: Globals no exists in current context");
        }
    }

    protected void AddResetButtonListener()
    {
        Button resetButton = GameObject.Find("ResetButton").GetComponent<Button>();
        resetButton.onClick.AddListener(ResetGamePlay);
    }

	/// <summary>
	/// Shows the summary canvas hidden by CreateJumpSummaryPanel and passes the jumper's results
	/// together with the hill size and K-point from Globals.
	/// </summary>
	public virtual void OnPlayerLandedDelegate()
    {
        jumpSummary.GetComponent<Canvas>().enabled = true;
        jumpSummary.SummarizeJump(jumper.jumpStrength, jumper.jumpQuality, jumper.landType, globals.gameInfo.hillSize, globals.gameInfo.kPoint, jumper.jumpDistance);
    }

    protected virtual void CreateJumpSummaryPanel()
    {
        GameObject jump_summary = Resources.Load<GameObject>("UI/UI_JumpSummary");
        jumpSummaryPanel = Instantiate(jump_summary);
        jumpSummary = jumpSummaryPanel.GetComponent<JumpSummary>();
        jumpSummary.GetComponent<Canvas>().enabled = false;
    }

    /// <summary>
    /// The instance keeps its default "(Clone)" name, which OnBackButtonPressed searches for.
    /// </summary>
    protected virtual void CreateSeriesSummaryPanel()
    {
        GameObject series_summary = Resources.Load<GameObject>("UI/UI_SeriesSummary");
        seriesSummaryPanel = Instantiate(series_summary);
        seriesSummaryPanel.GetComponent<Canvas>().enabled = false;
    }

    IEnumerator DelayedResetGamePlay()
    {
        yield return new WaitForEndOfFrame();
        ResetGamePlay();
    }

    /// <summary>
    /// Update keeps running while Time.timeScale is 0, so the back button is still read during a
    /// pause.
    /// </summary>
    protected void Update()
    {
        if (Input.GetButtonUp(backButton))
        {
            OnBackButtonPressed();
        }
    }

    public virtual void OnBackButtonPressed()
    {
        GameObject series_summary = GameObject.Find("UI_SeriesSummary(Clone)");
        // Back presses are ignored while the series summary is visible.
        if (series_summary != null && series_summary.GetComponent<Canvas>().enabled) return;
        BackButtonPressAction();
    }

    public virtual void BackButtonPressAction()
    {
        // Ignored while the loading canvas animates; otherwise the jumper is disabled, time
        // frozen, a button sound played and the pause panel shown.
        if (FindObjectOfType<LoadingCanvasController>().isAnimating) return;
        PauseGame();
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
        pausePanel.OnActivate();
    }

    protected void PauseGame()
    {
        jumper.DisableJumper();
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Reverses PauseGame: hides the panel, resumes every AudioSource in the scene, restores normal
    /// time and re-enables the jumper.
    /// </summary>
    public virtual void OnGameResume()
    {
        pausePanel.Deactivate();
        UnPauseAllAudioSources();
        Time.timeScale = 1f;
        jumper.EnableJumper();
    }

    protected void UnPauseAllAudioSources()
    {
        foreach (AudioSource audio_source in FindObjectsOfType(typeof(AudioSource)) as AudioSource[])
        {
            audio_source.UnPause();
        }
    }
    
    /// <summary>
    /// A jumper already in the scene is reused, otherwise Resources/Jumper/Jumper is instantiated;
    /// both are renamed to "Jumper".
    /// </summary>
    protected void CreateJumper()
    {
		GameObject jumper_object = null;
        if (FindObjectOfType<JumperController>() == null)
        {
            GameObject jumper_prefab = Resources.Load<GameObject>("Jumper/Jumper");
            jumper_object = Instantiate(jumper_prefab);
        }
        else
        {
            jumper_object = FindObjectOfType<JumperController>().gameObject;
        }
        jumper_object.name = "Jumper";
        jumper = jumper_object.GetComponent<JumperController>();
    }

	/// <summary>
	/// Also bound to the reset button in AddResetButtonListener. Without Globals only the skin is
	/// set, straight through SpineAttachmentController, and no info bars are shown.
	/// </summary>
	public virtual void ResetGamePlay()
    {
        cameraController.resetCameraFOV();
        ResetJumperToDefaultState();
        HideJumpSummaryPanel();

        if (globals != null)
        {
            globals.gameInfo.setSkin();
            SetCurrentUserNameInHotseatMode();
            ShowCurrentHillName();
            ShowFirstPlace();
        }
        else
        {
            jumper.GetComponent<SpineAttachmentController>().SetCurrentPlayerSkin();
        }
    }

    protected void ResetJumperToDefaultState()
    {
        // The bench's z is forced to 0.9 in its Awake, so the jumper takes that depth too;
        // rotation is only around z, using the bench's angle.
        jumper.transform.position = bench.transform.position;
        jumper.transform.eulerAngles = new Vector3(0, 0, bench.getBenchAngle());
        jumper.ResetJumperState();
        jumper.gameObject.GetComponent<JumperInputController>().SetWaitingForTouchesRelease();
    }

    protected void HideJumpSummaryPanel()
    {
        // The Exit trigger is sent only when the summary's first animator is in its Enter state on
        // layer 0; in any other state nothing happens.
        if (jumpSummaryPanel != null)
        {
            Animator jump_summary_animator = jumpSummaryPanel.GetComponentInChildren<Animator>();
            if (jump_summary_animator != null)
            {
                if (jump_summary_animator.GetCurrentAnimatorStateInfo(0).IsName("Enter"))
                {
                    jump_summary_animator.SetTrigger("Exit");
                }
            }
        }
    }

    protected void SetCurrentUserNameInHotseatMode()
    {
        if (globals.gameInfo.gameType == GameType.HOTSEAT)
        {
            GameObject playerNameObject = hotSeatName;
            playerNameObject.SetActive(true);
            playerNameObject.GetComponent<Animator>().SetTrigger("MoveIn");
            playerNameObject.GetComponentInChildren<Text>().text = globals.gameInfo.getHumanData().playerName;
        }
    }

    protected void ShowCurrentHillName()
    {
        hillNameBar.SetHillData(globals.gameInfo.kPoint, globals.gameInfo.hillName);
        hillNameBar.ShowHillName();
    }

    /// <summary>
    /// The panel is hidden first, so it stays hidden in the finish round, for the first hotseat
    /// jumper, and when no positive prediction exists. Bot jumps are generated anew on each reset
    /// before that.
    /// </summary>
    protected virtual void ShowFirstPlace()
    {
        firstPlacePredictedDistancePanel = firstPlaceHolder;
        firstPlacePredictedDistancePanel.SetActive(false);

        if (globals.gameInfo.roundType != RoundType.FINISH)
        {
            globals.gameInfo.generateJumpForBots();
            globals.gameInfo.clearHumanPlayerData();

            if (!IsFirstPersonJumpingInHotSeatMode())
            {
                PredictAndShowDistanceNeedForFirstPlace();
            }
        }
    }

    protected void PredictAndShowDistanceNeedForFirstPlace()
    {
        float predictedDistanceForFirstPlace = globals.gameInfo.predictFirstPlace();

        // A prediction of zero or below shows nothing and leaves any first-place line from an
        // earlier reset where it was.
        if (predictedDistanceForFirstPlace > 0)
        {
            ShowPredictedDistancePanelForFirstPlace(predictedDistanceForFirstPlace);
            CreateForFirstPlaceLine(predictedDistanceForFirstPlace);
        }
    }

    protected bool IsFirstPersonJumpingInHotSeatMode()
    {
        // True only for the human with id 0 in the first series of a hotseat game.
        return globals.gameInfo.gameType == GameType.HOTSEAT && globals.gameInfo.roundType == RoundType.SERIES1 && globals.gameInfo.turnHumanId == 0;
    }

    protected void ShowPredictedDistancePanelForFirstPlace(float perdictedDistanceForFirstPlace)
    {
        firstPlacePredictedDistancePanel.SetActive(true);
        firstPlacePredictedDistancePanel.GetComponent<Animator>().SetTrigger("MoveIn");
        // The float is formatted with the current culture, e.g. 215.5 gives "215.5 m" or "215,5
        // m".
        firstPlacePredictedText.text = perdictedDistanceForFirstPlace.ToString() + " m";
    }

    protected void CreateKPointAndSetOnPosition()
    {	
    	// The marker is created once; later calls only move it. If the slope lookup fails it lands
    	// at (999, 999, 999), far from the hill.
    	if (kPointLine == null)
    	{
            CreateAndSetDefaultValuesForKPoint();
    	}

        Vector3 kPointPosition = skiHillController.CalculatePositionOnSlopeDistance(kPointDistance);
        kPointLine.transform.position = kPointPosition;
    }

    protected void CreateAndSetDefaultValuesForKPoint()
    {
        kPointLine = new GameObject("KPointObject");
        SpriteRenderer kPointRenderer = kPointLine.AddComponent<SpriteRenderer>();
        kPointRenderer.sprite = KPoint;
        // All three markers share this 42 degree tilt and hillsIndicatorsScale.
        kPointLine.transform.eulerAngles = new Vector3(0f, 0f, 42f);
        kPointLine.transform.localScale = hillsIndicatorsScale;
    }

	public void CreateRecordPointAndSetOnPosition()
	{
		if(recordObjectLine == null)
		{
            CreateRecordLineObject();
		}

		Vector3 pointPosition = skiHillController.CalculatePositionOnSlopeDistance(recordDistance);
		recordObjectLine.transform.position = pointPosition;
	}

    protected void CreateRecordLineObject()
    {
        recordObjectLine = new GameObject("RecordObject");
        SpriteRenderer kPointRenderer = recordObjectLine.AddComponent<SpriteRenderer>();
        kPointRenderer.sprite = Record;
        recordObjectLine.transform.eulerAngles = new Vector3(0f, 0f, 42f);
        recordObjectLine.transform.localScale = hillsIndicatorsScale;
    }

	public virtual void CreateForFirstPlaceLine (float distance)
	{
		if (firstPlaceLine == null)
		{
            CreateFirstPlaceLine();
		}

        // May be reached before Start's lookups, so the hill controller is checked again.
        ValidateSkiHillController();
        
		Vector3 pointPosition = skiHillController.CalculatePositionOnSlopeDistance(distance);
		firstPlaceLine.transform.position = pointPosition;
	}
    
    protected void CreateFirstPlaceLine()
    {
        firstPlaceLine = new GameObject("FirstPlaceLine");
        SpriteRenderer kPointRenderer = firstPlaceLine.AddComponent<SpriteRenderer>();
        kPointRenderer.sprite = FirstPlace;
        firstPlaceLine.transform.eulerAngles = new Vector3(0f, 0f, 42f);
        firstPlaceLine.transform.localScale = hillsIndicatorsScale;
    }

    public virtual void OnJumperJump()
    {
		if (jumpQualityController == null)
		{
            return;
		}

        // The quality animation plays only while two touches are active on the jumper's input
        // controller.
        if (jumper != null && jumper.gameObject.GetComponent<JumperInputController>().TwoTouchesActive())
        {
            jumpQualityController.PlayQualityAnimation(jumper.jumpStrength, jumper.jumpQualitySign);
        }
    }

    public virtual void OnPlayerLanded()
    {
        // A landing quality of exactly 1 plays no animation.
        if (jumper != null && landingQualityController != null && jumper.onLandingQualityPercent != 1f)
        {
            landingQualityController.PlayQualityAnimation(jumper.onLandingQualityPercent);
        }
    }


    /// <summary>
    /// Hides the three bars that ResetGamePlay showed, as soon as the jumper leaves the bench.
    /// </summary>
    public virtual void OnJumperLeaveBench()
    {
        HideFirstPlacePrediction();
        HideHillNameBar();
        HideHotSeatPlayerName();
    }

    protected void HideFirstPlacePrediction()
    {
        // A null firstPlaceHolder, before LoadInfoBars ran, is caught and logged here.
        try
        {
            if (firstPlaceHolder.activeInHierarchy)
            {
                firstPlaceHolder.GetComponent<Animator>().SetTrigger("MoveOut");
            }
        }
        catch
        {
            Debug.Log("Null Pointer Exception : Globals no exists in Hide First Place Window");
        }
    }

    protected void HideHillNameBar()
    {
        if (hillNameBar.gameObject.activeInHierarchy)
        {
            hillNameBar.HideHillName();
        }
    }

    protected void HideHotSeatPlayerName()
    {
        if (hotSeatName.activeInHierarchy)
        {
            hotSeatName.GetComponent<Animator>().SetTrigger("MoveOut");
        }
    }


    /// <summary>
    /// GameObject.Find sees only active objects, so "FirstPlace" must be found here before
    /// ShowFirstPlace deactivates it; the holder is cached for that reason. hotSeatName is found
    /// through Transform.Find, which also finds inactive children, and without a slash only matches
    /// a direct child of the game canvas.
    /// </summary>
    public void LoadInfoBars()
    {
		lang = FindObjectOfType<LanguageController>();
		hillNameBar = FindObjectOfType<ResetHillBarTrigger>();
		firstPlaceHolder = GameObject.Find("FirstPlace");
		firstPlacePredictedText = firstPlaceHolder.transform.Find("RightPanel").GetComponentInChildren<Text>();
        hotSeatName = gameCanvas.GetComponent<RectTransform>().Find("HotSeatPlayerName").gameObject;
	}
}
