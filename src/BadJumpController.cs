/*
 * Shows a "bad jump" popup that grows and fades in, stays for a moment, then shrinks and fades out
 * and destroys itself. Awake hides the canvas group, and Start calls FadeIn. iTween sends a 0–1
 * value to SetAnimationProgress, which sets both the group's alpha and the scale of the "BadImage"
 * child. When the fade-in finishes, FadeOut is scheduled idleTime seconds later, and when that
 * finishes the object is destroyed.
 */
using UnityEngine;

public class BadJumpController : MonoBehaviour
{
    public float idleTime = 1.0f;

    public float animationTime = 0.2f;
    public iTween.EaseType easeType = iTween.EaseType.easeOutCirc;

    /// <summary>
    /// Holds the current tween value. Each tween starts from here, so a fade that interrupts
    /// another carries on from the current alpha and scale instead of jumping.
    /// </summary>
    float animationProgress = 0;
    CanvasGroup canvasGroup;
    RectTransform badJumpRect;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        badJumpRect = transform.FindDeepChild("BadImage").GetComponent<RectTransform>();

        canvasGroup.alpha = 0;
    }

    void Start()
    {
        FadeIn();
    }

    public void FadeIn()
    {
        // Stops any running tween first, so two ValueTo tweens never drive SetAnimationProgress at
        // the same time.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 1, "time", animationTime, "easetype", easeType, "onupdate", "SetAnimationProgress", "oncomplete", "OnFadeInCompleted"));
    }

    public void FadeOut()
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 0, "time", animationTime, "easetype", easeType, "onupdate", "SetAnimationProgress", "oncomplete", "OnPanelHided"));
    }

    void SetAnimationProgress(float progress)
    {
        animationProgress = progress;
        canvasGroup.alpha = animationProgress;
        badJumpRect.localScale = new Vector2(animationProgress, animationProgress);
    }

    void OnFadeInCompleted()
    {
        Invoke("FadeOut", idleTime);
    }

    void OnPanelHided()
    {
        Destroy(gameObject);
    }
}
