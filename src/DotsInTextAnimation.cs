/*
 * Shows a localized message with an animated ellipsis. The text is set once and the best-fit font
 * size Unity picks is frozen. All periods are then stripped, and one to three dots are appended in
 * a loop that changes once per second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DotsInTextAnimation : MonoBehaviour
{
    private string baseText;
    private Text textComponent;
    private int dots = 1;
    public string sectionName = string.Empty;
    private int minFontSize;
    private int maxFontSize;
    private int fontSize = 36;

    private void Start ()
    {
        textComponent = this.GetComponent<Text>();
        minFontSize = textComponent.resizeTextMinSize;
        maxFontSize = textComponent.resizeTextMaxSize;

        StartCoroutine(SetPanelText());
    }

    public IEnumerator SetPanelText()
    {
        LanguageController lang = FindObjectOfType<LanguageController>();

        if (lang != null)
        {
            string text = lang.GetLocalizedString(sectionName);
            // A '#' in the localized string marks a line break.
            text = text.Replace('#', '\n');
            textComponent.text = text;
        }

        // Waits until the text generator reports a best-fit size inside the component's min/max
        // range, then one more frame. Only then is that size fixed, so the changing dot count
        // cannot resize the text.
        while (textComponent.cachedTextGenerator.fontSizeUsedForBestFit < minFontSize
                || textComponent.cachedTextGenerator.fontSizeUsedForBestFit > maxFontSize)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        
        fontSize = textComponent.cachedTextGenerator.fontSizeUsedForBestFit;

        textComponent.resizeTextForBestFit = false;
        textComponent.fontSize = fontSize;

        CutText();
        StartCoroutine(animateDots());
    }

    private void CutText()
    {
        string entireText = textComponent.text;
        // Removes every period, including any inside the message, so the animated dots are the
        // only ones shown.
        baseText = entireText.Replace(".", string.Empty);
    }

    private IEnumerator animateDots()
    {
        while(true)
        {
            string dotsSuffix = string.Empty;
            for (int i = 0; i < dots; i++)
            {
                dotsSuffix += ".";
            }

            textComponent.text = baseText + dotsSuffix;

            // The dot count cycles 1, 2, 3, 1 and so on.
            if (dots < 3)
            {
                dots++;
            }
            else
            {
                if (dots == 3)
                {
                    dots = 1;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }
}
