/*
 * Panel offering the no-ads purchase, built on CenterPanelManager. It also finds the language and
 * IAP controllers, fills in title, button text and artwork, and starts the purchase on accept.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyNoAdsPanelManager : CenterPanelManager
{
    private LanguageController languageController;
    private IAPController iapController;

    protected string NoAdsIAPName = "ski_jump_challenge_no_ads";

    protected string titleTextSectionName = "NoAdsTitle";
    protected string acceptButtonTextSectionName = "NoAdsBuyButton";
    protected string imageResourcePath = "NoAdsPanel/artwork_no_ads";

    protected override void Awake()
    {
        // base.Awake calls the overridden CreatePanelDependecies, which must find the controllers
        // before InitializePanel uses them.
        base.Awake();
        this.InitializePanel();
    }

    protected override void CreatePanelDependecies()
    {
        base.CreatePanelDependecies();
        this.languageController = FindObjectOfType<LanguageController>();
        this.iapController = FindObjectOfType<IAPController>();
    }

    protected void InitializePanel()
    {
        this.SetPanelTitle();
        this.SetAcceptButtonText();
        this.SetPanelImage();
    }

    protected void SetPanelTitle()
    {
        var text = this.languageController.GetLocalizedStringWithNewLineCharacters(this.titleTextSectionName);
        this.SetPanelTitle(text);
    }

    protected void SetAcceptButtonText()
    {
        var text = string.Empty;
        var price = this.iapController.GetProductLocalizedPriceString(this.NoAdsIAPName);
        // The store's localized price is shown when available; an empty price falls back to the
        // localized button label.
        if (price != string.Empty)
        {
            text = price;
        }
        else
        {
            text = this.languageController.GetLocalizedStringWithNewLineCharacters(this.acceptButtonTextSectionName);
        }
        this.SetAcceptButtonText(text);
    }

    protected void SetPanelImage()
    {
        var sprite = Resources.Load<Sprite>(imageResourcePath);
        this.SetPanelImage(sprite);
    }

    protected override void OnAcceptButtonPressed()
    {
        if (this.IsControllEnabled())
        {
            // The panel disappears whether or not the purchase request threw.
            this.RequestBuyNoAdsIAP();
            this.PlayDisapearAnimation();
        }
    }

    protected void RequestBuyNoAdsIAP()
    {
        // Any exception from BuyProduct is caught and only logged.
        try
        {
            this.iapController.BuyProduct(this.NoAdsIAPName);
        }
        catch
        {
            Debug.Log("No Ads IAP Not exists in current context");
        }
    }
}
