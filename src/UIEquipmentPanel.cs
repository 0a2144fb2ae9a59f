/*
 * Equipment sub-panel opened from the player data panel. The static ShowPanel reuses a panel
 * already in the scene or instantiates the prefab from Resources; Show registers it as a back
 * handler and fades it in, and Hide fades it out, unregisters it and shows the player data panel
 * again.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasPanelAnimation))]
public class UIEquipmentPanel: MonoBehaviour, IBackAction {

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
		// The back key is ignored unless the panel animation reports it interactable.
		if (panelAnimations.Interactable) {
			Hide();
			Singleton<AudioController>.instance.Play("snd_button");
		}
	}

	public static void ShowPanel() {
		UIEquipmentPanel existingPanel = FindObjectOfType<UIEquipmentPanel>();
		if (existingPanel != null) {
			existingPanel.Show();
		} else {
			var panelPrefab = Resources.Load<UIEquipmentPanel>("PlayerDevelopement/UI_EquipmentPanel");
			var panel = Instantiate<UIEquipmentPanel>(panelPrefab);
			panel.Show();
		}
	}
}
