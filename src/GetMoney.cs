/*
 * Shows the player's money with thousands grouped by spaces. It registers with
 * MoneyAndPointsUpdater so that updateMoney can be triggered from outside, and it also refreshes
 * on Start and OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetMoney : MonoBehaviour {

    Text textComponent;
    UserPreferences userPreferences;
    MoneyAndPointsUpdater moneyAndPointsUpdater;

	void Start () {
        textComponent = gameObject.GetComponentInChildren<Text>();
        userPreferences = GameObject.FindObjectOfType<UserPreferences>();

        registerToUpdate();
        updateMoney();
    }
    
    /// <summary>
    /// Walks the digits right to left and puts a space before every third one. Example: 1234567
    /// becomes "1 234 567".
    /// </summary>
    private string formatMoney(int money) {
        string moneyString = money.ToString();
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
        moneyAndPointsUpdater.registerMoneyObject(gameObject);
    }

    public void updateMoney() {
        if (textComponent != null) {
            textComponent.text = formatMoney(userPreferences.playerData.money);
        }

        // Calls Refresh on a RefreshLayout component on the same object, if there is one, after
        // the text changes.
        if (GetComponent<RefreshLayout>() != null) {
            GetComponent<RefreshLayout>().Refresh();
        }
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, while textComponent is still null, so the
    /// null check skips the text update until Start calls updateMoney.
    /// </summary>
    private void OnEnable() {
        updateMoney();
    }
}
