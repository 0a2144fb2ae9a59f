/*
 * Drives one trail tile, tracking locked, unlocked or in-use state through its background sprite
 * and trail tint. A click on a locked tile highlights it and reports to the UITrailsPanel on this
 * object or a parent. A click on an owned tile asks that panel to equip the trail. Each branch
 * plays its own sound, and the panel reference exists only after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrailPick : MonoBehaviour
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
    public Image trailImage;

    [Header("ControllVariables")]
    public int skinId;
    public int skinPrice;
    public bool isEpic;

    private bool itemHighlighted = false;
    private ITEM_STATE itemState = ITEM_STATE.LOCKED;
    private UITrailsPanel trailsPanel;

    #region Initialization
    private void Start()
    {
        trailsPanel = GetComponentInParent<UITrailsPanel>();
    }
    #endregion

    /// <summary>
    /// Switches the selection frame. Owned trails return to the unlocked background, so an in-use
    /// tile loses its in-use sprite; locked tiles are left as they are.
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
    /// Black tint applies to epic trails only; a non-epic trail keeps its previous colour.
    /// </summary>
    public void SetLocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemLockedBackground : itemLockedBackground;
        if (isEpic)
        {
            trailImage.color = Color.black;
        }
        itemState = ITEM_STATE.LOCKED;
    }

    public void SetUnlocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemUnlockedBackground : itemUnlockedBackground;
        trailImage.color = Color.white;
        itemState = ITEM_STATE.UNLOCKED;
    }

    public void SetInUse()
    {
        backgroundImage.sprite = itemInUseBackground;
        trailImage.color = Color.white;
        itemState = ITEM_STATE.IN_USE;
    }

    #region Events
    /// <summary>
    /// Clicking a locked tile that is already highlighted has no effect; owned tiles forward each
    /// click to the panel.
    /// </summary>
    public void OnItemClicked()
    {
        if (itemState == ITEM_STATE.LOCKED && !itemHighlighted)
        {
            SetHighlight(true);
            trailsPanel.OnTrailHighlight(this);

            FindObjectOfType<AudioController>().Play("suit_up_locked");
        }
        else if (itemState == ITEM_STATE.UNLOCKED || itemState == ITEM_STATE.IN_USE)
        {
            trailsPanel.OnTrailSetIn(this);

            FindObjectOfType<AudioController>().Play("suit_up");
        }
    }
    #endregion

    public void SetSkinImage(string imageName)
    {
        trailImage.sprite = Resources.Load<Sprite>(imageName);
    }
}
