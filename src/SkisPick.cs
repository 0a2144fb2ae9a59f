/*
 * Drives one skis tile, tracking locked, unlocked or in-use state through its background sprite
 * and skis tint. A click on a locked tile highlights it and reports to UISkisPanel. A click on an
 * owned tile asks that panel to equip the skis. Each path plays its own sound, and the panel is
 * whichever UISkisPanel FindObjectOfType returns in Start, not necessarily a parent of this tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkisPick : MonoBehaviour
{
    private enum ITEM_STATE
    {
        LOCKED,
        UNLOCKED,
        IN_USE
    }

    [Header("Sprites")]
    public Sprite itemInUseBackground;
    public Sprite itemLockedBackground;
    public Sprite itemUnlockedBackground;
    public Sprite epicItemLockedBackground;
    public Sprite epicItemUnlockedBackground;

    [Header("Content")]
    public Image selectedImage;
    public Image backgroundImage;
    public Image skisImage;

    [Header("ControllVariables")]
    public int skinId;
    public int skinPrice;
    public bool isEpic;

    private bool itemHighlighted = false;
    private ITEM_STATE itemState = ITEM_STATE.LOCKED;
    private UISkisPanel skisPanel;

    #region Initialization
    private void Start()
    {
        DefineConnections();
    }

    private void DefineConnections()
    {
        skisPanel = FindObjectOfType<UISkisPanel>();
    }
    #endregion

    /// <summary>
    /// Toggles the selection frame. Owned skis revert to the unlocked background, so an in-use tile
    /// shows the unlocked sprite while highlighted state changes.
    /// </summary>
    public void SetHighlight(bool active)
    {
        selectedImage.enabled = active;
        itemHighlighted = active;

        if (itemState == ITEM_STATE.IN_USE || itemState == ITEM_STATE.UNLOCKED)
        {
            backgroundImage.sprite = (isEpic) ? epicItemUnlockedBackground : itemUnlockedBackground;
        }
    }

    /// <summary>
    /// Only epic skis are tinted black when locked; non-epic skis keep their current tint.
    /// </summary>
    public void SetLocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemLockedBackground : itemLockedBackground;
        if (isEpic)
        {
            skisImage.color = Color.black;
        }
        itemState = ITEM_STATE.LOCKED;
    }

    public void SetUnlocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemUnlockedBackground : itemUnlockedBackground;
        skisImage.color = Color.white;
        itemState = ITEM_STATE.UNLOCKED;
    }

    public void SetInUse()
    {
        backgroundImage.sprite = itemInUseBackground;
        skisImage.color = Color.white;
        itemState = ITEM_STATE.IN_USE;
    }

    #region Events
    /// <summary>
    /// A second click on a locked, highlighted tile does nothing; owned tiles forward every click
    /// to the panel.
    /// </summary>
    public void OnItemClicked()
    {
        if (itemState == ITEM_STATE.LOCKED && !itemHighlighted)
        {
            SetHighlight(true);
            skisPanel.OnSkisHighlight(this);

            FindObjectOfType<AudioController>().Play("suit_up_locked");
        }
        else if (itemState == ITEM_STATE.UNLOCKED || itemState == ITEM_STATE.IN_USE)
        {
            skisPanel.OnSkisSetIn(this);

            FindObjectOfType<AudioController>().Play("suit_up");
        }
    }
    #endregion

    public void SetSkinImage(string imageName)
    {
        skisImage.sprite = Resources.Load<Sprite>(imageName);
    }
}
