/*
 * Sets the object's uniform local scale once in Awake from the main camera's aspect ratio. It
 * interpolates linearly between the scales set for 16:9, 2:1 and 4:3 screens. Aspects past 2:1 or
 * 4:3 are extrapolated along the same line rather than clamped.
 */
using UnityEngine;

public class AspectRatioScaler : MonoBehaviour
{
    public float scaleAtDefaultScreenRatio;
    public float scaleAtThinScreenRatio;
    public float scaleAtThickScreenRatio;

    private float defaultScreenRatio = 16 / 9f;
    private float thinScreenRatio = 2f;
    private float thickScreenRatio = 4 / 3f;

    private void Awake()
    {
        SetTransformScale();
    }

    private void SetTransformScale()
    {
        float screenAspect = Camera.main.aspect;
        Vector3 newScale = new Vector3();

        // Both ranges below are negative, and so is the difference, so the ratio is positive and
        // reaches exactly 1 at the 2:1 or 4:3 endpoint; an aspect exactly equal to 16/9 falls to
        // the last branch.
        if (screenAspect > defaultScreenRatio)
        {
            float ratioRange = defaultScreenRatio - thinScreenRatio;
            float scaleRange = scaleAtDefaultScreenRatio - scaleAtThinScreenRatio;
            float currRatioDiff = defaultScreenRatio - screenAspect;
            float scale = scaleAtDefaultScreenRatio - (currRatioDiff / ratioRange) * scaleRange;
            newScale.Set(scale, scale, scale);
            transform.localScale = newScale;
        }
        else if (screenAspect < defaultScreenRatio)
        {
            // For aspect 1.5, default scale 1 and thick scale 0.8: -0.278 / -0.444 = 0.625, which
            // gives 1 + 0.625 × -0.2 = 0.875.
            float ratioRange = thickScreenRatio - defaultScreenRatio;
            float scaleRange = scaleAtThickScreenRatio - scaleAtDefaultScreenRatio;
            float currRatioDiff = screenAspect - defaultScreenRatio;
            float scale = scaleAtDefaultScreenRatio + (currRatioDiff / ratioRange) * scaleRange;
            newScale.Set(scale, scale, scale);
            transform.localScale = newScale;
        }
        else
        {
            newScale.Set(scaleAtDefaultScreenRatio, scaleAtDefaultScreenRatio, scaleAtDefaultScreenRatio);
            transform.localScale = newScale;
        }
    }
}
