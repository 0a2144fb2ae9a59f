/*
 * Fills the level text and experience circle on Start: the text falls back to "1" without user
 * preferences, and progress is current experience over the next level's requirement, e.g. 150 /
 * 300 = 0.5, or 0 when there is no next level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetPlayerLevel : MonoBehaviour {

	[SerializeField] private Text playerLevelText;
	[SerializeField] private UICircleProgress levelProgress;

	private void Start()
	{
		UserPreferences userPrefs = FindObjectOfType<UserPreferences>();
		Globals gb = Singleton<Globals>.instance;

		if (playerLevelText != null) {
			playerLevelText.text = userPrefs == null ? "1" : userPrefs.playerData.jumperData.characterLevel.ToString();
		}

		if (levelProgress != null && gb != null && userPrefs != null) {
			LevelExp nextLvl = gb.playerExpInfo.getNextLevel();
			float progress = nextLvl == null ? 0f : (float) userPrefs.playerData.jumperData.currentExp / (float) nextLvl.exp;
			levelProgress.Progress = progress;
		}
	}
}
