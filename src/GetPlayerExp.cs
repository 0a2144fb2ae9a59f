using UnityEngine;

public class GetPlayerExp : MonoBehaviour {

    UserPreferences userPreferences;

    Globals globals;

    RectTransform bar;
    /// <summary>
    /// Bar coordinates in pixels, -155 to 198.
    /// </summary>
    int barWidth;
    int barStart = -155;
    int barEnd = 198;

    public float timeBetweenIntervalsInSeconds = 1f;

	// Use this for initialization
	void Start () {}
}
