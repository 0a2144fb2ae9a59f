/*
 * Slides the hill-name bar along x between -500 (hidden) and 0 (shown), driven by a progress value
 * from 0 to 1. The bar starts hidden. Show and hide tween from the last progress value, so an
 * interrupted animation reverses from where it stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetHillBarTrigger : MonoBehaviour {

    [SerializeField]
    private Text hillNameText;

    [SerializeField]
    private Text kPointText;

    private float inPosition = 0;
    private float outPosition = -500;

    private RectTransform rectTransform; 

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        SetPanelPosition(0);
    }

    /// <summary>
    /// This holds the last progress written by SetPanelPosition and is the start point of the next
    /// tween.
    /// </summary>
    private float animationProgress;
    public void HideHillName()
    {
        // Stopping the running tween first keeps two tweens from fighting over the position.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 0, "time", 0.45F, "onupdate", "SetPanelPosition"));
    }

    public void ShowHillName()
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", animationProgress, "to", 1, "time", 0.45F, "onupdate", "SetPanelPosition"));
    }

    public void SetHillData(int k, string hillName)
    {
        // For example, k = 120 gives "K 120".
        kPointText.text = "K " + k;
        hillNameText.text = hillName;
    }

    private void SetPanelPosition(float progress)
    {
        animationProgress = progress;

        // For example, a progress of 0.5 gives x = -250. The y position is kept.
        rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(outPosition, inPosition, progress), rectTransform.anchoredPosition.y);
    }
}
