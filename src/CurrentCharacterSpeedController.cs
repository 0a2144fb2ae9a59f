/*
 * Shows the jumper's onInroadSpeed as text with a km/h unit. The text is refreshed every 0.15
 * seconds rather than every frame. Awake switches the unit suffix to the Russian form when the
 * LanguageController's user language is "Russian".
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentCharacterSpeedController : MonoBehaviour
{
    private JumperController jumperController;
    private Text speedValue;
    private LanguageController lang;
    private float time;
    private string speedOffset = " km/h";
    private string formatType = "N1";
    private float mpsTokmps = 3.6f;
    private float updateTime = 0.15f;

    void Awake()
    {
        jumperController = FindObjectOfType<JumperController>();

        Transform trans = transform.Find("SpeedValue");
        speedValue = trans.gameObject.GetComponent<Text>();

        lang = FindObjectOfType<LanguageController>();
        if (lang != null && lang.userLanguageString == "Russian")
        {
            speedOffset = " км/ч";
        }
    }

    void Start()
    {
        UpdateJumperSpeedText();
    }

    void Update()
    {
       
        // time starts at 0, so the first Update refreshes the text straight away and then resets
        // the 0.15 s countdown.
        time -= Time.deltaTime;

        if (time <= 0)
        {
            UpdateJumperSpeedText();
            time = updateTime;
        }
    }

    protected void UpdateJumperSpeedText()
    {
        // Multiplies by 3.6 and formats with one decimal, so 25 becomes "90.0 km/h".
        float kph = jumperController.onInroadSpeed * mpsTokmps;
        string currentJumperSpeed = kph.ToString(formatType) + speedOffset;
        speedValue.text = currentJumperSpeed;
    }
}
