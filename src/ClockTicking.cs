/*
 * Blinks the Text on this GameObject by swapping its color every half second between the color it
 * had at Start and a fixed opaque color, looping for as long as the component lives.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClockTicking : MonoBehaviour
{
    private Coroutine tickingCoroutine;
    private Text timeLeftText;
    private Color illuminatingColor;
    private Color fadedColor;

    private bool illuminating = true;
    
    private void Start()
    {
        timeLeftText = GetComponent<Text>();
        // The color set on the Text before Start is stored so every other blink returns to it
        // exactly.
        illuminatingColor = timeLeftText.color;
        fadedColor = new Color(0.663f, 0.161f, 0.31f, 1f);
        tickingCoroutine = StartCoroutine(TickingCoroutine());
    }

    private IEnumerator TickingCoroutine()
    {
        // The original color stays for the first half second before the first switch to the faded
        // color.
        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            if (illuminating)
            {
                illuminating = false;
                timeLeftText.color = fadedColor;
            }
            else
            {
                illuminating = true;
                timeLeftText.color = illuminatingColor;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
