/*
 * On Start, fills whichever of the rank progress circle, rank icon and rank name text are
 * assigned, each from the ranked data controller; unassigned fields are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetPlayerRank : MonoBehaviour {

	[SerializeField] private Image rankedImage;
	[SerializeField] private UICircleProgress rankedProgress;
	[SerializeField] private Text rankNameText;
	
	// Use this for initialization
	void Start () {
		if (rankedProgress != null) {
			float progress = Singleton<Globals>.instance.rankedDataController.GetCurrentRankProgress();
			rankedProgress.Progress = progress;
		}
		if (rankedImage != null) {
			Sprite sprite = Singleton<Globals>.instance.rankedDataController.GetRankIcon(false);
			rankedImage.sprite = sprite;
			// Resizes the image to the new sprite's own pixel size.
			rankedImage.SetNativeSize();
		}
		if (rankNameText != null) {
			string rankName = Singleton<Globals>.instance.rankedDataController.GetCurrentRankName();
			rankNameText.text = rankName;
		}
	}
}
