/*
 * Plays the "test" clip and the "background_music" track through the scene's AudioController, then
 * stops the test sound at once.
 */
using UnityEngine;

public class SoundTest : MonoBehaviour
{
    AudioController contr;
    GameObject obj;
    AudioSource source;

    void Start()
    {
        contr = FindObjectOfType<AudioController>();

        obj = contr.Play("test", null, true);
        source = obj != null ? obj.GetComponent<AudioSource>() : null;
        contr.PlayBackground("background_music");

        if (obj != null)
        {
            obj.GetComponent<AudioSource>().Stop();
        }
    }
}
