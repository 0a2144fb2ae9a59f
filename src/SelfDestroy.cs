/*
 * Starts a "Disapear" animation with a click sound, and Destroy removes the object. On Android or
 * in the editor, Escape fires the same trigger while the Canvas is enabled.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour {
	
    /// <summary>
    /// This flag makes repeated RequestDestroy calls fire the trigger only once. The Escape path in
    /// Update neither checks nor sets it.
    /// </summary>
    private bool isDestroyed = false;

	public void RequestDestroy()
    {
        if (isDestroyed)
        {
            return;
        }
        GetComponent<Animator>().SetTrigger("Disapear");
        FindObjectOfType<AudioController>().Play("snd_button");
        isDestroyed = true;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
                // The Canvas is read without a null check, so this path needs a Canvas component
                // on the object.
                if (GetComponent<Canvas>().enabled) {
                    if (GetComponent<Animator>() != null) {
                        GetComponent<Animator>().SetTrigger("Disapear");
                        FindObjectOfType<AudioController>().Play("snd_button");
                    }
                } 
            }  
        }  
    }

}
