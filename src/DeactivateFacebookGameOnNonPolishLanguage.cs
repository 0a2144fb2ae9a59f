/*
 * When the device's system language isn't Polish, shows the nested child named "Image" and makes
 * this object's Button non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeactivateFacebookGameOnNonPolishLanguage : MonoBehaviour {
     GameObject inativeLabel;

    void Awake() {
        this.inativeLabel = TransformDeepChildExtension.FindDeepChild(this.transform, "Image").gameObject;

        if (GameLanguage.GetSystemLanguageForDevice() != SystemLanguage.Polish) {
            this.inativeLabel.SetActive(true);
            var facebookButton = this.GetComponent<Button>();
            facebookButton.interactable = false;
        }
    }
}
