/*
 * Fades in the continue button through the animator and turns off the skip button's raycasts and
 * interaction.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordBeatenCanvasEventsHandler : MonoBehaviour
{
    public void FadeInContinueButton()
    {
        GetComponent<Animator>().SetTrigger("FadeInContinueButton");
        transform.FindDeepChild("SkipButton").GetComponent<Image>().raycastTarget = false;
        transform.FindDeepChild("SkipButton").GetComponent<Button>().interactable = false;
    }
}
