/*
 * Animates a UI panel between hidden and visible by tweening a single progress value with iTween.
 * FadeIn and FadeOut stop any running tween on the object and start a new one from the current
 * progress. Each frame the tween calls SetAnimationProgress, which maps progress onto alpha,
 * interactivity, content position and canvas enablement. Awake caches the components and snaps
 * straight to the start state without animating.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasGroup))]
public class CanvasPanelAnimation : MonoBehaviour
{
    /// <summary>
    /// 0 means fully hidden and 1 fully visible; each tween starts from this value, so reversing a
    /// fade midway continues from where the panel is.
    /// </summary>
    private float animationProgress;

    public RectTransform content;
    public Vector2 visibleAnchoredPosition = Vector2.zero;
    public Vector2 hidedAnchoredPosition = Vector2.zero;
    public iTween.EaseType fadeInEaseType = iTween.EaseType.linear;
    public iTween.EaseType fadeOutEaseType = iTween.EaseType.linear;

    private CanvasGroup canvasGroup;
    private Canvas canvas;

    public bool visibleOnStart;
    public bool destroyOnHide;

    public bool Interactable
    {
        get { return canvasGroup.interactable; }
    }

    // Используется, чтобы инициализировать состояние панели.
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvas = GetComponent<Canvas>();

        SetAnimationProgress(visibleOnStart == false ? 0f : 1f);
    }

    [ContextMenu("Fade In")]
    public void FadeIn(float delay = 0.1f, float animationTime = 0.35f)
    {
        // Останавливаем начатые анимации.
        iTween.Stop(this.gameObject);
       
        // Анимируем появление панели.
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 1f, "time", animationTime,
            "delay", delay, "easetype", fadeInEaseType, "onupdate", "SetAnimationProgress"));
    }

    [ContextMenu("Fade Out")]
    public void FadeOut(float delay = 0.1f, float animationTime = 0.35f)
    {
        // Останавливаем начатые анимации.
        iTween.Stop(this.gameObject);
       
        // Анимируем скрытие панели.
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 0f, "time", animationTime,
            "delay", delay, "easetype", fadeOutEaseType, "onupdate", "SetAnimationProgress", "oncomplete", "OnPanelHided"));
    }

    /// <summary>
    /// iTween invokes this by name from each tween's onupdate with the interpolated value, so its
    /// name and float parameter must stay as they are.
    /// </summary>
    public void SetAnimationProgress(float progress)
    {
        animationProgress = progress;
        canvasGroup.alpha = animationProgress;
        // Only exactly 1 enables input, so the panel stays non-interactive through the whole
        // fade-in. At 0.5, alpha is 0.5 and content sits halfway between the two positions.
        canvasGroup.interactable = animationProgress == 1f;
        content.anchoredPosition = Vector2.Lerp(hidedAnchoredPosition, visibleAnchoredPosition, animationProgress);
        // Оптимизируем производительность UI за счет ненужного рендеринга канвас.
        canvas.enabled = animationProgress > 0f;
    }

    /// <summary>
    /// Called by name from the FadeOut tween's oncomplete, so its name must match that string.
    /// </summary>
    private void OnPanelHided()
    {
        if (destroyOnHide)
            Destroy(this.gameObject);
    }
}
