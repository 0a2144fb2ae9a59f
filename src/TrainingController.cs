/*
 * Runs the training room on top of the shared GameController: it builds the jumper, hill, overlay
 * panels and hill point markers, wires the training options and reset buttons, and shows a jump
 * summary after each landing. Awake creates the scene objects and reads the hill prefab, K-point
 * and best score from Globals when that object exists; Start, which Unity runs after every Awake,
 * finds the bench and jump quality controller and then resets play. The anyPanelActive flag blocks
 * the back button while the options panel or back flow is open and is cleared when the game
 * resumes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrainingController: GameController
{
	
	private GameObject trainingPanel;
	private Button trainingOptionsButton;
	private JumpSummary sumary;
	private bool anyPanelActive;

	void Awake()
	{
		//attach objects
		cameraController	= FindObjectOfType<CameraController>();
		globals 		    = FindObjectOfType<Globals>();
		userPreferences		= FindObjectOfType<UserPreferences>();

		// recordsManager is read only inside the Globals check below; without Globals the hill
		// name, K-point and record keep their earlier values.
		recordsManager      = RecordsManagerNew.instance;

		if (globals != null) { 
			hillName			= globals.gameInfo.hillPrefab;
			kPointDistance		= globals.gameInfo.kPoint;
			recordDistance      = recordsManager.getBestScore(globals.gameInfo.hillId);
		}

		// Must run before the button lookup below, because CreateTrainingOptionsButton is what
		// creates the object named TrainingOptions that GameObject.Find searches for.
		InitializeGameRoom();
		pausePanel		    = FindObjectOfType<PausePanelController> ();
		pausePanel.Deactivate ();

		GameObject trainingOptionsButtonObject = GameObject.Find("TrainingOptions");
		if ( trainingOptionsButtonObject != null)
		{
			trainingOptionsButton = trainingOptionsButtonObject.GetComponent<Button>();
			trainingOptionsButton.onClick.AddListener(OnTrainingButtonPressed);
		} else  { 
			Debug.Log("No button");
			var exception = new UnityException ("Przycisk treningu nie istnieje na scene");
		}
		jumper.SetJumperStatisticsFromUserPreferences ();
		// Each landing now calls ShowJumpResult for as long as this controller lives.
		jumper.OnPlayerLanded += ShowJumpResult;

		TurnOffCrowdVisibility();
	}

	void Update()
	{
		if (Input.GetButtonUp(backButton))
		{
			OnBackButtonPressed();
		}
	}

	void Start()
	{
	    bench				= FindObjectOfType<BenchController>();
		jumpQualityController = FindObjectOfType<JumpQualityController>();

		// The reset button is found by name, so the scene must contain an active object called
		// ResetButton with a Button component.
		Button resetButton = GameObject.Find("ResetButton").GetComponent<Button>();
		resetButton.onClick.AddListener(ResetGamePlay);

		jumper.GetComponent<SpineAttachmentController>().SetCurrentPlayerSkin();

		LoadInfoBars();
		
		// Called last so the bench and jump quality controller found above are already assigned.
		ResetGamePlay();
	}

	protected void InitializeGameRoom() 
	{
	    CreateJumper();
		CreateHill();
		CreateOverlay();
		CreateHillPointsIdicatiors();
	}

	protected void CreateOverlay() {
		CreateGameAndPausePanels();
		CreateTrainingOptionsButton();
	    CreateTrainingOptionsPanel();
		CreateTrainingJumpSummaryPanel();
	}

	protected void CreateTrainingOptionsButton()
	{
	    GameObject TrainingOptionsButtonPrefab = Resources.Load<GameObject>("Overlay/UI_TrainingOptionsButton");
		// The button is parented to the game canvas, while the options panel and jump summary
		// below are created at the scene root.
		GameObject TrainingOptionsButtonObject = Instantiate(TrainingOptionsButtonPrefab, gameCanvas.transform);
		TrainingOptionsButtonObject.name = "TrainingOptions";
	}

	protected void CreateTrainingOptionsPanel()
	{
	    GameObject trainingOptionsPrefab = Resources.Load<GameObject>("Overlay/UI_TrainingOptions");
		trainingPanel = Instantiate(trainingOptionsPrefab);
		trainingPanel.name = "UI_TrainingPanel";
	}

	protected void CreateTrainingJumpSummaryPanel()
	{
		GameObject trainingJumpSummaryPrefab = Resources.Load("UI/UI_JumpSummaryTraining") as GameObject;
		sumary = Instantiate(trainingJumpSummaryPrefab).GetComponent<JumpSummary>();
		// The summary starts with its canvas hidden.
		sumary.GetComponent<Canvas>().enabled = false;
		sumary.gameObject.name = "UI_JumpSumaryTraining";
	}

	public void OnTrainingButtonPressed()
	{
 		if ( trainingPanel == null)
 		{
 		    return;
 		}
		
		try
		{
		    // Any exception while pausing, triggering the animator or finding the audio controller
		    // is logged and swallowed; if it happens after the next line, anyPanelActive stays
		    // true and the back button stays blocked.
		    PauseGame();
			anyPanelActive = true;
		    trainingPanel.GetComponent<Animator>().SetTrigger("Apear");
		    FindObjectOfType<AudioController>().StopAllSounds();
		}
		catch( Exception e)
		{
			Debug.Log("Error occurred on training button pressed in training room.");
		}
	}

	public override void OnGameResume()
	{
		FindObjectOfType<AudioController>().Play("snd_button");
		anyPanelActive = false;
		base.OnGameResume();
	}

	public void OnGameResumeWithStateReset()
	{
		FindObjectOfType<AudioController>().Play("snd_button");
		anyPanelActive = false;
		OnGameResume();
		// The reset runs after the resume, so play restarts from the initial state rather than
		// from the paused moment.
		ResetGamePlay();
	}

	public void OnBackButtonPressed()
	{
		// After one press further back presses are ignored until OnGameResume clears the flag.
		if(anyPanelActive){
			return;
		}
		anyPanelActive = true;
		base.OnBackButtonPressed();
	}

	public void ShowJumpResult()
	{
		Debug.Log("Showing jump result");
		sumary.SummarizeJump(jumper.jumpStrength, jumper.jumpQuality, jumper.landType, 200, 200, jumper.jumpDistance);
	}

	protected void TurnOffCrowdVisibility()
	{
		// Hides the crowd by disabling every child SpriteRenderer; scenes without an object named
		// Crowd are left as they are.
		GameObject crowdObj = GameObject.Find("Crowd");

		if (crowdObj == null)
		{
			return;
		}

		SpriteRenderer[] renderers = crowdObj.transform.GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer rend in renderers)
		{
			rend.enabled = false;
		}
	}
	
}
