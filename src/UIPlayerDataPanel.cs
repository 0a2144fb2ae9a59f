/*
 * Top-level player panel that opens the outfits, skills and equipment panels. Each button opens
 * its target panel, slides this one out through UIPlayerDevelopementPanelAnimation and blocks
 * further presses for 0.5 s. Sub-panels call ShowPanel to bring it back, which also restores the
 * player name as title. Start sets that title and refreshes rank points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerDataPanel : MonoBehaviour {

	private UIPlayerDevelopementPanelAnimation panelAnimation;
	/// <summary>
	/// Shared by all three buttons and cleared by ResetButtonPress, so one press blocks the others
	/// too.
	/// </summary>
	private bool buttonClicked = false;

	void Awake () {
		panelAnimation = GetComponent<UIPlayerDevelopementPanelAnimation>();
	}

	void Start () {
		SetTitle();
		Singleton<Globals>.instance.rankedDataController.UpdateRankPoints();
	}

	#region Panels Open Methods

	public void OnOutfitsButtonPressed () {
		if (!buttonClicked) {
			UIOutfitsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnSkillsButtonPressed () {
		if (!buttonClicked) {
			UISkillsPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	public void OnEquipmentsButtonPressed () {
		if (!buttonClicked) {
			UIEquipmentPanel.ShowPanel();
			HidePanel ();
			Singleton<AudioController>.instance.Play ("snd_button");
			buttonClicked = true;
			StartCoroutine ("ResetButtonPress");
		}
	}

	#endregion

	private IEnumerator ResetButtonPress () {
		yield return new WaitForSeconds(0.5f);
		buttonClicked = false;
	}

	public void ShowPanel() {
		panelAnimation.ShowPanel();
		SetTitle();
	}

	private void SetTitle() {
		UITitlePanel titlePanel = FindObjectOfType<UITitlePanel>();
		UserPreferences userPrefs = FindObjectOfType<UserPreferences>();
		// Both the title panel and user preferences must exist; otherwise the current title is
		// left as is.
		if (titlePanel != null && userPrefs != null) {
			titlePanel.SetTitle(userPrefs.playerData.playerName);
		}
	}

	public void HidePanel() {
		panelAnimation.HidePanel();
	}
}
