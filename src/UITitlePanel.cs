/*
 * Title text that changes with a cross-fade: the first title appears at once at full alpha, while
 * later titles fade the current text out over 0.3 s, swap in currentTitle and fade back in.
 * Setting the same title again does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITitlePanel : MonoBehaviour {
	
	private Text textPanel;
	private float progress;
	private string currentTitle = string.Empty;

	// Use this for initialization
	void Awake () {
		textPanel = GetComponent<Text>();
	}

	public void SetTitle (string title) {
		if (currentTitle == title) {
			return;
		}

		if (currentTitle == string.Empty) {
			textPanel.text = title;
			SetProgress(1f);
		} else {
			SetTitleAnimation();
		}

		// Stored after the animation starts; ShowNewTitle reads it on completion, so rapid changes
		// end on the latest title.
		currentTitle = title;
	}

	[ContextMenu("Show Set Title Animation")]
	private void SetTitleAnimation() {
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", progress,
			"to", 0,
			"time", 0.3f,
			"onupdate", "SetProgress",
			"oncomplete", "ShowNewTitle")
		);
	}

	private void SetProgress(float progress) {
		this.progress = progress;
		textPanel.SetAlpha(progress);
	}

	private void ShowNewTitle () {
		textPanel.text = currentTitle;
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", progress,
			"to", 1f,
			"time", 0.3f,
			"onupdate", "SetProgress")
		);
	}
}
