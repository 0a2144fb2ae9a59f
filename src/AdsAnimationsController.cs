/*
 * Plays appear and disappear animations by setting triggers on this object's Animator, and stores
 * a callback for each that runs when the matching end method is called.
 */
using UnityEngine;
using System;

public class AdsAnimationsController : MonoBehaviour
{
    private string apearAnimationTrigger = "Apear";
    private string disapearAnimationTrigger = "Disapear";

    protected Action onApearAnimationEndCallback;
    protected Action onDisapearAnimationEndCallback;

    protected Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Replaces any earlier appear callback, so only the latest caller is notified.
    /// </summary>
    public void PlayApearAnimation(Action callback)
    {
        onApearAnimationEndCallback = callback;
        animator.SetTrigger(apearAnimationTrigger);
    }

    public void PlayDisapearAnimation(Action callback)
    {
        onDisapearAnimationEndCallback = callback;
        animator.SetTrigger(disapearAnimationTrigger);
    }

    /// <summary>
    /// Does nothing if no callback was set; the callback is kept afterwards, so another call runs
    /// it again.
    /// </summary>
    public void OnApearAnimationEnd()
    {
        if(onApearAnimationEndCallback != null)
            onApearAnimationEndCallback();
    }

    public void OnDisapearAnimationEnd()
    {
        if (onDisapearAnimationEndCallback != null)
            onDisapearAnimationEndCallback();
    }
}
