/*
 * Makes the camera follow the jumper found in Start, and animates the main camera's field of view.
 * LateUpdate moves the camera to the target's x and y plus offset and keeps the camera's own z.
 * FixedUpdate runs at most one FOV animation per step: widening to OnFlyCameraFOV, started by
 * SetIncreaseCameraAnimation, or narrowing to onPlayerZoomFOV, started by
 * SetPlayerZoomInPlayerAnimation. While zooming in, LateUpdate also raises offset.y.
 * resetCameraFOV clears both flags, the offsets and the zoom speed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    public float interpVelocity;
    public float minDistance;
    public float followDistance;
    public GameObject target;
    public Vector3 offset;
    private Vector3 targetPos;
    private JumperController jumperController;
    protected bool playIncreaseCameraAnimation;
    protected bool playZoomInPlayer;

    private float initialCameraFOV = 35f;

    private float onFlyCameraFOV = 70f;

    protected float onPlayerZoomFOV = 35;

    protected float yOffset = 0;
    protected float yOffsetTarget = 1.2f;
    public float zoomSpeed = 0.5f;
    public float zoomSpeedTarget = 5f;

    public float OnFlyCameraFOV { get => onFlyCameraFOV; set => onFlyCameraFOV = value; }
    public float InitialCameraFOV { get => initialCameraFOV; protected set => initialCameraFOV = value; }

    // Use this for initialization
    void Start()
    {
        targetPos = transform.position;
        offset = Vector3.zero;

        jumperController = FindObjectOfType<JumperController>();
        target = jumperController.gameObject;
    }

    void FixedUpdate()
    {
        // Widening wins when both flags are set. The zoom-in runs only once widening has finished
        // or been cancelled.
        if (playIncreaseCameraAnimation)
        {
            PlayIncreaseCameraAnimation();
        }
        else if (playZoomInPlayer)
        {
            PlayZoomInPlayerAnimation();
        }
    }

    void LateUpdate()
    {
        if (target)
        {
            Vector3 posNoZ = transform.position;
            posNoZ.z = target.transform.position.z;
            Vector3 targetDirection = (target.transform.position - posNoZ);

            interpVelocity = targetDirection.magnitude * 10f;

            targetPos = target.transform.position;

            if (playZoomInPlayer)
            {
                // zoomSpeed eases toward zoomSpeedTarget (5) and sets how fast yOffset moves
                // toward 1.2. This raises the framing on the player during the zoom.
                zoomSpeed = Mathf.Lerp(zoomSpeed, zoomSpeedTarget, 0.5f * Time.deltaTime);
                yOffset = Mathf.SmoothStep(yOffset, yOffsetTarget, zoomSpeed * Time.deltaTime);

                offset.y = yOffset;
            }


            // Keeps the camera's own depth, so only x and y follow the target.
            targetPos.z = transform.position.z;

            // A Lerp factor of 1 returns the end point, so the camera snaps to targetPos + offset
            // every frame with no smoothing.
            transform.position = Vector3.Lerp(transform.position, targetPos + offset, 1);
        }
    }

    protected void PlayIncreaseCameraAnimation()
    {
        float distanceToDestination = Mathf.Abs(Camera.main.fieldOfView - OnFlyCameraFOV);
        // The step is the remaining gap times 2 per second. For example, from 35 to 70 with a
        // fixedDeltaTime of 0.02, the first step adds 35 × 0.02 × 2 = 1.4, and later steps shrink
        // as the gap closes.
        Camera.main.fieldOfView += distanceToDestination * Time.fixedDeltaTime * 2;

        if (Camera.main.fieldOfView >= OnFlyCameraFOV)
        {
            EndOfCameraIncreasePOVAnimation();
        }
    }

    protected void EndOfCameraIncreasePOVAnimation()
    {
        Camera.main.fieldOfView = OnFlyCameraFOV;
        playIncreaseCameraAnimation = false;
    }

    protected void PlayZoomInPlayerAnimation()
    {
        if (Camera.main != null)
        {
            targetPos.y = Mathf.Lerp(targetPos.y, targetPos.y + 0.1f, 3f * Time.fixedDeltaTime);

            zoomSpeed = Mathf.Lerp(zoomSpeed, zoomSpeedTarget, 0.5f * Time.fixedDeltaTime);

            // SmoothStep clamps its factor to 0–1, so a growing zoomSpeed moves the FOV a larger
            // share of the way toward onPlayerZoomFOV each step.
            Camera.main.fieldOfView = Mathf.SmoothStep(Camera.main.fieldOfView, onPlayerZoomFOV, zoomSpeed * Time.fixedDeltaTime);

            // Once the FOV reaches or passes the target, it snaps to the exact value and the zoom
            // flag is cleared.
            if (Camera.main.fieldOfView <= onPlayerZoomFOV)
            {
                EndOfZoomInAnimation();
            }
        }
    }

    protected void EndOfZoomInAnimation()
    {
        Camera.main.fieldOfView = onPlayerZoomFOV;
        playZoomInPlayer = false;
    }

    public void SetPlayerZoomInPlayerAnimation()
    {
        // Does nothing if the FOV is already at the zoom value. Otherwise it cancels any widening,
        // which would otherwise take priority in FixedUpdate.
        if (Camera.main.fieldOfView != onPlayerZoomFOV)
        {
            playIncreaseCameraAnimation = false;
            playZoomInPlayer = true;
        }
    }

    public void SetIncreaseCameraAnimation()
    {
        playIncreaseCameraAnimation = true;
    }

    public void resetCameraFOV()
    {
        Camera.main.fieldOfView = InitialCameraFOV;

        playIncreaseCameraAnimation = false;
        playZoomInPlayer = false;

        yOffset = 0;
        offset = Vector3.zero;
        // Restores the starting zoomSpeed so the next zoom-in ramps up from the same value.
        zoomSpeed = 0.5f;
    }
}
