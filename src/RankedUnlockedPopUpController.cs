/*
 * Controls a pop-up: the OK button starts the DisappearCanvas animation, and the end of the fade
 * runs the OnPanelDestroy callback and then destroys the panel. HaveFunWithStar shrinks the star
 * over 0.1 s and moves it to a different random origin with a random rotation. It then grows the
 * star back to scale 2 over 0.2 s with easeOutBack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankedUnlockedPopUpController : MonoBehaviour
{
    public Transform star;
    public List<Transform> starOrigins;

    public Action OnPanelDestroy;

    /// <summary>
    /// This holds the index in starOrigins where the star sits now. It starts at 0.
    /// </summary>
    private int currentOrigin;

    private float maxScale = 2f;

    public void OnOkButtonPressed()
    {
        GetComponent<Animator>().SetTrigger("DisappearCanvas");
    }

    public void OnPanelFadeOutCompleted()
    {
        if (OnPanelDestroy != null)
        {
            OnPanelDestroy();
        }
        Destroy(this.gameObject);
    }

    private void AppearStar()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 0f,
                                     "to", 1f,
                               "onupdate", "StarTween",
                                   "time", 0.2f,
                               "easetype", iTween.EaseType.easeOutBack
        ));
    }

    private void DisappearStar()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                                   "from", 1f,
                                     "to", 0f,
                               "onupdate", "StarTween",
                                   "time", 0.1f,
                           "oncomplete", "OnStarDisappearCompleted"
        ));
    }

    public void HaveFunWithStar()
    {
        DisappearStar();
    }

    private void OnStarDisappearCompleted()
    {
        int index = currentOrigin;
        // The loop rerolls until the index differs from the current one. Range(0, 5) returns 0–4,
        // so starOrigins needs at least five entries.
        while (index == currentOrigin)
        {
            index = UnityEngine.Random.Range(0, 5);
        }

        currentOrigin = index;

        star.SetParent(starOrigins[index]);
        // A zero anchored position centres the star on its new parent.
        star.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        star.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));

        AppearStar();
    }

    private void StarTween(float tweenValue)
    {
        // A tween value of 0–1 maps to a scale of 0–2. easeOutBack overshoots, so the scale
        // briefly goes above 2.
        float scaleToReturn = maxScale * tweenValue;
        star.GetComponent<RectTransform>().localScale = Vector3.one * scaleToReturn;
    }
}
