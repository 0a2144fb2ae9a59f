/*
 * Drives a fading purchase button for the skin panels. Callers pass a price, a currency or card
 * type and a callback. The button picks matching sprites, builds a localized price label and fades
 * in. A second entry point instead shows one centered localized label with no icon, stretching the
 * text across the button. The normal path restores the text layout cached in Awake, so both modes
 * can alternate on one instance. Pressing runs the stored callback and then refreshes the money
 * and points displays, while a single progress value tweened between 0 and 1 drives visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBuySkinButton : MonoBehaviour
{
    #region variables
    [Header("Backgrounds Sprites")]
    public Sprite onCashPriceBackground;
    public Sprite onCardsPriceBackground;

    [Header("Icons Sprites")]
    public Sprite coinIcon;
    public Sprite footCardIcon;
    public Sprite helmetCardIcon;
    public Sprite torsoCardIcon;
    public Sprite trailCardIcon;
    public Sprite setCardIcon;

    [Header("Content")]
    public Image backgroundImage;
    public Image iconImage;
    public Text priceText;

    /// <summary>
    /// Callback from the most recent Show or ShowLord; each call replaces the previous one.
    /// </summary>
    private Action onButtonPressed;

    private int price;
    private ItemType priceType;

    /// <summary>
    /// Current visibility from 0 (hidden) to 1 (shown). Every tween starts from this value, so
    /// reversing mid-fade continues from the present alpha instead of jumping.
    /// </summary>
    private float progress;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Layout of the price text captured once in Awake. SetPanelText writes these back because
    /// ShowLord overwrites anchors, size and position to fill the button.
    /// </summary>
    private RectTransform priceTextRectTransform;
    private Vector2 priceTextRectTransformAnchorMin;
    private Vector2 priceTextRectTransformAnchorMax;
    private Vector2 priceTextRectTransformSizeDelta;
    private Vector2 priceTextRectTransformAnchoredPosition;

    private MoneyAndPointsUpdater moneyAndPointsUpdater;
    #endregion

    #region mono
    /// <summary>
    /// Expects a CanvasGroup on this object and an assigned priceText. The layout must be cached
    /// here, before any ShowLord call has stretched the text.
    /// </summary>
    void Awake ()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        priceTextRectTransform = priceText.GetComponent<RectTransform>();
        priceTextRectTransformAnchorMin = priceTextRectTransform.anchorMin;
        priceTextRectTransformAnchorMax = priceTextRectTransform.anchorMax;
        priceTextRectTransformSizeDelta = priceTextRectTransform.sizeDelta;
        priceTextRectTransformAnchoredPosition = priceTextRectTransform.anchoredPosition;

        // Looked up once here; UpdateMoneyAndPoints searches again if this returned null.
        moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
    }
    #endregion

    #region main
    /// <summary>
    /// The arguments are stored in fields before InitializeUI, because the sprite and text builders
    /// read price and priceType from the fields, not from parameters.
    /// </summary>
    public void Show( int price, ItemType priceType, Action onButtonPressed )
    {
        this.onButtonPressed = onButtonPressed;
        this.price = price;
        this.priceType = priceType;
        InitializeUI();
        Show();
    }

    /// <summary>
    /// Hides the icon and stretches the text to the full button with zero offsets, so the label is
    /// centered across it. The price and priceType fields keep whatever the previous Show set.
    /// </summary>
    public void ShowLord( Action onButtonPressed )
    {
        this.onButtonPressed = onButtonPressed;
        priceText.text = LanguageController.instance.GetStringWithNewLinesAndSpaces("shop_VIP_button");
        iconImage.gameObject.SetActive(false);
        priceText.alignment = TextAnchor.MiddleCenter;
        priceTextRectTransform.anchorMin = Vector2.zero;
        priceTextRectTransform.anchorMax = Vector2.one;
        priceTextRectTransform.sizeDelta = Vector2.zero;
        priceTextRectTransform.anchoredPosition = Vector2.zero;
        Show();
    }

    private void InitializeUI()
    {
        SetPanelSprites();
        SetPanelText();
    }

    private void SetPanelSprites()
    {
        // Re-enables the icon in case ShowLord hid it. A type with no case below, such as
        // DIAMONDS, keeps the sprites from the previous call.
        iconImage.gameObject.SetActive(true);

        switch (priceType)
        {
            case ItemType.MONEY:
            {
                iconImage.sprite = coinIcon;
                backgroundImage.sprite = onCashPriceBackground;
                break;
            }

            case ItemType.CARD_HELMET:
            {
                iconImage.sprite = helmetCardIcon;
                backgroundImage.sprite = onCardsPriceBackground;
                break;
            }

            case ItemType.CARD_FOOT:
            {
                iconImage.sprite = footCardIcon;
                backgroundImage.sprite = onCardsPriceBackground;
                break;
            }

            case ItemType.CARD_TORSO:
            {
                iconImage.sprite = torsoCardIcon;
                backgroundImage.sprite = onCardsPriceBackground;
                break;
            }

            case ItemType.CARD_TRAIL:
            {
                iconImage.sprite = trailCardIcon;
                backgroundImage.sprite = onCardsPriceBackground;
                break;
            }

            case ItemType.CARD_SET:
            {
                iconImage.sprite = setCardIcon;
                backgroundImage.sprite = onCardsPriceBackground;
                break;
            }
        }
    }

    /// <summary>
    /// Restores the cached right-aligned layout, then builds the label. Example: MONEY at price 250
    /// gives the localized buy word, a space and 250. CARD_HELMET with 3 owned cards and price 5
    /// gives the exchange word, a space and 3/5.
    /// </summary>
    private void SetPanelText()
    {
        priceText.alignment = TextAnchor.MiddleRight;
        priceTextRectTransform.anchorMin = priceTextRectTransformAnchorMin;
        priceTextRectTransform.anchorMax = priceTextRectTransformAnchorMax;
        priceTextRectTransform.sizeDelta = priceTextRectTransformSizeDelta;
        priceTextRectTransform.anchoredPosition = priceTextRectTransformAnchoredPosition;

        string text = string.Empty;

        switch (priceType)
        {
            case ItemType.MONEY:
            {
                text = LanguageController.instance.GetLocalizedString( "buySkinButton" ) + " ";
                break;
            }

            case ItemType.CARD_FOOT:
            case ItemType.CARD_TRAIL:
            case ItemType.CARD_TORSO:
            case ItemType.CARD_HELMET:
            case ItemType.CARD_SET:
            {
                text = LanguageController.instance.GetLocalizedString( "ExchangeCardsButton" ) + " ";
                break;
            }

            case ItemType.DIAMONDS:
            // DIAMONDS and unlisted types return before anything is assigned, so priceText keeps
            // its old content even though its layout was already reset above.
            default:
            {
                return;
            }
        }

        // Looked up on every call, so the owned card count reflects the saved data at the moment
        // the button opens.
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        switch (priceType)
        {
            case ItemType.CARD_HELMET:
            {
                text += userPreferences.playerData.cardsHelmet + "/";
                break;
            }

            case ItemType.CARD_FOOT:
            {
                text += userPreferences.playerData.cardsFoot + "/";
                break;
            }

            case ItemType.CARD_TORSO:
            {
                text += userPreferences.playerData.cardsTorso + "/";
                break;
            }

            case ItemType.CARD_TRAIL:
            {
                text += userPreferences.playerData.cardsTrail + "/";
                break;
            }

            case ItemType.CARD_SET:
            {
                text += userPreferences.playerData.cardsSet + "/";
                break;
            }
        }

        text += price.ToString();

        priceText.text = text;
    }

    /// <summary>
    /// Does nothing until a callback has been set. The displays refresh only after the callback
    /// returns, so they include any balance change it made.
    /// </summary>
    public void OnBuyButtonPressed()
    {
        if (onButtonPressed != null)
        {
            onButtonPressed();
            UpdateMoneyAndPoints();
        }
    }

    private void UpdateMoneyAndPoints()
    {
        // Retries the scene search when Awake found no updater; if none exists, the refresh is
        // skipped.
        if (moneyAndPointsUpdater == null)
        {
            moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
        }

        if (moneyAndPointsUpdater != null)
        {
            moneyAndPointsUpdater.updateMoney();
            moneyAndPointsUpdater.updatePoints();
        }
    }
    #endregion

    #region animations
    private void Show()
    {
        // Stops any running tween on this object first, so a pending Hide does not keep fighting
        // the new fade-in.
        iTween.Stop(gameObject);
        // iTween calls SetProgress by name with a value moving from the current progress to 1 over
        // 0.2 seconds.
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash
            (
                "from", progress,
                "to", 1,
                "time", 0.2f,
                "onupdate", "SetProgress"
            )
        );
    }

    public void Hide()
    {
        // Same tween as Show but toward 0; the stored callback is not cleared here.
        iTween.Stop(gameObject);
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash
            (
                "from", progress,
                "to", 0,
                "time", 0.2f,
                "onupdate", "SetProgress"
            )
        );
    }

    /// <summary>
    /// The button is interactable only at exactly 1, but it blocks raycasts whenever the value is
    /// above 0. A partly faded button therefore absorbs clicks without responding to them.
    /// </summary>
    private void SetProgress( float value )
    {
        progress = value;
        canvasGroup.alpha = value;
        canvasGroup.interactable = value == 1;
        canvasGroup.blocksRaycasts = value > 0;
    }
    #endregion
}
