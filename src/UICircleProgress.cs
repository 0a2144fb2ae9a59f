/*
 * Maps a progress value clamped to 0–1 onto an image fill between minimalFillAmount and
 * maximalFillAmount, so even zero progress shows the minimal arc; only Awake's initial call leaves
 * the image fully empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICircleProgress : MonoBehaviour {

	[SerializeField] private Image progressImage;
	private float _progress;

	public float minimalFillAmount = 0.1f;
	public float maximalFillAmount = 0.902f;

	public float Progress {
		get {
			return _progress;
		}
		set {
			_progress = Mathf.Clamp(value, 0f, 1f);
			UpdateProgressUI();
		}
	}

	void Awake () {
		// Set initial progress image state
		SetFillAmount(0);
	}

	/// <summary>
	/// With the defaults, Progress 0.5 gives 0.1 + 0.802 × 0.5 = 0.501.
	/// </summary>
	void UpdateProgressUI () {
		// Calculate progress fill amount
		float fillAmount = minimalFillAmount + (maximalFillAmount - minimalFillAmount) * Progress;
		// Set progress value to image
		SetFillAmount(fillAmount);
	}

	void SetFillAmount(float amount) {
		if (progressImage != null)
		{
			progressImage.fillAmount = amount != 0 ? Mathf.Clamp01(amount) : 0f;
		}
	}
}
