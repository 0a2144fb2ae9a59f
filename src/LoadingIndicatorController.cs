using UnityEngine;

/// <summary>
/// Fades the loading indicator in or out over the given time.
/// </summary>
public class LoadingIndicatorController : MonoBehaviour
{
    public void SetIndicatorAppearance(bool enabled, float duration = 1f)
    {
        CanvasGroup canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();

        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", canvasGroup.alpha, "to", enabled ? 1f : 0f, "time", duration, "onupdate", "SetIndicatorAlpha"));
    }

    private void SetIndicatorAlpha(float alpha)
    {
        GetComponent<CanvasGroup>().alpha = alpha;
    }
}
