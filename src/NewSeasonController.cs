/*
 * Shows the season-start reward window. Start fills the coin, gem and card-set amounts from
 * Globals and fades in. Closing by button or back action grants those amounts, marks the info as
 * shown, saves, and refreshes the money and points display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewSeasonController : MonoBehaviour, IBackAction
{
    public Text CoinsPrizeValueText;
    public Text GemsPrizeValueText;
    public Text CardsPrizeValueText;

    private Globals globals;
    private UserPreferences userPreferences;
    private MoneyAndPointsUpdater moneyAndPointsUpdater;

    private void Awake()
    {
        globals = Globals.instance;

        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }
    }

    // Use this for initialization
    void Start()
    {
        Globals.instance.backManager.RegisterObject(this);

        SetTextFields();

        GetComponent<CanvasPanelAnimation>().FadeIn(0.1f, 0.35f);

        StartCoroutine(RefreshLayout());
    }

    private IEnumerator RefreshLayout()
    {
        // Waits for the end of the frame so the layout is rebuilt after the new texts are in
        // place.
        yield return new WaitForEndOfFrame();

        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }

    void SetTextFields()
    {
        CoinsPrizeValueText.text = "+" + globals.newSeasonsCoinsValue;
        GemsPrizeValueText.text = "+" + globals.newSeasonsGemsValue;
        CardsPrizeValueText.text = "+" + globals.newSeasonsCardSetValue;
    }

    void GivePrizes()
    {
        // The shown flag and the prizes are stored by the same Save call.
        userPreferences.playerData.newSeasonInfoShown = true;
        userPreferences.playerData.money += globals.newSeasonsCoinsValue;
        userPreferences.playerData.jumperData.unusedPoints += globals.newSeasonsGemsValue;
        userPreferences.playerData.cardsSet += globals.newSeasonsCardSetValue;
        userPreferences.Save();

        if (moneyAndPointsUpdater == null)
        {
            moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
        }

        // The updater is looked up lazily on first use and cached for later calls.
        moneyAndPointsUpdater.updateMoney();
        moneyAndPointsUpdater.updatePoints();
    }

    // called from button's onClick and back button
    public void OnBackAction()
    {
        GivePrizes();
        GetComponent<CanvasPanelAnimation>().FadeOut(0.1f, 0.35f);
    }
}
