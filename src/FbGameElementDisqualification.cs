/*
 * Fades this object's CanvasGroup out, then destroys the object.
 */
using System.Collections;
using UnityEngine;

public class FbGameElementDisqualification : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    private void Start()
    {
        // The CanvasGroup must be added before Start runs.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void FadeOutPanel()
    {
        StartCoroutine(FadingPanelCoroutine());
    }

    private IEnumerator FadingPanelCoroutine()
    {
        var panelAlpha = canvasGroup.alpha;
        while (panelAlpha > 0)
        {
            // At 3 alpha per second a fully opaque panel is gone in about a third of a second.
            canvasGroup.alpha -= 3 * Time.deltaTime;
            panelAlpha = canvasGroup.alpha;
            yield return null;
        }
        
        Destroy(gameObject);
    }
}
