/*
 * Plays Spine skeleton animations on two tracks of this object's SkeletonAnimation, with track 0
 * for body moves and track 1 for emotions layered on top. The public string fields name animations
 * picked in the inspector for callers to pass in. The WithIdle methods play a clip once from a
 * coroutine and then loop a follow-up clip. They keep one coroutine per track, so a newer request
 * cancels the pending switch of an older one.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class JumperSpineAnimationsController : MonoBehaviour
{
    [SpineAnimation]
    public string sitIdle;
    [SpineAnimation]
    public string downHillAnimation;
    [SpineAnimation]
    public string jump;
    [SpineAnimation]
    public string fly_idle;
    [SpineAnimation]
    public string landfallTelemark;
    [SpineAnimation]
    public string landfallTelemarkWeak;
    [SpineAnimation]
    public string landfall;
    [SpineAnimation]
    public string landfallWeak;
    [SpineAnimation]
    public string happy;

    private SkeletonAnimation skeletonAnimation;

    private const int animationTrack = 0;
    private const int emotionTrack = 1;

    private Coroutine animationCoroutine, emotionCoroutine;

    private void Start()
    {
        // Looked up in Start, so no play method may run before this object's Start has.
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    public void AddAnimation(string animationName, bool loop = false)
    {
        // Queues the clip behind the current one, passing the duration of the animation now on
        // track 0 as the delay; track 0 must already hold an animation.
        skeletonAnimation.state.AddAnimation(animationTrack, animationName, loop, skeletonAnimation.state.GetCurrent(animationTrack).Animation.Duration);
    }

    public void PlayAnimation(string animationName, bool loop = false)
    {
        skeletonAnimation.state.SetAnimation(animationTrack, animationName, loop);
    }

    public void PlayEmotion(string emotionName, bool loop = false)
    {
       skeletonAnimation.state.SetAnimation(emotionTrack, emotionName, loop);
    }

    public void PlayAnimationWithIdle(string animationName, string afterAnimation = "default")
    {
        // Stopping the previous coroutine keeps its delayed idle switch from overriding this newer
        // animation.
        if (animationCoroutine != null)
            StopCoroutine(animationCoroutine);

        animationCoroutine = StartCoroutine(PlayAnimationCorutine(animationName, afterAnimation, animationTrack));
    }

    IEnumerator PlayAnimationCorutine(string animationName, string afterAnimation, int track)
    {
        var animation = skeletonAnimation.state.SetAnimation(track, animationName, false);
        if (animationName == "happy" || animationName == "sad")
            yield return new WaitForSeconds(skeletonAnimation.state.GetCurrent(track).Animation.Duration);
        else 
            yield return new WaitForSeconds(animation.Animation.Duration);

        string afterAnimationName = string.Empty;
        // "default" derives the idle name, so jump becomes jump_idle, and that animation must
        // exist in the skeleton data.
        if (afterAnimation == "default")
        {
            afterAnimationName = animationName + "_idle";
        }
        else
        {
            afterAnimationName = afterAnimation;
        }

        skeletonAnimation.state.SetAnimation(track, afterAnimationName, true);
    }

    public void PlayEmotionsWithIdle(string animationName, string afterAnimation = "default")
    {
        if (emotionCoroutine != null)
            StopCoroutine(emotionCoroutine);

        emotionCoroutine = StartCoroutine(PlayAnimationCorutine(animationName, afterAnimation,emotionTrack));
    }

    public void StopAllAnimations()
    {
        // Only cancels pending idle switches; clips already set on the tracks keep playing.
        StopAllCoroutines();
    }
}
