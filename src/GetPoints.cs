/*
 * Shows the jumper's unused points with thousands grouped by spaces, using the same formatting as
 * GetMoney. It registers with MoneyAndPointsUpdater through registerPointsObject and refreshes on
 * Start and OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetPoints : MonoBehaviour {

    Text textComponent;
    UserPreferences userPreferences;
    MoneyAndPointsUpdater moneyAndPointsUpdater;

    public float timeBetweenIntervalsInSeconds = 1f;

	void Start() {
        textComponent = gameObject.GetComponentInChildren<Text>();
        userPreferences = GameObject.FindObjectOfType<UserPreferences>();

        registerToUpdate();
        updatePoints();
    }

    /// <summary>
    /// Digits are read right to left with a space before every third, so 45000 becomes "45 000".
    /// </summary>
    private string formatPoints(int value) {
        string moneyString = value.ToString();
        string parsedString = string.Empty;

        int splitPosition = 0;
        for (int i = moneyString.Length - 1; i >= 0; i--) {
            if (splitPosition == 3) {
                parsedString = moneyString[i] + " " + parsedString;
                splitPosition = 0;
            }
            else {
                parsedString = moneyString[i] + parsedString;
            }
            splitPosition++;
        }

        return parsedString;
    }

    private void registerToUpdate() {
        moneyAndPointsUpdater = GameObject.FindObjectOfType<MoneyAndPointsUpdater>();
        moneyAndPointsUpdater.registerPointsObject(gameObject);
    }

    /// <summary>
    /// Text changes only when a child Text exists; a RefreshLayout on the same object, if any, is
    /// then asked to Refresh.
    /// </summary>
    public void updatePoints() {
        if (textComponent != null) {
            textComponent.text = formatPoints(userPreferences.playerData.jumperData.unusedPoints);
        }

        if (GetComponent<RefreshLayout>() != null) {
            GetComponent<RefreshLayout>().Refresh();
        }
    }

    /// <summary>
    /// Runs before Start on first activation, when textComponent is still null, so only the
    /// RefreshLayout call can take effect then.
    /// </summary>
    private void OnEnable() {
        updatePoints();
    }
}
