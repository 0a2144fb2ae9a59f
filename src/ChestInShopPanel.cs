/*
 * Drives a shop panel from pointer callbacks. Pointer down swaps the panel and button to their
 * pressed sprites, and pointer exit restores them and cancels the press. Pointer up restores them
 * and invokes OnPressEvent only if the press was not cancelled. In Awake, a panel with exactly one
 * loot box type takes that type's moneyBuyPrice from LootBoxesManager in place of the Inspector
 * price. Otherwise the set price is kept, and either way the price is written to the Price text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChestInShopPanel : MonoBehaviour {
    public UnityEvent OnPressEvent;

    public List<LootBoxType> lootBoxTypes;

    public int price;

    Sprite normalPanelSprite;
    public Sprite pressedPanelSprite;
    Sprite normalButtonSprite;
    public Sprite pressedButtonSprite;

    Image panelBackgroundImage;
    Image buttonImage;

    Text priceText;

    bool isPressed;

    void Awake()
    {
        DefineConnections();
        // Must follow DefineConnections, because it reads the sprites the images carry in the
        // scene and keeps them as the normal look.
        InitializeNormalSprites();

        if (lootBoxTypes.Count == 1)
            price = Singleton<LootBoxesManager>.instance.GetLootBoxType(lootBoxTypes[0]).moneyBuyPrice;

        priceText.text = price.ToString();
    }

    void DefineConnections()
    {
        panelBackgroundImage = transform.FindDeepChild("PanelBackground").GetComponent<Image>();
        buttonImage = transform.FindDeepChild("Button").GetComponent<Image>();

        priceText = transform.FindDeepChild("Price").GetComponent<Text>();
    }

    void InitializeNormalSprites()
    {
        normalPanelSprite = panelBackgroundImage.sprite;
        normalButtonSprite = buttonImage.sprite;
    }

    public void OnPointerDown()
    {
        isPressed = true;

        panelBackgroundImage.sprite = pressedPanelSprite;
        buttonImage.sprite = pressedButtonSprite;
    }

    public void OnPointerUp()
    {
        if(isPressed)
        {
            isPressed = false;

            panelBackgroundImage.sprite = normalPanelSprite;
            buttonImage.sprite = normalButtonSprite;

            OnClickAction();
        }
    }

    public void OnPointerExit()
    {
        isPressed = false;

        panelBackgroundImage.sprite = normalPanelSprite;
        buttonImage.sprite = normalButtonSprite;
    }

    void OnClickAction()
    {
        OnPressEvent.Invoke();
    }
}
