/*
 * Animates the end of a lottery when the won item is a duplicate. After a delay, the item texts
 * slide down and fade out, and then the alternative-prize panel slides down and fades in. Awake
 * looks up the child objects by name, activates the panel and starts the delay coroutine. iTween
 * drives both phases and chains them through its oncomplete callback. Both update callbacks share
 * previousTweenValue, so each update moves objects only by the change since the previous call.
 * Other code fills the panel through SetDuplicateTextColor and SetAlternativePrizeValue.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class LotteryEndAlternativePrizeAnimation : MonoBehaviour
{
    Text itemText;
    Text itemSecondText;

    Transform alternativePrize;
    CanvasGroup alternativePrizeCanvasGroup;
    Text duplicateText;
    Text alternativePrizeValue;

    Color commonDuplicate;
    Color eliteDuplicate;

    /// <summary>
    /// Last tween value seen. It is reset to 0 before each tween so the per-update deltas add up to
    /// the full 30 units of movement.
    /// </summary>
    float previousTweenValue;

    void Awake()
    {
        DefineConnections();

        alternativePrize.gameObject.SetActive(true);
        StartCoroutine(HideItemDescription());

        ColorUtility.TryParseHtmlString("#0F95FFFF", out commonDuplicate);
        ColorUtility.TryParseHtmlString("#FF5EF9FF", out eliteDuplicate);
    }

    /// <summary>
    /// Common items get the common duplicate color and elite items get the elite duplicate color.
    /// </summary>
    public void SetDuplicateTextColor(bool isItemCommon)
    {
        if (!isItemCommon)
            duplicateText.color = eliteDuplicate;
        else
            duplicateText.color = commonDuplicate;
    }

    public void SetAlternativePrizeValue(int value)
    {
        alternativePrizeValue.text = value.ToString();
    }

    private void DefineConnections()
    {
        // Children are found by these exact names, so renaming them in the hierarchy breaks these
        // lookups.
        itemText = transform.FindDeepChild("Item_Text").GetComponent<Text>();
        itemSecondText = transform.FindDeepChild("Item_SecondText").GetComponent<Text>();
        alternativePrize = transform.FindDeepChild("AlternativePrize");
        alternativePrizeCanvasGroup = alternativePrize.GetComponent<CanvasGroup>();
        duplicateText = transform.FindDeepChild("AlternativePrize_Duplicate").GetComponent<Text>();
        alternativePrizeValue = transform.FindDeepChild("AlternativePrize_Value").GetComponent<Text>();
    }

    IEnumerator HideItemDescription()
    {
        yield return new WaitForSeconds(1.3f);

        previousTweenValue = 0;
        // iTween calls onupdate and oncomplete by method name on this gameObject, so renaming
        // HidingItemDescriptionTween or ShowAlternativePrize silently stops the animation.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "HidingItemDescriptionTween",
             "easetype", iTween.EaseType.easeInCubic, "oncomplete", "ShowAlternativePrize"));
    }

    void ShowAlternativePrize()
    {
        previousTweenValue = 0;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "ShowingAlternativePrizeTween",
             "easetype", iTween.EaseType.easeInOutCubic));
    }

    private void HidingItemDescriptionTween(float value)
    {
        // Example: a tween step from 0.25 to 0.5 gives a change of 7.5 and moves both texts down
        // 7.5 units. Over the whole tween the moves total 30 units, and alpha reaches 0 at value
        // 1.
        float change = (value - previousTweenValue) * 30f;
        previousTweenValue = value;

        itemText.GetComponent<RectTransform>().anchoredPosition += Vector2.down * change;
        itemSecondText.GetComponent<RectTransform>().anchoredPosition += Vector2.down * change;
        SetTextAlpha(itemText, 1 - value);
        SetTextAlpha(itemSecondText, 1 - value);
    }

    private void ShowingAlternativePrizeTween(float value)
    {
        float change = (value - previousTweenValue) * 30f;
        previousTweenValue = value;

        alternativePrize.GetComponent<RectTransform>().anchoredPosition += Vector2.down * change;
        // The panel alpha follows the tween value directly, fading in from 0 to 1 while the panel
        // moves down 30 units.
        alternativePrizeCanvasGroup.alpha = value;
    }

    private void SetTextAlpha(Text text, float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back; setting text.color.a
        // directly would not compile.
        Color color = text.color;
        color.a = alpha;
        text.color = color;
    }
}
