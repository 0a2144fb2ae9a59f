/*
 * Plays a one-time shine across the parent Image, then destroys its own object. Awake picks the
 * parent Image and a child RectTransform and Image that are not on this object. Start places the
 * child and sets its starting alpha, then runs an iTween value tween from 0 to 1. The tween finds
 * its update and completion callbacks by name, so those methods must keep their names.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedShineBar : MonoBehaviour
{
    public float animationTime = 0.2f;
    public float startAlpha = 0.4f;
    public float maxAlpha = 0.7f;

    public iTween.EaseType easeType = iTween.EaseType.easeOutCubic;

    Image shiningObject;
    RectTransform rect;
    float startXPos;
    float posXMovement;
    Image shineBar;

    void Awake()
    {
        shiningObject = GetComponentInParent<Image>();
        // GetComponentsInChildren also returns this object's own components, so they are skipped;
        // with several children, the last one found wins.
        RectTransform[] rects = GetComponentsInChildren<RectTransform>();
        foreach (RectTransform r in rects)
        {
            if (r.gameObject != this.gameObject)
            {
                rect = r;
            }
        }
        Image[] images = GetComponentsInChildren<Image>();
        foreach (Image i in images)
        {
            if (i.gameObject != this.gameObject)
            {
                shineBar = i;
            }
        }
    }

    void Start()
    {
        // With a parent width of 200, startXPos is 104 and posXMovement is 208, so the child
        // sweeps from x 104 to -104.
        startXPos = shiningObject.GetComponent<RectTransform>().rect.width * 0.52f;
        rect.anchoredPosition = new Vector2(startXPos, rect.anchoredPosition.y);
        posXMovement = rect.anchoredPosition.x * 2;

        Color shineBarColor = shineBar.color;
        shineBarColor.a = startAlpha;
        shineBar.color = shineBarColor;

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", animationTime,
            "easetype", easeType,
            "onupdate", "OnAnimationUpdate",
            "oncomplete", "OnAnimationCompleted"
            ));
    }

    void OnAnimationUpdate(float progress)
    {
        rect.anchoredPosition = new Vector2(startXPos - posXMovement * progress, rect.anchoredPosition.y);

        // With alpha 0.4 to 0.7, progress 0 gives 0.4, 0.5 gives 0.7 in both branches, and 1 gives
        // 0.55.
        if (progress < 0.5f)
        {
            Color shine = shineBar.color;
            shine.a = startAlpha + ((maxAlpha - startAlpha) * progress * 2);
            shineBar.color = shine;
        } else
        {
            Color shine = shineBar.color;
            shine.a = startAlpha + ((maxAlpha - startAlpha) * (1.5f - progress));
            shineBar.color = shine;
        }
    }

    void OnAnimationCompleted()
    {
        Destroy(this.gameObject);
    }
}
