/*
 * In Awake, before any Start runs, fills the attached Text with the localized string for
 * sectionName, turning '#' into line breaks. Nothing changes when no LanguageController is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetEarlyTranslatedText : MonoBehaviour {

    public string sectionName = string.Empty;

    void Awake() {
        SetPanelText();
    }

    public void SetPanelText() {
        LanguageController languageController = GameObject.FindObjectOfType<LanguageController>();
        if (languageController != null) {
            string message = languageController.GetLocalizedString(sectionName);
            message = message.Replace('#', '\n');
            gameObject.GetComponent<Text>().text = message;
        }
    }

}
