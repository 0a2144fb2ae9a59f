/*
 * Pops a notification in when it is created: Awake sets the scale to 0, then tweens it to 1 over
 * 0.2 s with easeOutBack, which overshoots before settling. ScaleDownNotification runs the reverse
 * with easeInBack. Both tweens send their value to ScaleTween, which applies it as a uniform
 * scale.
 */
using System.Collections;
using UnityEngine;

public class FriendsRecordNotificationAnimator : MonoBehaviour
{
    RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Sets zero scale at once, so the notification is not drawn at full size before the first
        // tween update.
        ScaleTween(0);
        ScaleUpNotification();
    }

    private void ScaleUpNotification()
    {
        Hashtable tweenParams = iTween.Hash(
            "from", 0f,
            "to", 1f,
            "onupdate", "ScaleTween",
            "time", 0.2f,
            "easetype", iTween.EaseType.easeOutBack
            );

        iTween.ValueTo(gameObject, tweenParams);
    }

    public void ScaleDownNotification()
    {
        Hashtable tweenParams = iTween.Hash(
            "from", 1f,
            "to", 0f,
            "onupdate", "ScaleTween",
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInBack
            );

        iTween.ValueTo(gameObject, tweenParams);
    }

    void ScaleTween(float value)
    {
        rectTransform.localScale = Vector3.one * value;
    }
}
