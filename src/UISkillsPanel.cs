/*
 * Skills sub-panel with the same life cycle as the equipment panel: static ShowPanel reuses an
 * instance in the scene or instantiates the Resources prefab, Show registers for back handling and
 * fades in, and Hide fades out, unregisters and brings back the player data panel.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasPanelAnimation))]
public class UISkillsPanel : MonoBehaviour, IBackAction {

	private CanvasPanelAnimation panelAnimations;

	// Use this for initialization
	void Awake () {
		panelAnimations = GetComponent<CanvasPanelAnimation>();
	}

	public void Show () {
		Singleton<Globals>.instance.backManager.RegisterObject(this);
		panelAnimations.FadeIn(0.1f, 0.35f);
	}

	public void Hide () {
		HidePanel();
		FindObjectOfType<UIPlayerDataPanel>().ShowPanel();
	}

	private void HidePanel() {
		panelAnimations.FadeOut(0.1f, 0.35f);
		Singleton<Globals>.instance.backManager.UnregisterObject(this);
	}

	public void OnBackAction() {
		// Back presses are ignored while the panel animation is not interactable.
		if (panelAnimations.Interactable) {
			Hide();
			Singleton<AudioController>.instance.Play("snd_button");
		}
	}

	public static void ShowPanel() {
		UISkillsPanel existingPanel = FindObjectOfType<UISkillsPanel>();
		if (existingPanel != null) {
			existingPanel.Show();
		} else {
			var panelPrefab = Resources.Load<UISkillsPanel>("PlayerDevelopement/UI_SkillsPanel");
			var panel = Instantiate<UISkillsPanel>(panelPrefab);
			panel.Show();
		}
	}
}
