/*
 * Controls the story-mode screen: a map and competition tab pair, a fade driven by one progress
 * value, and a slide-in motion for the countries panel. SetAnimationProgress ties alpha,
 * interactivity, content offset and canvas visibility to that 0 to 1 value. FadeIn and FadeOut
 * show or hide the screen at once and start or stop the panel motion. The regions scroll position
 * is saved to and restored from UserPreferences.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStoryModeController : MonoBehaviour 
{
	#region private fields
	private CanvasGroup canvasGroup;
	#endregion

	#region accessors
	/// <summary>
	/// True whenever the last progress set is above zero, even mid-fade.
	/// </summary>
	public bool Visible
	{ 
		get
		{
			return animationProgress > 0f;
		}
	}
	#endregion

	#region private fields
	[SerializeField]
	private RectTransform movableContent;
	[SerializeField]
	private float animationTime;
	/// <summary>
	/// Starts at 1, so Awake leaves the screen fully visible and interactable.
	/// </summary>
	private float animationProgress = 1f;
	[SerializeField]
	private Vector2 fadeOutOffset = Vector2.zero;
	private Transform panelTransform;
	/// <summary>
	/// finalPanelPosition is the panel's position as placed in the scene; initialPanelPosition adds
	/// the shared motion offset to it.
	/// </summary>
	private Vector3 initialPanelPosition;
	private Vector3 finalPanelPosition;
	private List<Button> buttonsInMovableContent = new List<Button>();

	private ScrollRect regionsScrollRect;

	/// <summary>
	/// Set true on fade-out and once the panel motion reaches 1.
	/// </summary>
	private bool animationEnded;
	#endregion

	private Transform mapPanel;
	private Transform competitionPanel;

	private AdaptiveTopButton mapButton;
	private AdaptiveTopButton competitionButton;

	void Awake () 
	{
		mapPanel = 			transform.FindDeepChild("UI_CountriesScroll");
		mapButton = 		transform.FindDeepChild("MapBookmark").GetComponent<AdaptiveTopButton>();
		// The map tab starts selected.
		mapButton.SetActive(true, true);

		competitionButton = transform.FindDeepChild("CompetitionBookmark").GetComponent<AdaptiveTopButton>();
		competitionPanel = 	transform.FindDeepChild("Competition");                   

		canvasGroup = GetComponent<CanvasGroup>();
		SetAnimationProgress(animationProgress);

		panelTransform = transform.FindDeepChild("UI_CountriesScroll");
		finalPanelPosition = panelTransform.GetComponent<RectTransform>().anchoredPosition;
		initialPanelPosition = finalPanelPosition + UnifiedPanelAnimation.GetMotionValues();

        regionsScrollRect = GetComponentInChildren<ScrollRect>();

		animationEnded = true;
	
	}

	void Start () 
	{
		//Gets buttons connected to movabelContent
		Transform transformContent = movableContent.FindDeepChild("UI_Countries");
		// Collects one Button per direct child of UI_Countries, so SetButtonsState can toggle them
		// during fades.
		for ( int i = 0; i < transformContent.childCount; i++)
		{
			Button button = transformContent.GetChild(i).GetComponent<Button>();
			buttonsInMovableContent.Add(button);
		}	
		// Restores the last saved horizontal scroll position.
		SetScrollRectPosition();
	}

	public void OnMapButtonPressed()
	{
		// Acts only when the map tab is not already selected, so repeated presses neither replay
		// the sound nor rewrite LastActiveMenu.
		if(!mapButton.IsActive)
		{
			mapButton.SetActive(true, true);
			competitionButton.SetActive(false, true);
			mapPanel.gameObject.SetActive(true);
			competitionPanel.gameObject.SetActive(false);
			Singleton<AudioController>.instance.Play("snd_button", null, false, false);
			LastActiveMenu.Set(LastActiveMenu.Menu.Regions);
		}
	}

	public void OnCompetitionButtonPressed()
	{
		// Mirror of OnMapButtonPressed for the competition tab.
		if(!competitionButton.IsActive)
		{
			competitionButton.SetActive(true, true);
			mapButton.SetActive(false, true);
			mapPanel.gameObject.SetActive(false);
			competitionPanel.gameObject.SetActive(true);
			Singleton<AudioController>.instance.Play("snd_button", null, false, false);
			LastActiveMenu.Set(LastActiveMenu.Menu.Competitions);
		}
	}

	private void SetButtonsState(bool isEnabled)
	{
		for( int i = 0; i < buttonsInMovableContent.Count; i++)
		{
			buttonsInMovableContent[i].interactable = isEnabled;
		}
	}
		
	#region fade
	[ContextMenu("Fade In")]
	public void FadeIn()
	{
		SetButtonsState(true);

		GetComponent<Canvas>().enabled = true;
		canvasGroup.alpha = 1f;
		// Places the panel at the motion's value-0 position before the shared panel animation
		// starts on this object; the canvas stays non-interactable until the motion value is
		// exactly 1.
		PanelMotionTween(0f);
		UnifiedPanelAnimation.StartMotion(gameObject);
	}

	[ContextMenu("Fade Out")]
	public void FadeOut()
	{
		SetButtonsState(false);

		// Stopping tweens on this object keeps a running panel motion from moving it after it is
		// hidden.
		iTween.Stop(gameObject);
		GetComponent<Canvas>().enabled = false;
		canvasGroup.alpha = 0f;
		animationEnded = true;
	}
	#endregion

	#region setters
	public void SetAnimationProgress(float progress)
	{
		animationProgress = progress;
		canvasGroup.alpha = animationProgress;
		// Only exactly 1 enables interaction. With fadeOutOffset (0,-100), progress 0.5 gives
		// alpha 0.5, content at (0,-50), and a shown but non-interactable canvas.
		canvasGroup.interactable = progress == 1f;
		movableContent.anchoredPosition = Vector2.Lerp(fadeOutOffset, Vector2.zero, animationProgress);
		GetComponent<Canvas>().enabled = animationProgress > 0f;
		// animationRunning is true strictly between 0 and 1.
		FindObjectOfType<MainMenuOverlayController>().animationRunning = ( ( progress != 0.0f ) && ( progress != 1.0f ) );
	}

	private void PanelMotionTween(float value)
	{
		panelTransform.GetComponent<RectTransform>().anchoredPosition = UnifiedPanelAnimation.CalculateMotion(
			initialPanelPosition, finalPanelPosition, value );
		// Values of 1 or more mark the motion finished, but interaction turns on only at exactly
		// 1.
		if (value >= 1f)
		{
			animationEnded = true;
		}

		canvasGroup.interactable = value == 1f;
	}
	#endregion

	#region getters
	public bool IsAnimationEnded()
	{
		return animationEnded;
	}
	#endregion

    #region serialize

    public void SerializeScrollRectPosition()
    {
        UserPreferences preferences = FindObjectOfType<UserPreferences>();
        // Only the horizontal position is stored; SetScrollRectPosition restores it with the
        // vertical part set to 0.
        preferences.playerData.regionsScrollRectPosition = regionsScrollRect.normalizedPosition.x;
        preferences.Save( false );
    }

    private void SetScrollRectPosition()
    {
        float savedContinentPositionInScrollrect = FindObjectOfType<UserPreferences>().playerData.regionsScrollRectPosition;
        regionsScrollRect.normalizedPosition = new Vector2(savedContinentPositionInScrollrect, 0);
    }

    #endregion
}
