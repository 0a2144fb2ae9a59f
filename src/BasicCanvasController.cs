/*
 * Fades a CanvasGroup between minAlpha and maxAlpha by a fixed step each frame. Show activates the
 * object and starts a fade-in, Hide starts a fade-out, and Update advances whichever fade is
 * pending, with fade-out checked first. When a fade-out reaches minAlpha the GameObject is
 * deactivated, which also stops Update until Show runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicCanvasController : MonoBehaviour
{
    private bool fadeInAnimation;
    private bool fadeOutAnimation;

    public float minAlpha = 0.0f;
    public float maxAlpha = 1.0f;
    public float alphaSpeedFadeIn = 2.0f;
    public float alphaSpeedFadeOut = 2.0f;

    private float fps;
    private float currentAlphaSpeedIn = 0.0f;
    private float currentAlphaSpeedOut = 0.0f;

    private CanvasGroup canvasGroup;



    // Use this for initialization
    public void Start()
    {
        canvasGroup = this.gameObject.GetComponent<CanvasGroup>();

        // The per-frame steps are computed once from the frame time at Start, so the speeds mean
        // alpha per second only at that frame rate; e.g. alphaSpeedFadeIn 2 at 60 fps gives 2 / 60
        // ≈ 0.033 per frame, a 0 to 1 fade in 30 frames.
        fps = 1.0f / Time.deltaTime;
        currentAlphaSpeedIn = alphaSpeedFadeIn / fps;
        currentAlphaSpeedOut = alphaSpeedFadeOut / fps;

        canvasGroup.alpha = minAlpha;
    }


    public void Show()
    {
        this.gameObject.SetActive(true);
        fadeOutAnimation = false;
        fadeInAnimation = true;
    }

    public void Hide()
    {
        // Update checks fade-out first, so this overrides a fade-in that is still running.
        fadeOutAnimation = true;
    }


    // Update is called once per frame
    void Update()
    {
        if (fadeOutAnimation)
        {
            fadeOut();
        }
        else if (fadeInAnimation)
        {
            fadeIn();
        }
    }


    private void fadeIn()
    {
        canvasGroup.alpha = Mathf.Min(maxAlpha, canvasGroup.alpha + currentAlphaSpeedIn);

        if (canvasGroup.alpha >= maxAlpha)
        {
            fadeInAnimation = false;
        }
    }

    private void fadeOut()
    {
        canvasGroup.alpha = Mathf.Max(minAlpha, canvasGroup.alpha - currentAlphaSpeedOut);

        if (canvasGroup.alpha <= minAlpha)
        {
            fadeOutAnimation = false;
            this.gameObject.SetActive(false);
        }
    }


}
