/*
 * Outfit hub panel between the player data panel and the helmet, suit, ski, set and trail panels.
 * It is opened through the static ShowPanel, which reuses an existing instance or loads the prefab
 * from Resources, and on Show it registers for the back key, fades in and sets the localized
 * title. Back returns to the player data panel, while each category button opens its own panel and
 * only hides this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasPanelAnimation))]
public class UIOutfitsPanel : MonoBehaviour, IBackAction {

	private CanvasPanelAnimation panelAnimations;
	/// <summary>
	/// Debounce flag: true from a category button press until ResetButtonPress clears it 0.5 s
	/// later, so repeated taps in that window open nothing.
	/// </summary>
	private bool buttonClicked = false;

	// Use this for initialization
	void Awake () {
		panelAnimations = GetComponent<CanvasPanelAnimation>();
	}

	public void Show () {
		Singleton<Globals>.instance.backManager.RegisterObject(this);
		panelAnimations.FadeIn(0.1f, 0.35f);
		SetTitle();
	}

	private void SetTitle () {
		UITitlePanel titlePanel = FindObjectOfType<UITitlePanel>();
		// The title panel is optional; without one the title is simply not set.
		if (titlePanel != null) {
			titlePanel.SetTitle(
				Singleton<LanguageController>.instance.GetLocalizedString("clothesMenuLabel")
			);
		}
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
		if (panelAnimations.Interactable) {
			Hide();
			Singleton<AudioController>.instance.Play("snd_button");
		}
	}

	public static void ShowPanel() {
		UIOutfitsPanel existingPanel = FindObjectOfType<UIOutfitsPanel>();
		if (existingPanel != null) {
			existingPanel.Show();
		} else {
			var panelPrefab = Resources.Load<UIOutfitsPanel>("PlayerDevelopement/UI_OutfitsPanel");
			var panel = Instantiate<UIOutfitsPanel>(panelPrefab);
			panel.Show();
		}
	}

	#region Panels Open Methods

	/// <summary>
	/// Uses HidePanel rather than Hide so the player data panel stays hidden while the category
	/// panel is open; the new panel is shown before this one starts fading out.
	/// </summary>
	public void OnHelmetsButtonPressed () {
		if (!buttonClicked) {
			UIHelmetsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			AnalyticsController.PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent.PartButtonPressed);
			buttonClicked = true;
			// Started by name, so renaming ResetButtonPress breaks the reset of the debounce flag.
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnSuitsButtonPressed () {
		if (!buttonClicked) {
			UISuitsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			AnalyticsController.PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent.PartButtonPressed);
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnSkisButtonPressed () {
		if (!buttonClicked) {
			UISkisPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			AnalyticsController.PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent.PartButtonPressed);
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnSetsButtonPressed () {
		if (!buttonClicked) {
			UISetsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			// Sets logs its own analytics event; the other four category buttons share
			// PartButtonPressed.
			AnalyticsController.PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent.SetsButtonPressed);
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnTrailsButtonPressed () {
		if (!buttonClicked) {
			UITrailsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			AnalyticsController.PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent.PartButtonPressed);
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	#endregion

	private IEnumerator ResetButtonPress () {
		yield return new WaitForSeconds(0.5f);
		buttonClicked = false;
	}
}
