/*
 * Shows one JumperData field, chosen by name in the inspector, on the attached Text, refreshing it
 * every interval.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using UnityEngine.UI;

public class GetJumperInfoField : MonoBehaviour {

    protected Text textComponent;
    protected JumperData jumperData;
    protected FieldInfo field;

    public string fieldName = string.Empty;
    public float timeBetweenIntervalsInSeconds = 1f;

    protected virtual void Start() {
        textComponent = gameObject.GetComponent<Text>();

        UserPreferences userPreferences = GameObject.FindObjectOfType<UserPreferences>();
        jumperData = userPreferences.playerData.jumperData;
        // GetField(name) finds only public fields, so fieldName must match one exactly; the
        // FieldInfo is looked up once here.
        field = jumperData.GetType().GetField(fieldName);

        StartCoroutine(getFieldValue(timeBetweenIntervalsInSeconds));
    }

    private IEnumerator getFieldValue(float timeBetweenIntervalsInSeconds) {
        while(true) {
            // The value is read again on each pass, so changes show within one interval.
            textComponent.text = field.GetValue(jumperData).ToString();
            yield return new WaitForSeconds(timeBetweenIntervalsInSeconds);
        }
    }
}
