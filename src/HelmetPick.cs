/*
 * Drives one helmet tile, tracking whether it is locked, unlocked or in use, and swaps its
 * background sprite and helmet tint to match. A click on a locked tile highlights it and reports
 * to the UIHelmetsPanel found on this object or a parent. A click on an owned tile asks that panel
 * to put the helmet on. Each path plays its own sound, and the panel is only looked up in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelmetPick : MonoBehaviour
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
    public Image helmetImage;

    [Header("ControllVariables")]
    public int skinId;
    public int skinPrice;
    public bool isEpic;

    private bool itemHighlighted = false;
    private ITEM_STATE itemState = ITEM_STATE.LOCKED;
    /// <summary>
    /// Set in Start from this object or its parents; clicks handled before Start have no panel to
    /// report to.
    /// </summary>
    private UIHelmetsPanel helmetsPanel;

    #region Initialization
    private void Start()
    {
        DefineConnections();
    }

    private void DefineConnections()
    {
        helmetsPanel = GetComponentInParent<UIHelmetsPanel>();
    }
    #endregion

    /// <summary>
    /// Toggles the selection frame. Owned helmets also fall back to the plain unlocked background,
    /// so an in-use tile loses its in-use sprite here; a locked tile keeps its locked background.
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
    /// Only epic helmets are blacked out; a non-epic helmet keeps whatever tint it already had.
    /// </summary>
    public void SetLocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemLockedBackground : itemLockedBackground;
        if (isEpic)
        {
            helmetImage.color = Color.black;
        }
        itemState = ITEM_STATE.LOCKED;
    }

    public void SetUnlocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemUnlockedBackground : itemUnlockedBackground;
        helmetImage.color = Color.white;
        itemState = ITEM_STATE.UNLOCKED;
    }

    public void SetInUse()
    {
        backgroundImage.sprite = itemInUseBackground;
        helmetImage.color = Color.white;
        itemState = ITEM_STATE.IN_USE;
    }

    #region Events
    /// <summary>
    /// A locked tile that is already highlighted ignores the click, so the lock sound plays once
    /// until the highlight is cleared; owned tiles forward every click.
    /// </summary>
    public void OnItemClicked()
    {
        if (itemState == ITEM_STATE.LOCKED && !itemHighlighted)
        {
            SetHighlight(true);
            helmetsPanel.OnHelmetHighlight(this);

            FindObjectOfType<AudioController>().Play("suit_up_locked");
        }
        else if (itemState == ITEM_STATE.UNLOCKED || itemState == ITEM_STATE.IN_USE)
        {
            helmetsPanel.OnHelmetSetIn(this);

            FindObjectOfType<AudioController>().Play("suit_up");
        }
    }
    #endregion

    public void SetSkinImage(string imageName)
    {
        helmetImage.sprite = Resources.Load<Sprite>(imageName);
    }
}
