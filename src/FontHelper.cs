/*
 * Measures strings against a UI Text by querying glyph metrics from its font and fits them to the
 * Text's rectangle. Widths are measured at the font size the nearest CanvasScaler ancestor scales
 * to, then converted back to layout units. FormatString uses these measurements to shorten a
 * string one character at a time until it fits the rectangle over a given number of lines. It
 * appends a suffix only when something was cut.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontHelper
{
    // We need to rescale width calculation array, because canvas will scale it our length.
    public static float GetWidthOfString(Text textComponent, string text)
    {
        float width = 0;
        CharacterInfo characterInfo;

        // Example: fontSize 30 with scale 0.5 queries glyphs at size 15, and an advance of 8 then
        // counts as 16 layout units.
        float scale = FindScale(textComponent);
        int scaledFontSize = Mathf.FloorToInt(textComponent.fontSize * scale);
        for (int i = 0; i < text.Length; i++)
        {
            char letter = text[i];
            textComponent.font.GetCharacterInfo(letter, out characterInfo, scaledFontSize, textComponent.fontStyle);
            
            width += characterInfo.advance / scale;
        }
        return width;
    }

    // Find scale of Canvas Scaler. In our case this game object is parent of filled text component.
    private static float FindScale(Text textComponent)
    {
        GameObject current = textComponent.gameObject;
        // Walks up the hierarchy to the first object with a CanvasScaler and uses its x scale;
        // reaching the root without one gives 1.
        while (true)
        {
            CanvasScaler canvasScaler = current.transform.GetComponent<CanvasScaler>();
            if (canvasScaler != null)
            {
                return canvasScaler.transform.localScale.x;
            }
            else if (current == current.transform.root.gameObject)
            {
                return 1;
            }
            else
            {
                current = current.transform.parent.gameObject;
            }
        }
    }

    public static float GetHeightOfString(Text textComponent, string text)
    {
        // Height is the tallest glyph's height at the unscaled font size, not a line height.
        float height = 0;

        CharacterInfo characterInfo;
        for (int i = 0; i < text.Length; i++)
        {
            char letter = text[i];
            textComponent.font.GetCharacterInfo(letter, out characterInfo, textComponent.fontSize);
            
            if (characterInfo.glyphHeight > height)
            {
                height = characterInfo.glyphHeight;
            }
        }
        return height;
    }

    public static bool IsStringWidthFittingInTextComponentArea(Text textComponent, string text)
    {
        float componentWidth = textComponent.transform.GetComponent<RectTransform>().rect.width;
        float textWidth = GetWidthOfString(textComponent, text);

        // Strict comparison after rounding the width up and the area down. For example, 99.2
        // against 100.8 becomes 100 < 100, which is false.
        if (Mathf.CeilToInt(textWidth) < Mathf.FloorToInt(componentWidth))
        {
            return true;
        }

        return false;
    }
    
    public static string FormatString(Text textComponent, string text, int maxLines = 1, string suffix = "...")
    {
        bool tmp = false;
        // The first pass, without a suffix, only detects whether anything must be cut. The
        // suffixed pass runs only then, so text that already fits gets no suffix.
        string unusedString = ParseString(textComponent, text, maxLines, string.Empty, out tmp);

        if (tmp)
        {
            string validString = ParseString(textComponent, text, maxLines, suffix, out tmp);
            return validString;
        }

        return unusedString;
    }

    private static string ParseString(Text textComponent, string text, int maxLines, string suffix, out bool removedCharFromOrginalString)
    {
        RectTransform textRect = textComponent.transform.GetComponent<RectTransform>();
        float width = textRect.rect.width;
        float height = textRect.rect.height;

        removedCharFromOrginalString = false;
        string validText = text;

        while (true)
        {
            // Each pass splits the candidate into maxLines pieces and adds the suffix to the last.
            // It drops the final character if any piece is wider than the rect or the summed glyph
            // heights exceed its height.
            string[] formattedTextToWidthSize = SplitStringInNPieces(validText, maxLines);
            
            formattedTextToWidthSize[formattedTextToWidthSize.Length - 1] += suffix;

            bool needNewSubstrings = false;
            float allLinesHeight = 0;
            for (int j = 0; j < formattedTextToWidthSize.Length; j++)
            {
                float lineWidth = GetWidthOfString(textComponent, formattedTextToWidthSize[j]);
                allLinesHeight += GetHeightOfString(textComponent, formattedTextToWidthSize[j]);

                if (lineWidth > width)
                {
                    needNewSubstrings = true;
                }
            }

            if (allLinesHeight > height)
            {
                needNewSubstrings = true;
            }

            if (needNewSubstrings)
            {
                validText = validText.Remove(validText.Length - 1, 1);
                removedCharFromOrginalString = true;
            }
            else
            {
                break;
            }
        }

        validText += suffix;

        // The accepted text is split again with the suffix included and joined with newlines,
        // giving exactly maxLines pieces.
        string[] splitText = SplitStringInNPieces(validText, maxLines);

        validText = string.Empty;
        for(int i=0; i<splitText.Length; i++)
        {
            validText += splitText[i];
            if (i < splitText.Length - 1)
            {
                validText += "\n";
            }
        }

        return validText;
    }

    public static string[] SplitStringInNPieces(string text, int n)
	{
       string[] pieces = new string[n];
       // Pieces get round(length / n) characters and the last takes the remainder; the check below
       // shrinks the next piece when it would reach the end. Length 10 with n 3 gives 3, then 3,
       // then the last 4.
       int _textLenght = (int) Mathf.Round((float) text.Length / (float)n);
       int _substringStartIndex = 0;
       for (int i = 0; i < n; i++)
       {
           if (i == n - 1)
           {
               _textLenght = text.Length - _substringStartIndex;
           }
           pieces[i] = text.Substring(_substringStartIndex, _textLenght);
           _substringStartIndex += _textLenght;
           if (_substringStartIndex + _textLenght >= text.Length - 1)
           {
               _textLenght = text.Length - _substringStartIndex;
           }
       }
       return pieces;
   }
}
