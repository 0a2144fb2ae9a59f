/*
 * On Start, shows the player's travel distance formatted by StringFormater followed by the
 * localized distance suffix, or "0" plus the suffix when no UserPreferences exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UISetTravelDistance : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Text textField = GetComponent<Text>();
		UserPreferences userPrefs = FindObjectOfType<UserPreferences>();

		if (textField != null) {
			string distance = userPrefs != null ? StringFormater.NumberTousandSpaces(userPrefs.playerData.jumperData.travelDistance) : "0";
			textField.text = distance + Singleton<LanguageController>.instance.GetLocalizedString("DistanceSuffix");
		}
	}
}
