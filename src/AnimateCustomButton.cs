/*
 * Toggles a custom button by fading ActiveImage's alpha with a 0–1 progress value and blending the
 * child Text's colour toward the enabled or disabled colour. EnableButton and DisableButton stop
 * any running tween and tween progress from its current value after a 0.1 s delay.
 * SetAnimationProgress(bool) sets the end state instantly.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateCustomButton : MonoBehaviour
{
    public float animationTime = 0.35f;

    public Sprite EnabledSprite;
    public Sprite DisabledSprite;
    public Color EnabledTextColor;
    public Color DisabledTextColor;

    public Image ActiveImage;

    public bool activeOnStart;
    public bool isAnimating;
    float animationProgress;
    bool animateToActive;
    float colorChangeTime;


    void Start()
    {
        this.SetAnimationProgress(this.activeOnStart ? 1 : 0);
    }

    [ContextMenu("Enable Button")]
    public void EnableButton()
    {
        // colorChangeTime restarts at 0 so the text colour blend begins again for this transition.
        this.animateToActive = true;
        this.colorChangeTime = 0f;
        this.isAnimating = true;
        // Stopping existing tweens keeps an opposite tween from fighting this one; starting from
        // the current progress avoids a jump.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", this.animationProgress, "to", 1, "time", this.animationTime,
            "delay", 0.1f, "onupdate", "SetAnimationProgress", "oncomplete", "OnAnimationCompleted"));
    }

    [ContextMenu("Disable Button")]
    public void DisableButton()
    {
        this.animateToActive = false;
        this.colorChangeTime = 0f;
        this.isAnimating = true;
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", this.animationProgress, "to", 0, "time", this.animationTime,
            "delay", 0.1f, "onupdate", "SetAnimationProgress", "oncomplete", "OnAnimationCompleted"));
    }

    /// <summary>
    /// Snaps straight to the final state and colour without tweening.
    /// </summary>
    public void SetAnimationProgress(bool isActive)
    {
        this.animateToActive = isActive;
        if (this.animateToActive)
        {
            this.GetComponentInChildren<Text>().color = this.EnabledTextColor;
            this.SetAnimationProgress(1);
        }
        else
        {
            this.GetComponentInChildren<Text>().color = this.DisabledTextColor;
            this.SetAnimationProgress(0);
        }
    }

    void SetAnimationProgress(float progress)
    {
        this.animationProgress = progress;
        var color = this.ActiveImage.color;
        color.a = progress;
        this.ActiveImage.color = color;
        // Each update moves the text colour a fraction colorChangeTime of the remaining gap, and
        // that fraction grows by deltaTime/animationTime per call; once it reaches 1 the colour is
        // left unchanged.
        if (this.colorChangeTime < 1f)
        {
            if (this.animateToActive)
            {
                this.GetComponentInChildren<Text>().color = Color.LerpUnclamped(this.GetComponentInChildren<Text>().color, this.EnabledTextColor, this.colorChangeTime);
            }
            else
            {
                this.GetComponentInChildren<Text>().color = Color.LerpUnclamped(this.GetComponentInChildren<Text>().color, this.DisabledTextColor, this.colorChangeTime);
            }
            this.colorChangeTime += Time.deltaTime / this.animationTime;
        }
    }

    private void OnAnimationCompleted()
    {
        this.isAnimating = false;
    }
}
