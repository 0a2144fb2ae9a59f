/*
 * Swaps between a "Duplicate" Text and a "Money" CanvasGroup child, in a loop that never ends.
 * Start begins a 2-second wait. After the wait, the label now shown fades out over 0.3 s, and its
 * completion calls ChangeText. ChangeText flips showingMoneyText and fades the other label in.
 * That fade's completion calls WaitToChangeText again. iTween calls each step by its method name,
 * so renaming one breaks the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrizeDuplicateAnimator : MonoBehaviour
{
    private int money;
    /// <summary>
    /// Starts false, so the Duplicate text is treated as visible and fades out first.
    /// </summary>
    private bool showingMoneyText;

    private Text duplicateText;
    private CanvasGroup moneyCanvasGroup;

    void Awake()
    {
        duplicateText = TransformDeepChildExtension.FindDeepChild(transform, "Duplicate").GetComponent<Text>();
        moneyCanvasGroup = TransformDeepChildExtension.FindDeepChild(transform, "Money").GetComponent<CanvasGroup>();
    }

    void Start()
    {
        WaitToChangeText();
    }

    public void SetMoney(int money)
    {
        this.money = money;
        // The Money object must also carry a Text; the CanvasGroup is used only to reach it.
        moneyCanvasGroup.GetComponent<Text>().text = money.ToString();
    }

    private void WaitToChangeText()
    {
        StartCoroutine(WaitingToChangeText(2f));
    }

    /// <summary>
    /// Branches on the flag before it flips: the label fading out here is the one ChangeText will
    /// replace.
    /// </summary>
    private IEnumerator WaitingToChangeText(float waitingTime)
    {
        yield return new WaitForSeconds(waitingTime);

        if (showingMoneyText)
        {
            FadeOutMoneyText();
        } else
        {
            FadeOutDuplicateText();
        }
    }

    private void ChangeText()
    {
        if (showingMoneyText)
        {
            showingMoneyText = false;
            FadeInDuplicateText();
        } else
        {
            showingMoneyText = true;
            FadeInMoneyText();
        }
    }

    #region Animations

    private void FadeInDuplicateText()
    {
        iTween.ValueTo(this.gameObject,
            iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", 0.3f,
                "onupdate", "DuplicateTextAlphaTween",
                "oncomplete", "WaitToChangeText"
                )
            );
    }

    private void FadeInMoneyText()
    {
        iTween.ValueTo(this.gameObject,
            iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", 0.3f,
                "onupdate", "MoneyTextAlphaTween",
                "oncomplete", "WaitToChangeText"
                )
            );
    }

    private void FadeOutDuplicateText()
    {
        iTween.ValueTo(this.gameObject,
            iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", 0.3f,
                "onupdate", "DuplicateTextAlphaTween",
                "oncomplete", "ChangeText"
                )
            );
    }

    private void FadeOutMoneyText()
    {
        iTween.ValueTo(this.gameObject,
            iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", 0.3f,
                "onupdate", "MoneyTextAlphaTween",
                "oncomplete", "ChangeText"
                )
            );
    }

    /// <summary>
    /// The Duplicate label fades through its Text colour alpha, keeping its RGB.
    /// </summary>
    private void DuplicateTextAlphaTween(float alpha)
    {
        Color c = duplicateText.color;
        c.a = alpha;
        duplicateText.color = c;
    }

    /// <summary>
    /// The Money label fades through CanvasGroup alpha, so its children fade with it.
    /// </summary>
    private void MoneyTextAlphaTween(float alpha)
    {
        moneyCanvasGroup.alpha = alpha;
    }

    #endregion
}
