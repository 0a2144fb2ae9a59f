/*
 * Sets the CanvasScaler to match height on screens wider than 16:9 and width otherwise.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CanvasScalerMatchToAspectRation : MonoBehaviour
{
    private void Awake()
    {
        this.CalculateAndSetAspectRatio();
    }

    public void CalculateAndSetAspectRatio()
    {
        float screenAspectRatio = 16f / 9f;
        float screenInited = (float)Screen.width / (float)Screen.height;

        // E.g. 2340×1080 gives about 2.17 > 1.78, so height is matched.
        if (screenInited > screenAspectRatio)
        {
            this.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1;
        }
        else
        {
            this.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
        }
    }
}
