/*
 * Fills a grid section header for a quality tier. Normal gets the normal sprite and the common
 * text, and any other value gets the epic ones, applied to the first Image and Text found among
 * its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemTypeLabel : MonoBehaviour
{
    public enum ItemQuality
    {
        Normal,
        Epic
    }

    [SerializeField]
    private Sprite normalItemSprite;

    [SerializeField]
    private Sprite epicItemSprite;

    #region main
    public void SetItemType(ItemQuality quality)
    {
        GetComponentInChildren<Image>().sprite = quality == ItemQuality.Normal ? normalItemSprite : epicItemSprite;
        GetComponentInChildren<Text>().text = LanguageController.instance.GetLocalizedString(quality == ItemQuality.Normal ? "EquipmentQuality_Common" : "EquipmentQuality_Epic");
    }
    #endregion
}
