/*
 * Slide-and-fade reveal called by name from an iTween value tween. OnAnimationStart must run
 * first, since it records the start x and caches rect.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class PrizesAnimatedObject : MonoBehaviour
{
    public float PosXAnimatePadding = 50f;
    float PosXStart;
    RectTransform rect;

    private void OnAnimationStart()
    {
        rect = GetComponent<RectTransform>();
        PosXStart = rect.anchoredPosition.x;
        rect.anchoredPosition = new Vector2(PosXStart - PosXAnimatePadding, rect.anchoredPosition.y);
    }

    private void OnAnimationUpdate(float progress)
    {
        gameObject.GetComponent<CanvasGroup>().alpha = progress;
        // With padding 50, progress 0 puts x at start + 50, 0.5 at start + 25, and 1 back at the
        // start.
        rect.anchoredPosition = new Vector2(PosXStart + (PosXAnimatePadding * (1f - progress)), rect.anchoredPosition.y);
    }
}
