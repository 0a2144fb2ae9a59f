/*
 * On Start, shows the store's localized price for productId in this Text, and keeps the existing
 * text when the store returns empty.
 */
using UnityEngine;

using Text = UnityEngine.UI.Text;

public class SetLocalizedPrice : MonoBehaviour
{
    public string productId;

    void Start()
    {
        var iapController = FindObjectOfType<IAPController>();
        var priceFromIap = iapController.GetProductLocalizedPriceString( productId );

        if ( priceFromIap != string.Empty ) {
            var priceText = GetComponent<Text>();
            priceText.text = priceFromIap;
        }
    }

}
