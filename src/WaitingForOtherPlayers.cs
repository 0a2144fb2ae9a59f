/*
 * Shows a waiting message with a fade-in, holds it for timeBeforeHide seconds, then fades out. The
 * end of the fade-out asks DecideNextScreen to show the ranking, and a later end callback destroys
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class WaitingForOtherPlayers : MonoBehaviour {
    
    public float timeBeforeHide = 1.5f;

    private DecideNextScreen decideNextScreen;

    public void Start() {
        decideNextScreen = FindObjectOfType<DecideNextScreen>();
        FadeIn();
    }
    public void FadeIn() {
        GetComponent<Animator>().SetTrigger("FadeIn");
    }
    public void FadeOut() {
        GetComponent<Animator>().SetTrigger("FadeOut");
    }

    public void EndOfFadeOut()
    {
        decideNextScreen.showRanking();
    }

    public void EndOfFadeOut2()
    {
        Destroy(gameObject);
    }
    public void EndOfFadeIn() {
        StartCoroutine(Timer());
    }

    private IEnumerator Timer() {

        // WaitForSeconds uses scaled time, so a zero time scale postpones the fade-out.
        yield return new WaitForSeconds(timeBeforeHide);
        FadeOut();
        StopCoroutine(Timer());
    }
}
