/*
 * On Awake, writes the player name into the attached Text, or an empty string when no
 * UserPreferences exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UISetPlayerName : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		Text textField = GetComponent<Text>();
		textField.text = FindObjectOfType<UserPreferences>() == null ? string.Empty : FindObjectOfType<UserPreferences>().playerData.playerName;
	}
}
