/*
 * Back handler for the player development scene. It registers itself on Awake, snapshots the
 * player's skins-and-skills string on Start, and on back saves preferences only if that string
 * changed before loading MainMenu. isSceneChanging makes later back presses do nothing once
 * loading has begun.
 */
using UnityEngine;

public class UIPlayerDevelopementPanelBackAction : MonoBehaviour, IBackAction {
	
	public string playerSkinsAndSkillsString;

	private bool isSceneChanging = false;

	void Awake () {
		Singleton<Globals>.instance.backManager.RegisterObject(this);
	}

	void Start () {
		playerSkinsAndSkillsString = FindObjectOfType<UserPreferences>().GetStringOfPlayerSkinsAndSkills();
	}

	public void OnBackAction() {
		if (!isSceneChanging) {
			UserPreferences up = FindObjectOfType<UserPreferences>();
			string playerSkinsAndSkillsNewString = up.GetStringOfPlayerSkinsAndSkills();

			if (playerSkinsAndSkillsNewString != playerSkinsAndSkillsString) {
				up.Save(true);
			}

			FindObjectOfType<LoadingCanvasController>().StartLoadingCanvasAnimation("MainMenu");
			isSceneChanging = true;
			Singleton<AudioController>.instance.Play("snd_button");
		}
	}

	public void ForceBackAction() {
		Singleton<Globals>.instance.backManager.InvokeBackAction();
	}
}
