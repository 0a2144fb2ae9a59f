/*
 * Builds a top-bar tab button that sits full size and in the enabled colours when active, and
 * shrunk with the disabled colours when not. The Start coroutine waits for the parent layout,
 * loads the localized label and sizes the button. It then runs ScaleButtonToMaxWidth, which also
 * records where the label of the first (left) button should move. SetActive starts a colour tween
 * and a 0→1 value tween. OnButtonScaleTweenUpdate turns that value into scale and label position
 * according to isActive. OnButtonTweenCompleted clears isAnimating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AdaptiveTopButton : MonoBehaviour {
	public Color EnabledButtonColor;
	public Color EnabledTextColor;

	public Color DisabledButtonColor;
	public Color DisabledTextColor;

	public int MaxButtonWidth;
	public int MinLeftButtonWidth;

	public float ColorChangeTime;
	public float ScalingButtonTime;

	public string sectionName = string.Empty;

	/// <summary>
	/// Local scale used while inactive; tweens interpolate between this and 1, and the left padding
	/// formula also uses it.
	/// </summary>
	private float buttonScaleDisabled = 0.77272725f;
	private float textLeftButtonStartPositionX;
	private float textLeftButtonDesiredPositionX;

	private bool LeftSideButton;

	private bool isAnimating;
	private bool isActive;

	public bool IsAnimating
	{
		get	{ return isAnimating; }
	}

	public bool IsActive
	{
		get	{ return isActive; }
	}

	/// <summary>
	/// Only the first child of the parent is treated as the left-side button.
	/// </summary>
	IEnumerator Start () {
		if (transform.parent.GetChild (0).name == gameObject.transform.name) {
			LeftSideButton = true;
		}
		//Wait until Layout Group will set proper position
		yield return new WaitForSeconds (0.01f);
		ChangeButtonAndTextColor (0f);
		//Set Language
		var langString = string.Empty;
		var lang = FindObjectOfType<LanguageController> ();
		if (lang != null) {
			langString = lang.GetLocalizedString (sectionName);
			// '#' in the localized string marks a line break.
			langString = langString.Replace ('#', '\n');
			gameObject.GetComponentInChildren<Text> ().text = langString;
		}
		SetButtonScale ();
		// Forcing the canvas update and rebuild gives the new text its size before
		// ScaleButtonToMaxWidth measures the rect at end of frame.
		Canvas.ForceUpdateCanvases ();
		LayoutRebuilder.MarkLayoutForRebuild (this.transform.parent.GetComponent<RectTransform> ());
		this.StartCoroutine (ScaleButtonToMaxWidth ());
	}

	public void SetActive (bool active, bool animating = true)
	{
		// isAnimating is set even when not animating; the zero-time tween still fires
		// OnButtonTweenCompleted, which clears it.
		this.isActive = active;
		this.isAnimating = true;
		if (animating) {
			this.ChangeButtonAndTextColor (ColorChangeTime);
			iTween.ValueTo (this.gameObject, iTween.Hash ("from", 0, "to", 1, "time", this.ScalingButtonTime, "onupdate", "OnButtonScaleTweenUpdate", "oncomplete", "OnButtonTweenCompleted"));
		} else {
			this.ChangeButtonAndTextColor (0f);
			iTween.ValueTo (this.gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0f, "onupdate", "OnButtonScaleTweenUpdate", "oncomplete", "OnButtonTweenCompleted"));	
		}
	}

	IEnumerator ScaleButtonToMaxWidth()
	{
		yield return new WaitForEndOfFrame();

		RectTransform buttonRectTransform = this.GetComponent<RectTransform> ();

		// Wider buttons are clamped down to MaxButtonWidth before the left-button widening below.
		if (buttonRectTransform.rect.width > MaxButtonWidth) {
			ManualScaling (buttonRectTransform, MaxButtonWidth);
		}
		if (LeftSideButton) {
			float extraSpace = 0f;
			// The left button is widened to MinLeftButtonWidth, or by 20% if already wider;
			// extraSpace is half the added width, e.g. 150 → 200 gives 25, and 250 → 300 gives 25.
			if (buttonRectTransform.rect.width < this.MinLeftButtonWidth) {
				extraSpace = (this.MinLeftButtonWidth - buttonRectTransform.rect.width) / 2f;
				ManualScaling (buttonRectTransform, MinLeftButtonWidth);
			} else {
				var minWidth = buttonRectTransform.rect.width * 1.2f;
				extraSpace = (minWidth - buttonRectTransform.rect.width) / 2f;
				ManualScaling (buttonRectTransform, minWidth);
			}
			this.textLeftButtonStartPositionX = Mathf.Abs(this.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x) + extraSpace;
			this.textLeftButtonDesiredPositionX = this.textLeftButtonStartPositionX + this.GetComponent<RectTransform>().sizeDelta.x / 8f;
			// Negative left padding pulls the row left by the space the left button loses when
			// scaled down, e.g. width 200: 200·0.227 + 25·0.773 ≈ 64.8, truncated to 64, padding
			// −64.
			gameObject.transform.parent.GetComponent<HorizontalLayoutGroup> ().padding.left = -(int)(this.GetComponent<RectTransform> ().rect.width * (1 - this.buttonScaleDisabled) + 25f * this.buttonScaleDisabled);
			LayoutRebuilder.MarkLayoutForRebuild (this.transform.parent.GetComponent<RectTransform> ());
		}
		// A zero-time tween applies the end state (value 1) at once, placing scale and label for
		// the current isActive.
		iTween.ValueTo (this.gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0f, "onupdate", "OnButtonScaleTweenUpdate"));
	}

	/// <summary>
	/// Content size fitters are disabled first so they don't overwrite the explicit sizeDelta. The
	/// label gets the button width minus twice this object's layout right padding, then best-fit
	/// sizing between 10 and 46 with wrapping.
	/// </summary>
	void ManualScaling(RectTransform buttonRectTransform, float buttonWidth)
	{
		foreach (ContentSizeFitter sizeFitter in this.GetComponentsInChildren<ContentSizeFitter>()) {
			sizeFitter.enabled = false;
		}
		buttonRectTransform.sizeDelta = new Vector2 (buttonWidth, buttonRectTransform.rect.height);
		Text txt = this.GetComponentInChildren<Text>();
		txt.GetComponent<RectTransform>().sizeDelta = new Vector2 (buttonWidth - GetComponent<HorizontalLayoutGroup>().padding.right * 2, txt.GetComponent<RectTransform>().rect.height);
		txt.resizeTextMinSize = 10;
		txt.resizeTextMaxSize = 46;
		txt.resizeTextForBestFit = true;
		txt.horizontalOverflow = HorizontalWrapMode.Wrap;		
	}

	void SetButtonScale()
	{
		if (isActive) {
			this.GetComponent<RectTransform> ().localScale = new Vector2 (1f, 1f);
		} else {
			this.GetComponent<RectTransform> ().localScale = new Vector2 (buttonScaleDisabled, buttonScaleDisabled);
		}
	}

	void ChangeButtonAndTextColor(float time)
	{		
		// Each branch tweens from the opposite state's colours to the current state's; time 0
		// applies the target colour at once.
		if (this.isActive) {
			iTween.ValueTo (this.gameObject, iTween.Hash ("from", this.DisabledButtonColor, "to", this.EnabledButtonColor, "time", time, "onupdate", "OnButtonColorTweenUpdate"));
			iTween.ValueTo (this.GetComponentInChildren<Text> ().gameObject, iTween.Hash ("from", this.DisabledTextColor, "to", this.EnabledTextColor, "time", time, "onupdate", "OnTextColorTweenUpdate"));
		} else {
			iTween.ValueTo (this.gameObject, iTween.Hash ("from", this.EnabledButtonColor, "to", this.DisabledButtonColor, "time", time, "onupdate", "OnButtonColorTweenUpdate"));
			iTween.ValueTo (this.GetComponentInChildren<Text> ().gameObject, iTween.Hash ("from", this.EnabledTextColor, "to", this.DisabledTextColor, "time", time, "onupdate", "OnTextColorTweenUpdate"));							
		}		
	}

	void OnButtonColorTweenUpdate (Color value)
	{
		this.GetComponent<Image> ().color = value;
	}

	void OnButtonScaleTweenUpdate (float value)
	{		
		float tmpButtonScale;
		float tmpButtonColorScale;

		if (this.isActive) {
			// Active grows scale from the inactive value to 1, inactive shrinks it from 1 back;
			// e.g. value 0.5 while active gives about 0.886.
			tmpButtonScale = buttonScaleDisabled + value * (1 - buttonScaleDisabled);
			tmpButtonColorScale = 1 - value * (1 - buttonScaleDisabled);
		} else {
			tmpButtonScale = 1 - value * (1 - buttonScaleDisabled);
			tmpButtonColorScale = buttonScaleDisabled + value * (1 - buttonScaleDisabled);
		}

		this.GetComponent<RectTransform> ().localScale = new Vector2 (tmpButtonScale, tmpButtonScale);

		if (this.LeftSideButton) {
			RectTransform buttonText = this.transform.GetChild (0).GetComponent<RectTransform> ();
			if (this.isActive) {
				// Active moves the label from its start position to start + width/8; inactive
				// moves it from that desired position back to the start.
				float buttonTextCord = this.textLeftButtonStartPositionX + this.GetComponent<RectTransform>().sizeDelta.x / 8f * value;
				buttonText.anchoredPosition = new Vector2 (buttonTextCord, buttonText.anchoredPosition.y);
			} else {				
				float buttonTextCord = this.textLeftButtonStartPositionX + (textLeftButtonDesiredPositionX - this.textLeftButtonStartPositionX) * (1 - value);
				buttonText.anchoredPosition = new Vector2 (buttonTextCord, buttonText.anchoredPosition.y);
			}
		}
	}

	void OnButtonTweenCompleted()
	{
		this.isAnimating = false;
	}
}
