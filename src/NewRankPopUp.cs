/*
 * Drives the rank-up pop-up. On Awake it finds its child widgets, parses the tier colors, shows
 * the previous rank icon with the new rank's name, and registers with the back manager. Animator
 * events then move it along: OnAppearCanvasEndEvent starts the spine effect and the ChangeRank
 * trigger, and OnChangeRankEvent swaps in the new icon. OnShowRankGlowEvent starts an endless
 * randomized glow pulse, and OnPanelDisappear hands control to OnPanelDestroy before destroying
 * the pop-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class NewRankPopUp : MonoBehaviour, IBackAction {

	public System.Action OnPanelDestroy;
	
	private Image rankImage;
	private Image rankImageShadow;
	private Sprite oldRankSprite;
	private Sprite newRankSprite;
	private string newRankName;
	private Text rankNameText;
	private RectTransform glowTransform;
	private CanvasGroup glowCanvasGroup;
	private Image glowImage;
	/// <summary>
	/// Holds the last value passed to RankGlowTween, in the 0..1 range. Every new glow tween starts
	/// from it, so the pulse never jumps.
	/// </summary>
	private float glowTweenValue;
	private Color bronzeRankColor;
	private Color silverRankColor;
	private Color goldRankColor;
	private Color masterRankColor;
	private Color bronzeGlowColor;
	private Color silverGlowColor;
	private Color goldGlowColor;
	private Color masterGlowColor;
	private SkeletonGraphic spineAnimation;

	void Start()
	{
		AudioController audioController = FindObjectOfType<AudioController> ();

		audioController.Play ("new_rank");
	}

	private void Awake()
	{
		DefineConnections();
		PrepareColors();
		InitializePopUp();

		Singleton<Globals>.instance.backManager.RegisterObject (this);
	}

	private void DefineConnections()
	{
		rankImage = base.transform.FindDeepChild("RankImage").GetComponent<Image>();
		rankImageShadow = base.transform.FindDeepChild("RankImageShadow").GetComponent<Image>();
		rankNameText = base.transform.FindDeepChild("NewRankName").GetComponent<Text>();
		spineAnimation = base.transform.FindDeepChild("SpineRankUp").GetComponent<SkeletonGraphic>();
		// The effect stays invisible until SpineAnimationAppearTween fades its alpha in.
		spineAnimation.color = Color.clear;
		glowTransform = base.transform.FindDeepChild("Glow").GetComponent<RectTransform>();
		glowCanvasGroup = glowTransform.GetComponent<CanvasGroup>();
		glowImage = glowTransform.GetComponent<Image>();
		var newRankText = base.transform.FindDeepChild("NewRankText").GetComponent<Text>();
		newRankText.text = Singleton<LanguageController>.instance.GetStringWithSpaces("NewRank_Label");
	}

	private void PrepareColors()
	{
		ColorUtility.TryParseHtmlString("#FF5D56", out bronzeRankColor);
		ColorUtility.TryParseHtmlString("#89C9FF", out silverRankColor);
		ColorUtility.TryParseHtmlString("#FFA413", out goldRankColor);
		ColorUtility.TryParseHtmlString("#0FF97F", out masterRankColor);

		ColorUtility.TryParseHtmlString("#DD1D31", out bronzeGlowColor);
		ColorUtility.TryParseHtmlString("#208FAC", out silverGlowColor);
		ColorUtility.TryParseHtmlString("#E7BC31", out goldGlowColor);
		ColorUtility.TryParseHtmlString("#00DD5D", out masterGlowColor);
	}

	public void InitializePopUp()
	{
		RankedDataController rankedDataController = FindObjectOfType<RankedDataController>();
		int currentRank = rankedDataController.GetCurrentRank(rankedDataController.PlayerRankedScore());
		// The icon one rank below the current one is shown first. The pop-up therefore assumes the
		// player has just reached currentRank.
		oldRankSprite = rankedDataController.GetRankIconForRank (false, currentRank - 1);
		newRankSprite = rankedDataController.GetRankIcon (false);
		rankImageShadow.sprite = oldRankSprite;
		rankImageShadow.SetNativeSize ();
		rankImage.sprite = oldRankSprite;
		rankImage.SetNativeSize ();
		newRankName = rankedDataController.GetCurrentRankName ();

		// Ranks 1–3, 4–6, 7–9 and 10 map to four color tiers. A rank above 10 keeps whatever
		// colors the text and glow already had.
		if(currentRank <= 3)
		{
			rankNameText.color = bronzeRankColor;
			glowImage.color = bronzeGlowColor;
		}
		else if(currentRank <= 6)
		{
			rankNameText.color = silverRankColor;
			glowImage.color = silverGlowColor;
		}
		else if(currentRank <= 9)
		{
			rankNameText.color = goldRankColor;
			glowImage.color = goldGlowColor;
		}
		else if(currentRank == 10)
		{
			rankNameText.color = masterRankColor;
			glowImage.color = masterGlowColor;
		}

		rankNameText.text = newRankName;
	}

	public void OnAppearCanvasEndEvent()
	{
		StartCoroutine(StartChangingRankAnimation());
	}

	private IEnumerator StartChangingRankAnimation()
	{
		// The spine effect fades in over 0.1 s, and ChangeRank is triggered after that same delay,
		// so the effect is already visible when the rank animation starts.
		yield return new WaitForSeconds(0.5f);

		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.1f, "onupdate", "SpineAnimationAppearTween"));
		spineAnimation.AnimationState.SetAnimation(0, "rank_up", false);
		yield return new WaitForSeconds(0.1f);
		this.GetComponent<Animator>().SetTrigger("ChangeRank");
	}

	public void OnChangeRankEvent()
	{
		rankImage.sprite = newRankSprite;
		rankImage.SetNativeSize();
	}

	public void OnShowRankGlowEvent()
	{
		// Brings the glow to full from wherever it currently is, and PulseGlow takes over once
		// that completes.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", glowTweenValue, "to", 1f, "onupdate", "RankGlowTween", "oncomplete", "PulseGlow", "time", 0.1f));
	}

	/// <summary>
	/// Calls itself again through oncomplete, so the glow keeps pulsing for as long as the object
	/// exists. Each step lasts 0.6–1 s and heads toward the other half of the range: from above 0.5
	/// it moves to 0–0.6, otherwise to 0.4–1. For example, from 0.8 it might drop to 0.3 and then
	/// rise to 0.9.
	/// </summary>
	private void PulseGlow()
	{
		float newTargetValue = 0f; 
		float newTimeValue = Random.Range(0.6f, 1f);

		if(glowTweenValue > 0.5f)
		{
			newTargetValue = Random.Range(0f, 0.6f);
		}
		else
		{
			newTargetValue = Random.Range(0.4f, 1f);
		}

		iTween.ValueTo(this.gameObject, iTween.Hash("from", glowTweenValue, "to", newTargetValue, "onupdate", "RankGlowTween", "oncomplete", "PulseGlow", "time", newTimeValue, "easetype", iTween.EaseType.easeOutBack));
	}

	private void RankGlowTween (float value)
	{
		float fromScale = 0.75f;
		float toScale = 0.9f;
		float fromAlpha = 0.9f;
		float toAlpha = 1f;

		// Maps value linearly onto scale and alpha. A value of 0 gives scale 0.75 and alpha 0.9, 1
		// gives 0.9 and 1, and 0.5 gives 0.825 and 0.95.
		glowTransform.localScale = Vector3.one * (fromScale + (toScale - fromScale) * value);
		glowCanvasGroup.alpha = fromAlpha + (toAlpha - fromAlpha) * value;
		glowTweenValue = value;
	}

	private void SpineAnimationAppearTween(float value)
	{
		Color newColor = Color.white;
		newColor.a = value;

		spineAnimation.color = newColor;
	}

	public void OnOkButtonClick()
	{
		this.GetComponent<Animator>().SetTrigger("DisappearPanel");
	}

	public void OnPanelDisappear()
	{
		// The pop-up is destroyed only when a handler is attached. The handler runs first, while
		// the pop-up still exists.
		if(OnPanelDestroy != null)
		{
			OnPanelDestroy();
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// The back key plays the same disappear animation as the OK button.
	/// </summary>
	public void OnBackAction ()
	{
		OnOkButtonClick ();
	}

	public void OnDisable ()
	{
		// Undoes the registration made in Awake, so a disabled pop-up no longer receives back
		// actions.
		Singleton<Globals>.instance.backManager.UnregisterObject (this);
	}
}
