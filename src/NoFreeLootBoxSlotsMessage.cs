/*
 * Message panel that fades in on Start and records in the player data that it has been shown. Both
 * buttons fade it out, and the play button also runs every action added through
 * SetActionOnPlayButtonClick.
 */
using UnityEngine;
using UnityEngine.Events;

public class NoFreeLootBoxSlotsMessage : MonoBehaviour
{
    private UnityAction actionOnPlayButtonClick;
    private UserPreferences userPreferences;

    private void Awake() {
        userPreferences = FindObjectOfType<UserPreferences>();
    }

    private void Start() {
        GetComponent<CanvasPanelAnimation>().FadeIn(.1f, .35f);
        userPreferences.playerData.noFreeLootBoxMessageShown = true;
    }

    public void OnCloseButtonClick() {
        GetComponent<CanvasPanelAnimation>().FadeOut(.1f, .35f);
    }

    public void SetActionOnPlayButtonClick(UnityAction action) {
        // Actions are combined, so each call adds another action instead of replacing the earlier
        // ones.
        actionOnPlayButtonClick += action;
    }

    public void OnPlayButtonClick() {
        GetComponent<CanvasPanelAnimation>().FadeOut(.1f, .35f);
        if (actionOnPlayButtonClick != null) {
            actionOnPlayButtonClick.Invoke();
        }
    }
}
