/*
 * Slides and fades a panel using one progress value, 0 hidden and 1 shown, which iTween drives
 * through SetPanelState into both the anchored position and the CanvasGroup alpha. ShowPanel
 * enables the Canvas at once, while HidePanel leaves it on until the tween completes.
 * UpdateCanvasState then disables it at 0, destroys the object when destroyOnEnd is set, and runs
 * the matching one-shot callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Canvas), typeof(CanvasGroup))]
public class UIPlayerDevelopementPanelAnimation : MonoBehaviour {

	[NonSerialized]
	private float animationProgress;

	[SerializeField]
	private Vector2 showPosition = Vector2.zero;

	[SerializeField]
	private Vector2 hidePosition = new Vector2(-50f, -10f);

	[SerializeField]
	private float animationTime = 0.3f;

	[SerializeField]
	private bool showOnStart = true;

	[SerializeField]
	private bool destroyOnEnd = false;

	private RectTransform panelRect;
	private Canvas panelCanvas;
	private CanvasGroup panelCanvasGroup;

	private Action onPanelVisible;
	private Action onPanelInvisible;

	void Awake () {
		panelRect = GetComponent<RectTransform>();
		panelCanvas = GetComponent<Canvas>();
		panelCanvasGroup = GetComponent<CanvasGroup>();
		// Starting from the CanvasGroup alpha lets a panel authored as visible count as already
		// shown, so ShowPanel does nothing for it.
		animationProgress = panelCanvasGroup.alpha;
	}

	void Start () {
		if (showOnStart) {
			ShowPanel();
		}
	}

	[ContextMenu("Show")]
	public void ShowPanel (Action onPanelVisible = null) {
		// Check if panel already visible 
		if (animationProgress != 1f) {
			this.onPanelVisible = onPanelVisible;
			// Stopping the running tween first keeps a hide and a show from both driving
			// SetPanelState.
			iTween.Stop(gameObject);
			// Duration scales with the distance left, so an interrupted hide reverses quickly:
			// from 0.4 with animationTime 0.3 the show takes 0.3 × 0.6 = 0.18 s, after the 0.1 s
			// delay.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", animationProgress,
				"to", 1,
				"time", animationTime * (animationProgress <= 0 ? 1 : (1 - animationProgress)),
				"delay", 0.1f,
				"onupdate", "SetPanelState",
				"oncomplete", "UpdateCanvasState"
			));
			SetCanvasState(true);
		}
	}

	[ContextMenu("Hide")]
	public void HidePanel (Action onPanelInvisible = null) {
		// Check if panel already invisible
		if (animationProgress != 0f) {
			this.onPanelInvisible = onPanelInvisible;
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", animationProgress,
				"to", 0,
				"time", animationTime * (animationProgress <= 0 ? 1 : animationProgress),
				"delay", 0.1f,
				"onupdate", "SetPanelState",
				"oncomplete", "UpdateCanvasState"
			));
		}
	}

	public void SetPanelState (float progress) {
		animationProgress = Mathf.Clamp01(progress);
		UpdatePanelUI();
	}

	private void UpdatePanelUI () {
		// Set panel layouts
		panelRect.anchoredPosition = Vector3.Lerp(hidePosition, showPosition, animationProgress);
		panelCanvasGroup.alpha = animationProgress;
	}

	public void UpdateCanvasState () {
		SetCanvasState(animationProgress != 0);
		OnAnimationEndCallback();
	}

	private void OnAnimationEndCallback() {
		if (animationProgress == 1f && onPanelVisible != null) {
			onPanelVisible();
			onPanelVisible = null;
		} else if (animationProgress == 0f && onPanelInvisible != null) {
			onPanelInvisible();
			onPanelInvisible = null;
		}
	}

	private void SetCanvasState(bool state) {
		panelCanvas.enabled = state;
		if (destroyOnEnd && state == false) {
			Destroy(gameObject);
		}
	}
}
