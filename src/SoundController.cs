/*
 * Pauses its GameObject's AudioSource whenever the active scene changes, unless
 * AudioController.Play marked the sound as spanning multiple scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundController : MonoBehaviour
{
    bool multipleScenes = false;

    void Awake()
    {
        SceneManager.activeSceneChanged += OnActiveSceneChange;
    }

    void OnDisable()
    {
        SceneManager.activeSceneChanged -= OnActiveSceneChange;
    }

    void OnActiveSceneChange(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
    {
        if (!multipleScenes)
        {
            // Pause rather than Stop, so the source keeps its clip and playback position.
            GetComponent<AudioSource>().Pause();
        }
    }

    public void SetMultipleScenes(bool b)
    {
        multipleScenes = b;
    }
}
