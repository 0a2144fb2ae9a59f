/*
 * Fills a Text label for the VIP offer once, in Start. A non-lord player sees localized text
 * followed by a price, and SetPrice runs after SetText so a store price replaces the localized
 * fallback. A lord sees the bought message instead, and the parent Button component is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

public class BuyVipText : MonoBehaviour
{
    public string productId;

    public string textSectionName = string.Empty;
    public string priceSectionName = string.Empty;
    public string boughtSectionName = string.Empty;

    private string text;
    private string price;

    private UserPreferences uPrefs;
    private LanguageController lang;

    void Start()
    {
        lang = FindObjectOfType<LanguageController>();
        uPrefs = FindObjectOfType<UserPreferences>();

        if ( !uPrefs.playerData.lord ) {
            SetText();
            SetPrice();
            GetComponent<Text>().text = text + " " + price;
        }
        else {
            GetComponent<Text>().text = lang.GetLocalizedString( boughtSectionName );
            GetComponentInParent<Button>().enabled = false;
        }
    }

    void SetText()
    {
        if ( lang != null ) {
            string localizedString = lang.GetLocalizedString( textSectionName );
            // A '#' in a localized string marks a line break.
            localizedString = localizedString.Replace('#','\n');
            text = localizedString;

            localizedString = lang.GetLocalizedString( priceSectionName );
            localizedString = localizedString.Replace('#','\n');
            price = localizedString;
        }
    }

    void SetPrice()
    {
        var iapController = FindObjectOfType<IAPController>();
        var priceFromIap = iapController.GetProductLocalizedPriceString( productId );

        // Empty means the store is not initialized or lacks the product, so the localized fallback
        // price stays.
        if ( priceFromIap != string.Empty ) {
            price = priceFromIap;
        }
    }

}
