/*
 * Pulses the alpha of the "LevelShine" child image up and down in an endless coroutine, which
 * Start runs only while the saved player flag for this animation is set. Clicking the first level
 * stops the pulse, hides the image, then clears and saves the flag, so the shine does not come
 * back on later loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Creates a looped fade in - fade out effect for first level of first region
/// </summary>
public class FirstLevelShine : MonoBehaviour
{
    Image imageShine;
    UserPreferences userPreferences;

    /// <summary>
    /// Alpha change per second, scaled by Time.deltaTime; at 1.5 a sweep from 0 to 1 takes about
    /// two thirds of a second at any frame rate.
    /// </summary>
    float alphaStep = 1.5f;

    void Start()
    {
        userPreferences = GameObject.Find("Utilities").GetComponent<UserPreferences>();
        imageShine = transform.Find("LevelShine").GetComponent<Image>();

        if (userPreferences.playerData.firstLevelShineAnimation)
            StartCoroutine(LevelShineAnimation());
    }

    public void OnFirstLevelClick()
    {
        // The coroutine is stopped before alpha is zeroed; otherwise its next frame would raise
        // alpha again.
        StopAllCoroutines();

        Color colorShine = imageShine.color;
        colorShine.a = 0;
        imageShine.color = colorShine;

        if (userPreferences.playerData.firstLevelShineAnimation)
        {
            userPreferences.playerData.firstLevelShineAnimation = false;
            userPreferences.Save(false);
        }
    }

    private IEnumerator LevelShineAnimation()
    {
        bool fadingIn = true;

        while (true)
        {
            // Direction flips only on the frame after alpha passes a bound, so alpha can end one
            // step past 1 or 0 before it turns back.
            if (fadingIn)
            {
                Color colorShine = imageShine.color;

                if (colorShine.a < 1)
                {
                    colorShine.a += alphaStep * Time.deltaTime;
                    imageShine.color = colorShine;
                }
                else
                {
                    fadingIn = false;
                }
            }  else
            {
                Color colorShine = imageShine.color;

                if (colorShine.a > 0)
                {
                    colorShine.a -= alphaStep * Time.deltaTime;
                    imageShine.color = colorShine;
                }
                else
                {
                    fadingIn = true;
                }
            }

            yield return null;
        }
    }
}
