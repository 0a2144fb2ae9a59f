/*
 * Fades a UI image to grayscale and then fires the animator's SwapRecords trigger. Awake gives the
 * image its own material copy, and OnFadeInCompleted runs a 0.3 s iTween from 0 to 1 that feeds
 * GrayScaleTween and ends in OnGrayScaleAnimationCompleted.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptiveGrayScale : MonoBehaviour
{
    public Image grayScaleImage;
    private Material grayScaleMaterial;

    private void Awake()
    {
        // Copying the material keeps _GrayScale changes off the shared material that other images
        // may use.
        grayScaleMaterial = new Material(grayScaleImage.material);
        grayScaleImage.material = grayScaleMaterial;
    }

    public void OnFadeInCompleted()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                                       "from", 0f,
                                         "to", 1f,
                                   "onupdate", "GrayScaleTween",
                                       "time", 0.3f,
                                 "oncomplete", "OnGrayScaleAnimationCompleted" 
        ));
    }

    /// <summary>
    /// iTween calls this by its name string on each update, so renaming it breaks the tween.
    /// </summary>
    public void GrayScaleTween(float value)
    {
        grayScaleMaterial.SetFloat("_GrayScale", value);
    }

    public void OnGrayScaleAnimationCompleted()
    {
        GetComponent<Animator>().SetTrigger("SwapRecords");
    }
}
