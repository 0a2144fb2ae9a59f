/*
 * Slides a panel in from an offset start position to its authored anchoredPosition and shows it
 * through CanvasGroup alpha. Start records the authored position as the end point and adds
 * UnifiedPanelAnimation.GetMotionValues to get the start point. FadeIn snaps the panel to the
 * start, waits, sets alpha to 1 and hands the motion to UnifiedPanelAnimation. FadeOut only sets
 * alpha to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelAnimation : MonoBehaviour
{
    private Transform panelTransform;
    private Vector3 initialPanelPosition;
    private Vector3 finalPanelPosition;

    private void Start()
    {
        panelTransform = transform;

        // This must run before any FadeIn. Otherwise both positions are still zero vectors and the
        // motion goes nowhere.
        finalPanelPosition = GetComponent<RectTransform>().anchoredPosition;
        initialPanelPosition  = finalPanelPosition + UnifiedPanelAnimation.GetMotionValues();
    }

    public void FadeIn(float delayTime = 0)
    {
        StartCoroutine(DelayFadingIn(delayTime));
    }

    private IEnumerator DelayFadingIn(float delayTime)
    {
        // Progress 0 places the panel at its start position before it becomes visible.
        PanelMotionTween(0);
        yield return new WaitForSeconds(delayTime);
        GetComponent<CanvasGroup>().alpha = 1;
        UnifiedPanelAnimation.StartMotion(gameObject);
    }

    public void FadeOut()
    {
        GetComponent<CanvasGroup>().alpha = 0;
    }

    private void PanelMotionTween(float value)
    {
        panelTransform.GetComponent<RectTransform>().anchoredPosition = UnifiedPanelAnimation.CalculateMotion(initialPanelPosition, finalPanelPosition, value);
    }

    /// <summary>
    /// iTween calls this by name from RivalaryPanelSwitching.FadeOutAnimation as value goes from 1
    /// to 0. For example, a value of 0.5 sets offsetMin.x to 25 and alpha to 0.5.
    /// </summary>
    void OnPanelChangeUpdate(float value)
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.offsetMin = new Vector2(50 * (1.0f - value), rect.offsetMin.y); 
        GetComponent<CanvasGroup>().alpha = value;
    }
}
