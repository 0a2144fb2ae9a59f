/*
 * Plays the intro and outro of a quick-game canvas. Awake records where the two corner panels sit
 * in the scene as their final pose and moves them to fixed offsets from it. It hides the canvas
 * groups and shrinks three hill miniatures to zero scale. A fixed-step coroutine fades the main
 * canvas in, and then one 0–1 tween drives the corner positions and rotations and the title and
 * cancel alphas through OnCanvasAppearUpdate. FadeOutWholeCanvas runs the same tween from 1 to 0
 * while a second coroutine fades the main group out and then destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuickGameCanvasAnimator : MonoBehaviour 
{
    private CanvasGroup mainCanvasGroup;
    public RectTransform lowerCorner;
    public RectTransform upperCorner;

    public CanvasGroup titleCanvasGroup;
    public RectTransform titlePanel;

    public CanvasGroup cancelButtonCanvasGroup;

    private Vector3 lowerCornerFinalPosition;
    private Vector3 lowerCornerStartingPosition;
    private float lowerCornerFinalRotation;
    private float lowerCornerStartingRotation;

    private Vector3 upperCornerFinalPosition;
    private Vector3 upperCornerStartingPosition;
    private float upperCornerFinalRotation;
    private float upperCornerStartingRotation;

    private RectTransform hillMiniature1;
    private RectTransform hillMiniature2;
    private RectTransform hillMiniature3;

    private void Awake()
    {
        DefineConnections();
        // This order is required: the final pose must be read before SetStartingTransforms derives
        // offsets from it and before InitializeCanvasWithStartingTransforms moves the corners
        // away.
        SetCurrentTransformsAsFinalTransforms();
        SetStartingTransforms();
        InitializeCanvasWithStartingTransforms();
        StartCoroutine(AnimatingCanvasAppearing());
    }

    private void DefineConnections()
    {
        mainCanvasGroup = GetComponent<CanvasGroup>();

        // The miniatures are found by child name, so these strings must match the hierarchy.
        hillMiniature1 = transform.FindDeepChild("QuickGameHillMiniature1").GetComponent<RectTransform>();
        hillMiniature2 = transform.FindDeepChild("QuickGameHillMiniature2").GetComponent<RectTransform>();
        hillMiniature3 = transform.FindDeepChild("QuickGameHillMiniature3").GetComponent<RectTransform>();
    }

    private void SetCurrentTransformsAsFinalTransforms()
    {
        // These are world-space positions, so the offsets added in SetStartingTransforms are world
        // units.
        lowerCornerFinalPosition = lowerCorner.position;
        upperCornerFinalPosition = upperCorner.position;

        // Only the z angle is kept, because the corners are later rebuilt with Euler(0, 0, z).
        // eulerAngles gives 0–360, so −5° is read as 355°.
        lowerCornerFinalRotation = lowerCorner.rotation.eulerAngles.z;
        upperCornerFinalRotation = upperCorner.rotation.eulerAngles.z;
    }

    private void SetStartingTransforms()
    {
        // For example, a lower corner placed at (200, 100, 0) starts at (86, −213, 0) and slides
        // back to (200, 100, 0).
        lowerCornerStartingPosition = lowerCornerFinalPosition + new Vector3(-114f, -313f, 0f);
        upperCornerStartingPosition = upperCornerFinalPosition + new Vector3(670f, -123f, 0f);

        // A final z of 10° gives a start of 35°, and the tween turns it from 35° back to 10°. A
        // start of 370° also works, because Euler accepts angles past 360.
        lowerCornerStartingRotation = lowerCornerFinalRotation + 25f;
        upperCornerStartingRotation = upperCornerFinalRotation - 12f;

        // The main group is faded in by the coroutine, and the title and cancel groups are faded
        // in by the tween. The hill miniatures are not rescaled anywhere in this class.
        titleCanvasGroup.alpha = 0f;
        mainCanvasGroup.alpha = 0f;
        cancelButtonCanvasGroup.alpha = 0f;

        hillMiniature1.localScale = Vector3.zero;
        hillMiniature2.localScale = Vector3.zero;
        hillMiniature3.localScale = Vector3.zero;
    }

    private void InitializeCanvasWithStartingTransforms()
    {
        lowerCorner.position = lowerCornerStartingPosition;
        upperCorner.position = upperCornerStartingPosition;
        // Applying the start pose in Awake means the first rendered frame already shows the
        // corners off position.
        lowerCorner.rotation = Quaternion.Euler(0f, 0f, lowerCornerStartingRotation);
        upperCorner.rotation = Quaternion.Euler(0f, 0f, upperCornerStartingRotation);
    }

    private void AnimateContentAppear()
    {
        // iTween calls OnCanvasAppearUpdate by name with eased values from 0 to 1 over 0.8 s.
        // easeOutQuart makes most of the motion happen early.
        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 0f,
                                     "to", 1f,
                               "onupdate", "OnCanvasAppearUpdate",
                                   "time", 0.8f, 
                               "easetype", iTween.EaseType.easeOutQuart
        ));
        
        // MoveFrom places the title 80 units to the right and slides it back to where it is now
        // over 1 s.
        iTween.MoveFrom(titlePanel.gameObject, titlePanel.position + Vector3.right * 80f, 1f);
    }
    
    private void AnimateContentDisappear()
    {
        // Running the same update from 1 to 0 returns the corners to their start offsets and fades
        // the title and cancel button out.
        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 1f,
                                     "to", 0f,
                               "onupdate", "OnCanvasAppearUpdate",
                                   "time", 0.8f, 
                               "easetype", iTween.EaseType.easeOutQuart
        ));
        
        // MoveTo slides the title 80 units to the right from its current position.
        iTween.MoveTo(titlePanel.gameObject, titlePanel.position + Vector3.right * 80f, 1f);
    }

    private void OnCanvasAppearUpdate(float value)
    {
        // This is a linear blend: a value of 0 gives the start pose and 1 gives the final pose.
        // With start x = 86, final x = 200 and value 0.5, x is 143.
        lowerCorner.position = lowerCornerStartingPosition + (lowerCornerFinalPosition - lowerCornerStartingPosition) * value;
        upperCorner.position = upperCornerStartingPosition + (upperCornerFinalPosition - upperCornerStartingPosition) * value;

        lowerCorner.rotation = Quaternion.Euler(0f, 0f, lowerCornerStartingRotation + (lowerCornerFinalRotation - lowerCornerStartingRotation) * value);
        upperCorner.rotation = Quaternion.Euler(0f, 0f, upperCornerStartingRotation + (upperCornerFinalRotation - upperCornerStartingRotation) * value);

        titleCanvasGroup.alpha = value;

        cancelButtonCanvasGroup.alpha = value;
    }

    private IEnumerator AnimatingCanvasAppearing()
    {
        float alpha = 0f;

        // Each fixed step adds 5 × fixedDeltaTime. With a 0.02 s step that is 0.1 per step, so
        // about 10 steps or 0.2 s. The speed follows the physics timestep, not the frame rate.
        while(alpha < 1f)
        {
            alpha += 5f * Time.fixedDeltaTime;
            mainCanvasGroup.alpha = alpha;
            yield return new WaitForFixedUpdate();
        }

        // The content tween starts only after the main canvas is fully visible.
        AnimateContentAppear();
    }

    public IEnumerator AnimatingCanvasDisappearing()
    {
        float alpha = 1f;

        while(alpha > 0f)
        {
            alpha -= 5f * Time.fixedDeltaTime;
            mainCanvasGroup.alpha = alpha;
            yield return new WaitForFixedUpdate();
        }

        // Destroy removes the whole canvas object, and the tweens on it go with it.
        Destroy(gameObject);
    }

    public void FadeOutWholeCanvas()
    {
        // The coroutine and the tween start together, so the canvas fades while its content moves
        // out.
        StartCoroutine(AnimatingCanvasDisappearing());
        AnimateContentDisappear();
    }
}
