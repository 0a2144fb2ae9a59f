/*
 * Sets the attached camera's orthographic size from its aspect, in edit mode too; the screen size
 * fields only record values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeCameraToScreen : MonoBehaviour
{
    [SerializeField]
    private int screenWidth;
    [SerializeField]
    private int screenHeight;

    private void OnEnable()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        ResizeCamera();
    }

    [ContextMenu("Resize")]
    private void ResizeCamera()
    {
        Camera camera = GetComponent<Camera>();

        float multiplierToFixWidth = 1.0f / camera.aspect;
        float camerasRatio = 9f / 16f;

        // 16:9 gives 3.6, and 2:1 gives 0.5 / 0.5625 × 3.6 = 3.2; 4:3 computes 4.8 but is capped
        // at 3.6.
        camera.orthographicSize = Mathf.Min(3.6f, 3.6f * multiplierToFixWidth / camerasRatio);
    }
}
