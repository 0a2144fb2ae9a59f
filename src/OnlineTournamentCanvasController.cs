/*
 * Runs the online tournaments screen. Data arrives through SendTournamentsData, and
 * CreateTournamentsPanelsInLobby then builds one panel per tournament in a lobby container, marks
 * the ones the user joined and initializes them. Once every panel has reported through
 * IncrementNumberOfInitializedPanels or DeletePanel, the finished set replaces the visible grid
 * and is sorted. The canvas fades in on Awake, shows a loading indicator until the first grid is
 * ready, refetches tournaments after a long pause, and fades out and destroys itself on back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;

public class OnlineTournamentCanvasController : MonoBehaviour, IBackAction
{
	/// <summary>
	/// Defaults to closing the screen, the same as the back button.
	/// </summary>
	public UnityAction onConnectionProblemAction;
	[HideInInspector]
	public OnlineTournamentRanking onlineTournamentRanking;
    private CanvasGroup canvasGroup;
    private Transform gridContent;
	private Transform gridLobbyContent;
    private NetworkOnlineTournamentsList tournamentsData;
    private List<GameObject> gridPanels;
    private List<GameObject> gridPanelsLobby;
    private bool updatingPanels;
    /// <summary>
    /// Cleared once a grid has been set up, so a fade-in that completes later spawns no indicator.
    /// </summary>
    private bool loadingIndicatorRequired = true;
    private GameObject loadingIndicator;
	/// <summary>
	/// Records when the app was last paused. On resume the elapsed time is compared with
	/// minTimeOfMinimazeApp, which is in seconds.
	/// </summary>
	private System.DateTime lastKnownTime = System.DateTime.UtcNow;
	private float minTimeOfMinimazeApp = 10f; 

	/// <summary>
	/// Counts the lobby panels that have not yet finished initializing. When it reaches zero, the
	/// lobby set replaces the visible grid.
	/// </summary>
	private int panelsWaitingForInitialization; 

    //////////////////////////////////////////////////////////////////////////
    // MONOBEHAVIOUR
    //////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        DefineConnections();
        FadingCanvasTween(0f);
        FadeInCanvas();

		Singleton<Globals>.instance.backManager.RegisterObject (this);
        gridPanels = new List<GameObject>();
		gridPanelsLobby = new List<GameObject> ();

        onConnectionProblemAction = new UnityAction(OnBackAction);
		onlineTournamentRanking = GetComponent<OnlineTournamentRanking> ();

    }

	public void SendTournamentsData(NetworkOnlineTournamentsList data)
    {
        // Must run before CreateTournamentsPanelsInLobby, which reads tournamentsData.
        tournamentsData = data;
		onlineTournamentRanking.TournamentsDataUpdate (data);
    }


    public void ResetUpdatingTournamentsData()
    {
        GetComponent<OnlineTournamentsServerCommunication>().ResetUpdatingTournamentsDataCoroutine();
    }

    public void GetActiveTournaments()
    {
        GetComponent<OnlineTournamentsServerCommunication>().GetActiveTournaments();
    }


    #region TournamentsInGrid

    public void CreateTournamentsPanelsInLobby(List<int> tournamentScores)
    {
        // The counter is set before any panel is initialized, so early reports cannot bring it to
        // zero before all panels exist.
        panelsWaitingForInitialization = tournamentsData.tournaments.Count;
        // With no tournaments no panel reports back, so the grid is set up at once.
        if (panelsWaitingForInitialization == 0)
        {
            SetUpGridWithPanelsInLobby();
        }

        // instantiate panels
        for (int i = 0; i < tournamentsData.tournaments.Count; i++)
        {
            GameObject panel = Instantiate(Resources.Load("OnlineTournaments/OnlineTournamentGridPanel"), gridLobbyContent) as GameObject;
            OnlineTournamentGridPanel panelData = panel.GetComponent<OnlineTournamentGridPanel>();
            panelData.tournamentCanvasController = this;
            panelData.SendTournamentData(tournamentsData.tournaments[i],tournamentScores);
			gridPanelsLobby.Add (panel);
        }

        // Participation is marked before InitializePanel runs, so each panel already knows it when
        // it initializes.
        SetUserParticipationInTournaments();

        // Walking backwards keeps the remaining indices valid if a panel removes itself from
        // gridPanelsLobby through DeletePanel while initializing.
        for(int i = gridPanelsLobby.Count - 1; i >= 0; i--)
        {
            gridPanelsLobby[i].GetComponent<OnlineTournamentGridPanel>().InitializePanel();
        }
	}

	public void IncrementNumberOfInitializedPanels ()
	{	
		panelsWaitingForInitialization --;
		if (panelsWaitingForInitialization == 0)
		{
			SetUpGridWithPanelsInLobby ();
		}
	}

    public void DeletePanel(GameObject panel)
    {
		if (gridPanelsLobby != null)
		{
			gridPanelsLobby.Remove (panel);
		}

        // A deleted panel counts as initialized, so the pending count still reaches zero.
        DestroyImmediate(panel);

		IncrementNumberOfInitializedPanels ();
    }
    #endregion


	//////////////////////////////////////////////////////////////////////////
	// PRIVATE METHODS
	//////////////////////////////////////////////////////////////////////////
			
	private void SetUpGridWithPanelsInLobby()
	{
		// Swaps the visible grid for the lobby set. Old grid panels are destroyed, lobby panels
		// are reparented into gridContent, and the lobby list is emptied for the next refresh.
		loadingIndicatorRequired = false;
		if(loadingIndicator != null)
		{
			Destroy(loadingIndicator);
		}

		// destroy all panels (If there are any) in grid
		foreach(GameObject panel in gridPanels)
		{
			Destroy(panel.gameObject);
		}

		gridPanels.Clear ();


		foreach(GameObject panel in  gridPanelsLobby)
		{
			panel.transform.parent = gridContent;
			gridPanels.Add (panel);
		}


		gridPanelsLobby.Clear ();

		SortPanels ();
	}

    private void SetUserParticipationInTournaments()
    {
        for(int i = 0; i < gridPanelsLobby.Count;i++)
        {
            // A panel is marked when its tournament id appears anywhere in user_tournaments.
            for(int j = 0;j < tournamentsData.user_tournaments.Count; j++)
            {
                if(gridPanelsLobby[i].GetComponent<OnlineTournamentGridPanel>().GetTournamentData().id == tournamentsData.user_tournaments[j])
                {
                    gridPanelsLobby[i].GetComponent<OnlineTournamentGridPanel>().SetUserAsParticipating();
                }
            }
        }
    }

    private void SpawnLoadingIndicator()
    {
        if(loadingIndicatorRequired)
        {
                
            loadingIndicator = Instantiate(Resources.Load("LoadingIndicatorDark"), transform) as GameObject;
            loadingIndicator.GetComponent<LoadingIndicatorController>().SetIndicatorAppearance(true);
        }
    }

    private void SortPanels()
    {
        // Jump is the only state sorted first, and panels in it are ordered by TimeLeft ascending,
        // so 2 minutes left comes before 5. Every other panel follows, ordered by
        // TimeLeftToRegistrationEnd.
        OnlineTournamentGridPanel.State[] availableStates = new OnlineTournamentGridPanel.State[] { OnlineTournamentGridPanel.State.Jump };
        List<OnlineTournamentGridPanel> sortedPanels = new List<OnlineTournamentGridPanel>();
		List<OnlineTournamentGridPanel> panels = new List<OnlineTournamentGridPanel> ();

		// jumping first
		foreach(GameObject gridPanel in  gridPanels)
		{
			panels.Add (gridPanel.GetComponent<OnlineTournamentGridPanel> ());		
		}


		foreach(OnlineTournamentGridPanel.State x in availableStates)
        {
			
			var activeTournaments = panels.FindAll (panel => panel.PanelState == x).OrderBy(p => p.TimeLeft);
            sortedPanels.AddRange(activeTournaments);
        }

		var otherTournaments = panels.FindAll (panel => panel.PanelState != OnlineTournamentGridPanel.State.Jump).OrderBy (p => p.TimeLeftToRegistrationEnd);
		sortedPanels.AddRange (otherTournaments);

		for(int i = 0; i < sortedPanels.Count;i++)
		{
			// The sibling index sets the display order in the grid.
			sortedPanels [i].transform.SetSiblingIndex (i);
		}
    }

    private void DefineConnections()
    {
        canvasGroup = GetComponent<CanvasGroup> ();
        gridContent = base.transform.FindDeepChild("GridContent");
		gridLobbyContent = base.transform.FindDeepChild ("GridLobbyContent");
    }

    #region Events
    public void OnBackButtonPressed()
    {
        FadeOutCanvas();
    }

    public void OnBackAction()
    {
        OnBackButtonPressed();
    }

	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			lastKnownTime = System.DateTime.UtcNow;
		}
		else
		{
			// A pause longer than 10 seconds refetches tournaments. Resuming after 12 s refreshes,
			// while resuming after 8 s does not.
			double timeDiff =  (System.DateTime.UtcNow - lastKnownTime).TotalSeconds;
			if (timeDiff > minTimeOfMinimazeApp) 
			{
				GetActiveTournaments ();
			}
		}
	}

    #endregion


    #region Animations
    private void FadeInCanvas()
    {
        iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "onupdate", "FadingCanvasTween", "time", 0.2f, "oncomplete", "OnFadeInCanvasCompleted"));
    }


    private void FadeOutCanvas()
    {
		// Records which menu to return to before the fade-out starts.
		LastActiveMenu.Set (LastActiveMenu.Menu.RankingRivalry);
        iTween.ValueTo (gameObject, iTween.Hash ("from", 1f, "to", 0f, "onupdate", "FadingCanvasTween", "time", 0.15f, "oncomplete", "OnFadeOutCanvasCompleted"));
    }

    private void FadingCanvasTween(float alpha)
    {
        canvasGroup.alpha = alpha;
    }
    #endregion

    private void OnFadeInCanvasCompleted()
    {
        SpawnLoadingIndicator();
    }

    private void OnFadeOutCanvasCompleted()
    {
        Destroy(this.gameObject);
    }



}
