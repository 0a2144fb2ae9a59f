/*
 * Turns up to two screen touches into run, jump and flight commands for the JumperController found
 * in the scene. Each frame, Update copies the device touches into leftTouch and rightTouch. It
 * then either waits for release or dispatches on the jumper's current state. On the start beam a
 * press starts the run, and on the inroad the timing gap between two fingers sets the jump power.
 * In the air, both fingers request landing and a single finger steers.
 */
using System;
using UnityEngine;

public class JumperInputController : MonoBehaviour
{
    private JumperController jumperController;

    /// <summary>
    /// Set after a start or jump and by SetWaitingForTouchesRelease; while it is true, Update skips
    /// the state handlers and only checks for release, so one press cannot act twice.
    /// </summary>
    private bool waitForTouchRelease;

    private TouchState 
        leftTouch = new TouchState(),
        rightTouch = new TouchState();

    /// <summary>
    /// Caps how many device touches are read; GetTouchById only maps indices 0 and 1, so a value
    /// above 2 would hand ServeTouch a null state.
    /// </summary>
    private int maxTouches = 2;

    /// <summary>
    /// Times are in the same units as TouchState.touchTime; maxPressTimeInRoad is both the
    /// single-finger hold limit and the divisor of the two-finger timing gap.
    /// </summary>
    [SerializeField]
    private float
    maxPressTimeInRoad = 0.25f,
    onFlyMaxTime = 0.3f,
    onFlyMaxDistance = 40;

    private void Awake()
    {
        jumperController = FindObjectOfType<JumperController>();
    }

    void Update ()
    {
        // Input is refreshed before the branch so the release check and the state handlers both
        // see this frame's touches.
        OnDeviceInput();
        if (waitForTouchRelease)
        {
            WaitForTouchesRelease();
        }
        else
        {
            OnPlayerControll();
        }
    }

    private void OnDeviceInput()
    {        
        // Touches map to leftTouch and rightTouch by their index in Unity's touch list, not by
        // screen side; with one finger down the right state is reset so a stale second touch
        // cannot count as held.
        if (UnityEngine.Input.touchCount > 0)
        {
            if (UnityEngine.Input.touchCount < 2)
            {
                ServeTouch(0);
                rightTouch.ResetTouch();
            }
            else 
            {
                for (int i = 0; i <Mathf.Min(UnityEngine.Input.touchCount, maxTouches); i++)
                {
                    ServeTouch(i);
                }
            }
        }
        else
        {
            ResetTouches();
        }
    }

    private void ResetTouches()
    {
        leftTouch.ResetTouch();
        rightTouch.ResetTouch();
    }

    private void OnPlayerControll ()
    {
        switch (jumperController.jumperState) {
        case JumperState.OnStartBeam:
            OnStartBeamState ();
            break;
        case JumperState.OnInroad:
            OnInroadState ();
            break;
        case JumperState.OnAir:
            OnAirState ();
            break;
        case JumperState.Landing:
            OnLandingState ();
            break;
        case JumperState.Landed:
            OnLandedState ();
            break;
        case JumperState.OnControllLost:
            OnControllLostState ();
            break;
        default:
            // Any state without a case here throws, so a new JumperState value needs a branch,
            // even an empty one like Landing.
            throw new ArgumentOutOfRangeException ();
        }
    }

    private void ServeTouch( int touchId )
    {
        var touch = UnityEngine.Input.GetTouch(touchId);
        var touchState = GetTouchById (touchId);

        // Ended and Canceled close the touch; every other listed phase updates it with the current
        // screen position.
        switch (touch.phase)
        {
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                touchState.EndTouch();
                break;
            case TouchPhase.Began:
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                touchState.SetNewTouchState((Vector3)touch.position);
                break;
        }
    }

    protected TouchState GetTouchById(int id)
    {
        switch (id) {
        case 0:
            return leftTouch;
        case 1:
            return rightTouch;
        default:
            return null;
        }
    }

    private void OnEditorInput()
    {
        if (UnityEngine.Input.GetMouseButton(0))
        {
            leftTouch.SetNewTouchState (UnityEngine.Input.mousePosition);
        } 
        else
        {
            leftTouch.EndTouch ();
        }

        if (UnityEngine.Input.GetMouseButton(1))
        {
            rightTouch.SetNewTouchState (UnityEngine.Input.mousePosition);
        }
        else
        {
            rightTouch.EndTouch ();
        }
    }

    protected void OnStartBeamState()
    {
        if (leftTouch.WasPressed())
        {
            jumperController.OnStartSkiController ();
            waitForTouchRelease = true;
        }
    }

    protected void OnInroadState()
    {
        if (TwoTouchesActive ())
        {
            // With maxPressTimeInRoad 0.25, fingers pressed together give 0.5*(1-0)+0.5 = 1, and a
            // 0.125 gap gives 0.5*0.5+0.5 = 0.75. A gap of 0.25 or more yields 0.5 or less and is
            // clamped to 0.5.
            var resultPower = 0.5f * (1 - Mathf.Abs (leftTouch.touchTime - rightTouch.touchTime) / maxPressTimeInRoad) + 0.5f;
            resultPower = Mathf.Clamp (resultPower, 0.5f, 1);
            jumperController.OnSkiController (resultPower);
            waitForTouchRelease = true;

            AnalyticsController.PlayerJumpedEvent (AnalyticsController.JumpType.TwoFingers);
        }
        else if (leftTouch.IsTouched () && leftTouch.touchTime >= maxPressTimeInRoad 
            || rightTouch.IsTouched () && rightTouch.touchTime >= maxPressTimeInRoad
            || leftTouch.WasPressed() || rightTouch.WasPressed())
        {
            // Reached when only one finger counts, either held for at least maxPressTimeInRoad or
            // reported by WasPressed; this gives the minimum power 0.5 and shows the bad-jump
            // panel loaded from Resources.
            jumperController.OnSkiController (0.5f);
            waitForTouchRelease = true;

            var badJumpPrefab = Resources.Load<GameObject>("UI/UI_BadJumpPanel");
            Instantiate(badJumpPrefab);

            AnalyticsController.PlayerJumpedEvent (AnalyticsController.JumpType.OneFinger);
        } 
    }

    protected void OnAirState()
    {
        if (TwoTouchesActive ()) 
        {
            // No release wait is set here, so landing is requested on every frame both fingers
            // stay down; otherwise the left touch's per-frame distance steers the flight.
            jumperController.OnControllLanding ();
        } 
        else 
        {
            jumperController.OnControllCharacterInAir (leftTouch.lastFrameDistance);
        }
    }

    protected bool WasPressedOnAirState ()
    {
        if (leftTouch.WasPressed() && leftTouch.touchTime < onFlyMaxTime && leftTouch.moveDistance < onFlyMaxDistance) {
            Debug.Log (leftTouch.touchTime);
            return true;
        }
        if (leftTouch.WasPressed ()) {
            Debug.Log (leftTouch.touchTime);
            Debug.Log (leftTouch.moveDistance);

        }
        if (rightTouch.WasPressed() && rightTouch.touchTime < onFlyMaxTime && rightTouch.moveDistance < onFlyMaxDistance)
        {
            Debug.Log (rightTouch.touchTime);
            return true;
        }
        Debug.Log ("Not pressed");
        return false;
    }

    /// <summary>
    /// Landing, Landed and lost-control states take no input.
    /// </summary>
    protected void OnLandingState()
    {
    }

    protected void OnLandedState()
    {
    }

    protected void OnControllLostState()
    {
    }

    protected bool AnyTouchActive ()
    {
        return leftTouch.IsTouched () || rightTouch.IsTouched ();
    }

    public bool TwoTouchesActive()
    {
        return leftTouch.IsTouched () && rightTouch.IsTouched ();
    }

    /// <summary>
    /// Lets other components block the state handlers until both fingers lift.
    /// </summary>
    public void SetWaitingForTouchesRelease ()
    {
        waitForTouchRelease = true;
    }

    protected void WaitForTouchesRelease()
    {
        // A touch still down, or one WasPressed reports, keeps the wait on; the flag clears only
        // on a frame where both touches report neither.
        if (leftTouch.IsTouched () || leftTouch.WasPressed ())
        {
            return;
        }
        if (rightTouch.IsTouched () || rightTouch.WasPressed())
        {
            return;
        }

        waitForTouchRelease = false;
    }
}
