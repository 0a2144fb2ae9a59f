/*
 * Shows a slider's value as a speed with one decimal place and a unit suffix. The suffix uses
 * Cyrillic when the user language is Russian.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderControll : MonoBehaviour {

    Text value;
    Slider slider;
    string valueOffset = " m/s";
    LanguageController lang;

	// Use this for initialization
	void Start ()
    {
        lang = FindObjectOfType<LanguageController>();
        if (lang.userLanguageString == "Russian")
            valueOffset = " м/с"; 
        // The label is found by the object name SliderValue anywhere in the scene.
        value = GameObject.Find("SliderValue").GetComponent<Text>();
        value.text = "0.0" + valueOffset;
            slider = GetComponent<Slider>();
	}

    public void SetText()
    {
       // "N1" formats one decimal place using the current culture. For example, 2.46 becomes "2.5
       // m/s".
       value.text = slider.value.ToString("N1") + valueOffset;
    }
}
