/*
 * Sets a mode button's localized label from sectionName and picks a matching top sprite. A "#" in
 * the string marks a two-line label: it is replaced with a newline and a space, and the large-text
 * sprite is used.
 */
using UnityEngine;
using UnityEngine.UI;
public class RivarlyMidButtonController : MonoBehaviour {

    public Sprite mode_panel_top_large_text;
    public Sprite mode_panel_top_small_text;

    public string sectionName = string.Empty;

    private Image topImage;
    private Text buttonText;

	// Use this for initialization
	void Start () {
        topImage = GetComponentFromChild.GetComponentFromNamedChild<Image>(gameObject, "top");
        buttonText = GetComponentFromChild.GetComponentFromNamedChild<Text>(gameObject, "Text");

        bool isLarge = false;
        string buttonMsg = string.Empty;
        LanguageController lang = FindObjectOfType<LanguageController>();
        // Without a LanguageController, the text is left unchanged and the small-text sprite is
        // used.
        if (lang != null)
        {
            buttonMsg = lang.GetLocalizedString(sectionName);
            if(buttonMsg.Contains("#"))
            {
                isLarge = true;
            }
            // For example, "Ranked#Game" becomes "Ranked\n Game" and the sprite is switched to the
            // large-text one.
            buttonMsg = buttonMsg.Replace("#", "\n ");
            buttonText.text = buttonMsg;
        }

        AdjustSprite(isLarge);
	}

    private void AdjustSprite(bool largeText)
    {
        if (largeText)
        {
            // The sprite is only assigned when it differs from the current one.
            if (topImage.sprite != mode_panel_top_large_text)
            {
                topImage.sprite = mode_panel_top_large_text;
            }
        }
        else
        {
            if (topImage.sprite != mode_panel_top_small_text)
            {
                topImage.sprite = mode_panel_top_small_text;
            }
        }
    }
}
