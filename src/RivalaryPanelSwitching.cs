/*
 * Switches the rivalry screen between the friends panel and the ranked panel using two top
 * buttons. Start finds child objects by name and shows either locked or unlocked ranked content
 * based on character level. A click swaps the button states, hides one panel, fades in the other
 * and records the choice in LastActiveMenu. FadeInAnimation and FadeOutAnimation are coroutines
 * for callers that open or close the whole section; isCoroutineRunning blocks clicks while they
 * run. DecideOnActiveMenu restores the last choice and falls back to friends on the first opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class RivalaryPanelSwitching : MonoBehaviour {

    public float panelAnimationTime;

    /// <summary>
    /// These are found by child name in Start, so the names must match the hierarchy.
    /// </summary>
    private Transform friends_panel, ranked_panel, ranked_panel_locked, ranked_panel_unlocked;
    private AdaptiveTopButton button_friends, button_ranked_game;

    private UserPreferences userPreferences;
    private Globals globals;

    /// <summary>
    /// This is true while either coroutine waits out its duration, and button clicks are ignored
    /// until then.
    /// </summary>
    private bool isCoroutineRunning = false;
    /// <summary>
    /// On the first opening in this run, the friends tab is chosen when LastActiveMenu holds
    /// neither rivalry menu.
    /// </summary>
    private bool firstOpenInGameRun = true;

    private void Start()
    {
        // The lookups only happen if the references are not already resolved.
        if (userPreferences == null)
            userPreferences = FindObjectOfType<UserPreferences>();

        if (globals == null)
            globals = FindObjectOfType<Globals>();

        friends_panel = GetComponentFromChild.GetComponentFromNamedChild<Transform>(gameObject, "friends_panel");
        ranked_panel = GetComponentFromChild.GetComponentFromNamedChild<Transform>(gameObject, "ranked_panel");

        ranked_panel_locked = GetComponentFromChild.GetComponentFromNamedChild<Transform>(gameObject, "ranked_locked");
        ranked_panel_unlocked = GetComponentFromChild.GetComponentFromNamedChild<Transform>(gameObject, "ranked_unlocked");

        button_friends = GetComponentFromChild.GetComponentFromNamedChild<AdaptiveTopButton>(gameObject, "button_friends");
        button_ranked_game = GetComponentFromChild.GetComponentFromNamedChild<AdaptiveTopButton>(gameObject, "button_ranked_game");

        ActivateRankedPanel();
    }

    private void ActivateRankedPanel()
    {
        // A level equal to the minimum counts as unlocked. For example, with a minimum of 5, level
        // 5 unlocks ranked games.
        if (userPreferences.playerData.jumperData.characterLevel >= globals.minLevelToUnlockRankedGames)
        {
            ranked_panel_unlocked.gameObject.SetActive(true);
            ranked_panel_locked.gameObject.SetActive(false);
        }
        else
        {
            ranked_panel_locked.gameObject.SetActive(true);
            ranked_panel_unlocked.gameObject.SetActive(false);
        }

    }

    public void OnFriendsButtonClicked()
    {  
        // A click is ignored if the tab is already active, a coroutine is running, or the button
        // is still animating, so rapid clicks cannot start overlapping switches.
        if (!button_friends.IsActive && !isCoroutineRunning && !button_friends.IsAnimating)
        {
            button_friends.SetActive(true);
            button_ranked_game.SetActive(false);
            AnimatePanels(ranked_panel.gameObject, friends_panel.gameObject);
            Singleton<AudioController>.instance.Play("snd_button", null, false, false);
            LastActiveMenu.Set(LastActiveMenu.Menu.FriendsRivalry);
        }
    }

    public void OnRankedButtonClicked()
    {
        if (!button_ranked_game.IsActive && !isCoroutineRunning && !button_ranked_game.IsAnimating)
        {
            button_ranked_game.SetActive(true);
            button_friends.SetActive(false);
            AnimatePanels(friends_panel.gameObject, ranked_panel.gameObject);
            Singleton<AudioController>.instance.Play("snd_button", null, false, false);
            LastActiveMenu.Set(LastActiveMenu.Menu.RankingRivalry);
            // Only the ranked tab sends an analytics event.
            AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.RankingGameButtonPressed);
        }
    }

    private void DecideOnActiveMenu()
    {
        // If neither menu is recorded and this is not the first opening, no button state is
        // changed here.
        if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.RankingRivalry))
        {
            button_ranked_game.SetActive(true, false);
            LastActiveMenu.Set(LastActiveMenu.Menu.RankingRivalry);
        }
        else if (LastActiveMenu.IsLastActive(LastActiveMenu.Menu.FriendsRivalry) || firstOpenInGameRun)
        {
            button_friends.SetActive(true, false);
            LastActiveMenu.Set(LastActiveMenu.Menu.FriendsRivalry); 
        }

        // Cleared after the first call, so later openings follow LastActiveMenu only.
        firstOpenInGameRun = false;
    }

    private void AnimatePanels(GameObject panelToHide, GameObject panelToShow)
    {
        // The hidden panel drops to alpha 0 at once and stops taking input. The shown panel plays
        // its PanelAnimation slide-in.
        panelToHide.GetComponent<PanelAnimation>().FadeOut();
        panelToHide.GetComponent<CanvasGroup>().interactable = false;
        panelToHide.GetComponent<CanvasGroup>().blocksRaycasts = false;

        panelToShow.GetComponent<PanelAnimation>().FadeIn();
        panelToShow.GetComponent<CanvasGroup>().interactable = true;
        panelToShow.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    public IEnumerator FadeInAnimation(float TimeFadeIn)
    {
        DecideOnActiveMenu();
        isCoroutineRunning = true;

        GameObject enabledPanel;
        GameObject disabledPanel;

        // The choice depends on the friends button state set by DecideOnActiveMenu. Anything else
        // is treated as ranked.
        if (button_friends.IsActive)
        {
            enabledPanel = friends_panel.gameObject;
            disabledPanel = ranked_panel.gameObject;
        }
        else
        {
            enabledPanel = ranked_panel.gameObject;
            disabledPanel = friends_panel.gameObject;
        }

        disabledPanel.GetComponent<CanvasGroup>().interactable = false;
        disabledPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
        disabledPanel.GetComponent<CanvasGroup>().alpha = 0;
        
        enabledPanel.GetComponent<PanelAnimation>().FadeIn();
        enabledPanel.gameObject.GetComponent<CanvasGroup>().interactable = true;
        enabledPanel.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

        // Clicks stay blocked for TimeFadeIn seconds as given by the caller, regardless of how
        // long the panel animation takes.
        yield return new WaitForSeconds(TimeFadeIn);
        isCoroutineRunning = false;
    }

    public IEnumerator FadeOutAnimation() {

        isCoroutineRunning = true;

        GameObject panelToFadeOut;

        if (button_friends.IsActive)
        {
            panelToFadeOut = friends_panel.gameObject;
        }
        else
        {
            panelToFadeOut = ranked_panel.gameObject;
        }

        // The tween calls OnPanelChangeUpdate on the panel itself through its PanelAnimation,
        // sliding offsetMin and fading alpha from 1 to 0 over panelAnimationTime.
        iTween.ValueTo(panelToFadeOut, iTween.Hash("from", 1, "to", 0, "time", panelAnimationTime, "onupdate", "OnPanelChangeUpdate"));
        panelToFadeOut.GetComponent<CanvasGroup>().interactable = false;
        panelToFadeOut.GetComponent<CanvasGroup>().blocksRaycasts = false;

        yield return new WaitForSeconds(panelAnimationTime);
        isCoroutineRunning = false;
    }
}
