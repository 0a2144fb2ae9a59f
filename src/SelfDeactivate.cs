/*
 * Hides a UI object by disabling its Canvas rather than the GameObject. RequestDeactivation only
 * fires the "Disapear" animator trigger and plays the click sound.
 */
using UnityEngine;

public class SelfDeactivate : MonoBehaviour {
	
	public void Deactivate()
    {
        Canvas canvas = GetComponent<Canvas>();

        // If there is no Canvas, nothing happens.
        if (canvas!=null)
            canvas.enabled = false;
    }

    public void RequestDeactivation()
    {
        GetComponent<Animator>().SetTrigger("Disapear");
        FindObjectOfType<AudioController>().Play("snd_button");
    }
}
