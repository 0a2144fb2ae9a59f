using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Training panel where the player picks wind strength with a slider and direction by dragging an
/// arrow.
/// </summary>
public class WindTraining : MonoBehaviour {
    // Arrow showing wing direction.
    private RectTransform arrow;

    // Mouse or other button state. Used in arrow rotation.
    private bool buttonDown;

    // Slider showing wind value.
    private Slider slider;
    
    // Sets how fast rotate the arrow.
    public float arrowRotationSpeed = 5f;

    // Enums for chosing weather conditions.
    public enum WeatherConditions {
        sunny,
        windy,
        snowy,
        rainy
    }

    // Currently set weather conditions.
    public WeatherConditions weather = WeatherConditions.sunny;

    // References to buttons.
    public Button okButton;
    public Button closeButton;

    private WindController windController;

    private Animator animator;

    private bool afterCloseButton;

    private AudioSource[] allAudioSources;

    // Awake is called when the script instance is being loaded.
    private void Awake() {
        animator = GetComponent<Animator>();
    }

    // Use this for initialization.
    void Start() {

        // Stops every playing sound while the panel is open.
        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audioS in allAudioSources) {
            audioS.Stop();
        }

        // Finds the arrow by scene object name; a missing or renamed "WindArrow" makes this throw.
        arrow = GameObject.Find("WindArrow").GetComponent<RectTransform>();
        slider = GetComponentInChildren<Slider>();
        okButton.onClick.AddListener(OnOkButtonPressed);
        closeButton.onClick.AddListener(OnCloseButtonPressed);

        windController = FindObjectOfType<WindController>();
    }

    // Rotate the arrow when pressed on the arrow.
    public void Rotate() {
        // Get the angle from start point of an object to the current mouse/cursor location.
        Camera.main.orthographic = true;

        // Get the diff between object and mouse position.
        Vector3 diff = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        diff -= Camera.main.ScreenToWorldPoint(arrow.transform.position);
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        // Subtracts 90 so an arrow drawn pointing up points at the cursor.
        Quaternion newQuaternion = Quaternion.AngleAxis(angle - 90, Vector3.forward);
        // Eases toward the target in unscaled time so it still turns while the game is paused.
        arrow.transform.rotation = Quaternion.Lerp(arrow.transform.rotation, newQuaternion, Time.unscaledDeltaTime * arrowRotationSpeed);
        Camera.main.orthographic = false;
    }

    // Set different weather modes.
    public void SetWeatherSunny() {
        weather = WeatherConditions.sunny;
    }

    public void SetWeatherWindy() {
        weather = WeatherConditions.windy;
    }

    public void SetWeatherSnowy() {
        weather = WeatherConditions.snowy;
    }

    public void SetWeatherRainy() {
        weather = WeatherConditions.rainy;
    }

    // Return wind rotation.
    public float GetWindDirection() {
        // Direction is the arrow's z rotation in degrees, 0 to 360.
        return arrow.transform.rotation.eulerAngles.z;
    }

    // Return wind value.
    public float GetWindValue() {
        return slider.value;
    }

    // Get weather value.
    public WeatherConditions GetWeather() {
        return weather;
    }

    public void ButtonDown() {
        buttonDown = true;
    }

    public void ButtonUp() {
        buttonDown = false;
    }

    /// <summary>
    /// Rotates every frame while pressed, because a drag is not one event.
    /// </summary>
    private void Update() {
        if (buttonDown == true) {
            Rotate();
        }
    }

    public void OnOkButtonPressed()
    {
        // The speed is set as a field and through the setter.
        windController.windSpeed = GetWindValue();
        windController.SetWindSpeed(GetWindValue());
        windController.SetWindDirection(GetWindDirection());
        windController.PreventChangingValues();
        // Records which button closed the panel; OnPanelDisapeared reads it once the animation
        // ends.
        afterCloseButton = false;
        DisapearPanel();
    }

    public void OnCloseButtonPressed()
    {
        afterCloseButton = true;

        DisapearPanel();
    }

    protected void DisapearPanel()
    {
        animator.SetTrigger("Disapear");
    }

    /// <summary>
    /// Animation event: the close button resumes the game, while OK resumes with a state reset so
    /// the new wind applies.
    /// </summary>
    public void OnPanelDisapeared()
    {
        if (afterCloseButton)
        {
            FindObjectOfType<TrainingController>().OnGameResume();
        }
        else
        {
            FindObjectOfType<TrainingController>().OnGameResumeWithStateReset();
        }
    }
}
