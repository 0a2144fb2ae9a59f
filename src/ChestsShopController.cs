/*
 * Slides the chest shop panel in when it is enabled and opens a purchase popup for a pressed shop
 * panel. The panel's layout position is its resting point, and its start point is offset by
 * UnifiedPanelAnimation's motion values. OnClickAction instantiates the popup prefab from
 * Resources and hands it a callback. That callback buys and opens the panel's loot box bundle
 * through LootBoxesManager at the panel's price and passes the result to the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestsShopController : MonoBehaviour
{
    Transform panelTransform;
    Vector3 initialPanelPosition;
    Vector3 finalPanelPosition;

    string PopUpPath = "LootBoxes/PopUps/UI_ChestShop_Popup";

    void Awake()
    {
        DefineConnections();
    }

    void DefineConnections()
    {
        panelTransform = transform.FindDeepChild("ChestsToBuyPanel");
        finalPanelPosition = panelTransform.GetComponent<RectTransform>().anchoredPosition;

        initialPanelPosition = finalPanelPosition + UnifiedPanelAnimation.GetMotionValues();
    }

    public void OnEnable()
    {
        // The panel is set through CalculateMotion at value 0 before the shared motion starts, so
        // each enable replays the slide from the offset point.
        PanelMotionTween(0f);
        UnifiedPanelAnimation.StartMotion(this.gameObject);
    }

    void PanelMotionTween(float value)
    {
        panelTransform.GetComponent<RectTransform>().anchoredPosition
        = UnifiedPanelAnimation.CalculateMotion(initialPanelPosition, finalPanelPosition, value);
    }

    public void OnClickAction(ChestInShopPanel chestInShopPanel)
    {
        GameObject popUpObject = Instantiate (Resources.Load(PopUpPath)) as GameObject;
        popUpObject.GetComponent<ChestShopPopupController>().InitializePopUp(chestInShopPanel.lootBoxTypes, delegate
         {
             popUpObject.GetComponent<ChestShopPopupController>().OnBuyButtonClick(Singleton<LootBoxesManager>.instance.BuyBundleLootBoxesAndOpenIt(chestInShopPanel.lootBoxTypes, chestInShopPanel.price), chestInShopPanel.price);
         }, chestInShopPanel.price);

        Singleton<AudioController>.instance.Play("snd_button");
    }
}
