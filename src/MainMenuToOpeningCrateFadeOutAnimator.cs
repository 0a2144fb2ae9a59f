/*
 * Fades the assigned image in from fully transparent, then loads the OpeningLootBoxes scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuToOpeningCrateFadeOutAnimator : MonoBehaviour
{
    public Image image;

    private void Awake() {
        ChangeImageAlpha(0);
        StartCoroutine( Fading());
    }

    private IEnumerator Fading() {
        
        while (image.color.a < 1) {
            // Alpha rises by 5 per second of fixed time. With a 0.02 fixed step it gains 0.1 per
            // step and reaches 1 after about 10 steps.
            ChangeImageAlpha(image.color.a + 5 * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
        SceneManager.LoadScene("OpeningLootBoxes");
    }


    private void ChangeImageAlpha(float alpha) {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
