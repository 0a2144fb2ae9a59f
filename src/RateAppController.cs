/*
 * Shows a rate-the-app prompt that fades in as soon as it wakes. The rate button marks gameRated
 * in UserPreferences, saves, opens the store link and fades the panel out; the back button only
 * fades it out. When the fade-out finishes, OnPanelDestroy is invoked and then the object is
 * destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateAppController : MonoBehaviour
{
    /// <summary>
    /// Subscribers are called once, just before the object is destroyed at the end of the fade-out.
    /// </summary>
    public Action OnPanelDestroy;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Setting alpha to 0 first keeps the panel from showing at full opacity before the tween's
        // first update.
        canvasGroup.alpha = 0;
        FadeInPanel();
    }

    private void FadeInPanel()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.4f, "onupdate", "FadeInPanelTween"));
    }

    private void FadeOutPanel()
    {
        // FadeInPanelTween is reused as the update callback in both directions because it only
        // sets alpha.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.3f, "onupdate", "FadeInPanelTween", "oncomplete", "OnFadeOutPanelCompleted"));
    }

    private void FadeInPanelTween(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

    private void OnFadeOutPanelCompleted()
    {
        if (OnPanelDestroy != null) {
            OnPanelDestroy();
        }
        Destroy(gameObject);
    }

    public void OnRateButtonClick()
    {
        var userPreferences = FindObjectOfType<UserPreferences>();
        userPreferences.playerData.gameRated = true;
        userPreferences.Save();

        // Unlike Options.OnRateAppButton, the editor gets the iOS link here.
        if (Application.platform == RuntimePlatform.Android) {
            Application.OpenURL(Globals.instance.rateAppLink_Android);
        } else {
            Application.OpenURL(Globals.instance.rateAppLink_iOS);
        }
        FadeOutPanel();
    }

    public void OnBackButtonClick()
    {
        FadeOutPanel();
    }
}
