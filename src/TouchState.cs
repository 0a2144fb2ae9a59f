/*
 * Tracks one touch across frames: SetNewTouchState is called each frame while touched, EndTouch on
 * release, and the queries read the result. Starting from Ended, the first call sets Began and
 * clears the counters, and later calls add travelled distance and time.
 */
using UnityEngine;

public class TouchState
{
    public float touchTime;

    public TouchPhase touchState;
    public TouchPhase lastFrameState;

    public Vector3 touchPosition;
    public float moveDistance;
    public float lastFrameDistance;

    public TouchState()
    {
        touchTime = 0f;
        touchState = TouchPhase.Ended;
        touchPosition = Vector3.zero;
        moveDistance = 0;
    }

    public void SetNewTouchState(Vector3 newPosition)
    {
        lastFrameState = touchState;

        if (touchState == TouchPhase.Ended)
        {
            touchState = TouchPhase.Began;
            moveDistance = 0f;
            lastFrameDistance = 0f;
            touchTime = 0;
        }
        else
        {
            // Converting to Vector2 drops z, and lastFrameDistance keeps only the signed vertical
            // step.
            var movedDistance = Vector2.Distance(touchPosition, newPosition);
            moveDistance += movedDistance;
            var lastDistance = newPosition.y - touchPosition.y;
            lastFrameDistance = lastDistance;

            touchTime += Time.deltaTime;
       }

        touchPosition = newPosition;
    }

    public void EndTouch()
    {
        lastFrameState = touchState;
        touchState = TouchPhase.Ended;
    }

    public void ResetTouch()
    {
        // Unlike EndTouch, this also sets lastFrameState to Ended, so WasPressed returns false
        // afterward.
        touchState = TouchPhase.Ended;
        lastFrameState = TouchPhase.Ended;
        lastFrameDistance = 0f;

        touchTime = 0;
        moveDistance = 0;
    }

    public bool WasPressed()
    {
        // True right after a release: one EndTouch gives true, and a second EndTouch copies Ended
        // into lastFrameState and gives false.
        return lastFrameState != TouchPhase.Ended && touchState == TouchPhase.Ended;
    }

    public bool IsTouched()
    {
        switch (touchState)
        {
            case TouchPhase.Began:
                return true;
            case TouchPhase.Moved:
                return true;
            case TouchPhase.Stationary:
                return true;
        }

        return false;
    }

    public override string ToString()
    {
        return "Touch state: " + touchState.ToString() + " Last State: " + lastFrameState.ToString() + " distnace: " + moveDistance + " press time: " + touchTime;
    }
}
