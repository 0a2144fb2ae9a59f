/*
 * Widens the main camera's field of view at changeFOVSpeed degrees per second once
 * SetIncreaseCameraAnimation is called, stopping at onFlyCameraFOV.
 */
using UnityEngine;

public class ChangeCameraFOV : MonoBehaviour
{
    protected bool playIncreaseCameraAnimation;
    private float changeFOVSpeed = 10f;
    protected float initialCameraFOV = 35f;
    protected float onFlyCameraFOV = 70;

    private void Update()
    {
        if (playIncreaseCameraAnimation == true) PlayIncreaseCameraAnimation();
    }

    protected void PlayIncreaseCameraAnimation()
    {
        Camera.main.fieldOfView += changeFOVSpeed * Time.deltaTime;
        // The last step can overshoot, so it is clamped here, and clearing the flag stops Update
        // from changing the field of view.
        if (Camera.main.fieldOfView >= onFlyCameraFOV)
        {
            Camera.main.fieldOfView = onFlyCameraFOV;
            playIncreaseCameraAnimation = false;
        }
    }

    public void SetIncreaseCameraAnimation()
    {
        playIncreaseCameraAnimation = true;
    }
}
