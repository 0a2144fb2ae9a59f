/*
 * Fills the attached Text with a localized string on Start. In that string '#' becomes a line
 * break and '^' a space. SetPanelText is public and virtual, so other code can switch sections
 * later and subclasses can choose the section.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetTranslatedText : MonoBehaviour {

    public string sectionName = string.Empty;

    // Use this for initialization
    protected virtual void Start () {
        SetPanelText(sectionName);
	}

    public virtual void SetPanelText(string sectionNameToSet) {

        // Nothing changes if the singleton instance is null.
        LanguageController languageController = Singleton<LanguageController>.instance;
        if (languageController != null) {
            string message = languageController.GetLocalizedString(sectionNameToSet);
            message = message.Replace('#', '\n');
            message = message.Replace('^', ' ');
            gameObject.GetComponent<Text>().text = message;
        }
    }

}
