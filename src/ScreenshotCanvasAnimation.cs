/*
 * Plays a screen-transition effect. ModeToRoom spawns the UI_Screenshot prefab, puts a capture of
 * the current screen on its innermost child, and starts an async load of the target scene. The
 * object survives the scene change through DontDestroyOnLoad. Once the scene activates, the
 * screenshot's width shrinks to reveal the new scene, and the object destroys itself after twice
 * AnimationTime. The expected hierarchy is child 0 → child 0 → child 0, which is the screenshot
 * image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenshotCanvasAnimation : MonoBehaviour {

    public float AnimationTime;

    private float canvasWidth;
	
	private void Awake () {
        DontDestroyOnLoad(gameObject);
	}

    public void LoadTargetScene(string sceneName)
    {
        AdjustToResolution();
        IEnumerator coroutine = LoadSceneAsync(sceneName);
        StartCoroutine(coroutine);
    }

    public void AdjustToResolution()
    {
        // The three nested first children are the outer rect, the rotator and the screenshot, so
        // the order of children matters.
        RectTransform screenShotRect = transform.GetChild(0).GetComponent<RectTransform>();
        RectTransform rotateRect = screenShotRect.GetChild(0).GetComponent<RectTransform>();
        RectTransform screenShotObject = rotateRect.GetChild(0).GetComponent<RectTransform>();
        // This is the share of height in width plus height. For example, 1080×1920 gives 1920/3000
        // = 0.64.
        float heightDifferencePercentage = ((float)Screen.height / (float)(Screen.width + Screen.height) );
        // This simplifies to (width + height) / √2. For 1080×1920, (1080/1.4142)/0.36 ≈ 2121,
        // which sizes a square large enough to hold the screen when rotated.
        float aspectSize = ( (float)Screen.width / Mathf.Sqrt(2) ) / (1 - heightDifferencePercentage);

        screenShotRect.sizeDelta = new Vector2(aspectSize,aspectSize);
        // The pivot and the rotator's anchors sit at the same height fraction, so both turn around
        // the same point.
        screenShotRect.pivot = new Vector2(screenShotRect.pivot.x, heightDifferencePercentage);
        screenShotRect.anchoredPosition = new Vector2(0,0);

        rotateRect.anchorMin = new Vector2(rotateRect.anchorMin.x, heightDifferencePercentage);
        rotateRect.anchorMax = new Vector2(rotateRect.anchorMax.x, heightDifferencePercentage);
        rotateRect.sizeDelta = new Vector2(Screen.width, Screen.height);

        screenShotObject.sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    public GameObject GetScreenshotObject()
    {
        // This follows the same child path as AdjustToResolution.
        return transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject;
    }

    private IEnumerator LoadSceneAsync(string sceneName)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        bool done = false;

        // Don't let the Scene activate until you allow it to
        asyncLoad.allowSceneActivation = false;

        // While the load is still in progress
        while (!asyncLoad.isDone)
        {
            // Check if the load is ready for activation
            if (asyncLoad.progress >= 0.9f && done == false)
            {
                // While activation is held back, Unity keeps progress at 0.9. The done flag makes
                // this block run only once.
                asyncLoad.allowSceneActivation = true;
                // After activation is allowed, the code waits one second before starting the
                // reveal.
                yield return new WaitForSeconds(1);
                StartCanvasAnimation();
                // Destruction is scheduled at twice the animation time, which leaves a margin
                // after the shrink ends.
                Destroy(gameObject, AnimationTime*2);
                done = true;
            }
            yield return null;
        }
    }

    public void StartCanvasAnimation()
    {
        // The width is captured once, and each update scales from it. For example, a value of 0.25
        // leaves 75% of the width.
        canvasWidth = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", AnimationTime, "onupdate", "OnCanvasAnimationUpdate"));
    }

    void OnCanvasAnimationUpdate(float value)
    {
        RectTransform rect = transform.GetChild(0).GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(canvasWidth * (1.0f - value), rect.sizeDelta.y);
    }


    //Szybkie polaczenie ekranu z przejsciem do sceny
    public static void ModeToRoom(string sceneName)
    {
        // The prefab is loaded by name from Resources.
        ScreenshotCanvasAnimation client = Resources.Load<ScreenshotCanvasAnimation>("UI_Screenshot");
        ScreenshotCanvasAnimation created = Instantiate(client);
       
        // The screenshot is taken before the scene changes, so the overlay shows the old screen.
        created.GetScreenshotObject().GetComponent<Image>().sprite = CaptureScreenshoot.ScreenToSprite();
        created.gameObject.SetActive(true);
        created.LoadTargetScene(sceneName);
    }
}
