/*
 * Shows a localized price label followed by a number, plus a time string, on a chest popup button,
 * and passes control to the shop popup controller when switching to open.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestPopupButton : MonoBehaviour
{
    public string PriceSectionName;
    public Text PriceText;
    public Text TimeText;
    public ChestShopPopupController chestShopPopupController;
    private string priceTextStart;

    // Use this for initialization
    void Awake()
    {
        LanguageController languageController = FindObjectOfType<LanguageController>();

        if (languageController != null)
        {
            PriceText.text = languageController.GetLocalizedString(PriceSectionName);
        }

        // The prefix is captured once, after localization, so each later SetButtonValues call
        // appends the price to the label rather than to an earlier price.
        priceTextStart = PriceText.text + " ";
    }

    public void SetButtonValues(int openPrice)
    {
        PriceText.text = priceTextStart + openPrice.ToString();
    }

    public void SetButtonValues(int openPrice, string timeLeft)
    {
        PriceText.text = priceTextStart + openPrice;
        TimeText.text = timeLeft;
    }

    public void SetButtonValues(string unlockingTime)
    {
        TimeText.text = unlockingTime;
    }

    public void OnSwitchButtonToOpen(UnityEngine.Events.UnityAction buttonAction)
    {
        // Unity defers Destroy to the end of the frame, so the controller call below still runs.
        Destroy(gameObject);
        chestShopPopupController.SwitchButtonToOpen(buttonAction);
    }
}
