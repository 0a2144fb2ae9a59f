/*
 * Drives a loading overlay. StartLoadingCanvasAnimation stores the target scene, blocks input,
 * adjusts audio and fires the slide-in trigger. StartLoadingAsyncScene then loads the stored
 * scene, and OnAnimationSlideOutEnd unblocks input, resets the low-pass filter and raises the
 * static OnLoadingAnimationEnd event. A separate loading indicator canvas is kept in a static
 * field that survives scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class LoadingCanvasController : MonoBehaviour {

    /// <summary>
    /// Static, so subscribers stay attached across scenes and controller instances until they
    /// unsubscribe.
    /// </summary>
    public static Action OnLoadingAnimationEnd;

    public Animator animator;

    private string sceneName;

    private AudioSource[] allAudioSources;

    private GameObject blockingInputPanel;

    /// <summary>
    /// Static so every instance shares one indicator, which lets any controller destroy one spawned
    /// by another.
    /// </summary>
    private static GameObject loadingIndicator;

    public bool isAnimating = true;

    private void Awake() {
        // Needs a child object named BlockingInputPanel. Input stays blocked from Awake until the
        // slide-out ends.
        blockingInputPanel = transform.Find("BlockingInputPanel").gameObject;
        BlockInput(true);
    }

    public void StartLoadingCanvasAnimation(string scene) {
        isAnimating = true;

        BlockInput(true);

        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

        AudioController audioController = FindObjectOfType<AudioController>();

        // The AudioController may be absent, and then the overlay animates without the sound or
        // the filter change.
        if (audioController != null) {
            audioController.Play("splash_load", null, true, false);
            audioController.SetBackgroundLowPassFilter(90f);
        }
        
        sceneName = scene;
        animator.SetTrigger("LoadingCanvasSlideIn");
    }

    public void StartLoadingAsyncScene() {
        // Uses sceneName, so StartLoadingCanvasAnimation must have run first.
        SceneManager.LoadSceneAsync(sceneName);
        Console.Write(sceneName);
    }

    public void OnAnimationSlideOutEnd() {
        isAnimating = false;
        BlockInput(false);

        Singleton<AudioController>.instance.ResetBackgroundLowPassFilter();

        if (OnLoadingAnimationEnd != null) {
            OnLoadingAnimationEnd();
        }
    }

    private void BlockInput(bool blocking) {
        
        if (blocking) {
            blockingInputPanel.gameObject.SetActive(true);
        } else {
            blockingInputPanel.gameObject.SetActive(false);
        }
    }

    public void SpawnLoadingIndicator() {

        if (SceneManager.GetActiveScene().name != "LoadingScene") {
            // Any previous indicator is removed first, so repeated calls leave only one alive.
            DestroyLoadingIndicator();
            float yPos = -180;

            loadingIndicator = Instantiate(Resources.Load("LoadingIndicatorBrightCanvas")) as GameObject;

            LoadingIndicatorController loadingInd = loadingIndicator.GetComponentInChildren<LoadingIndicatorController>();
            RectTransform rect = loadingInd.GetComponent<RectTransform>();

            loadingInd.SetIndicatorAppearance(true, 1);
            // Keeps the prefab's x position and sets local y to -180.
            rect.localPosition = new Vector2(rect.localPosition.x, yPos);

            DontDestroyOnLoad(loadingIndicator);
        }
    }

    public void DestroyLoadingIndicator() {
        if (loadingIndicator != null) {
            // Destroys the root of the hierarchy, which removes the whole instantiated canvas and
            // not only the indicator object.
            Destroy(loadingIndicator.transform.root.gameObject);

            loadingIndicator = null;
        }
    }
}
