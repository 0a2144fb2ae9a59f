/*
 * Drives one suit tile, tracking locked, unlocked or in-use state and matching its background
 * sprite and suit tint. A click on a locked tile highlights it and notifies the UISuitsPanel found
 * in the scene during Start. A click on an owned tile asks that panel to put the suit on. Each
 * branch plays its own sound, so clicks need Start to have found the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuitPick : MonoBehaviour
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
    public Image suitImage;

    [Header("ControllVariables")]
    public int skinId;
    public int skinPrice;
    public bool isEpic;

    private bool itemHighlighted = false;
    private ITEM_STATE itemState = ITEM_STATE.LOCKED;
    private UISuitsPanel skinsController;

    #region Initialization
    private void Start()
    {
        DefineConnections();
    }

    private void DefineConnections()
    {
        skinsController = FindObjectOfType<UISuitsPanel>();
    }
    #endregion

    /// <summary>
    /// Shows or hides the selection frame. Owned suits also reset to the unlocked background,
    /// replacing an in-use sprite; locked suits keep the locked one.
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
    /// Blacks out the suit only when it is epic; a non-epic locked suit keeps whatever tint it had.
    /// </summary>
    public void SetLocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemLockedBackground : itemLockedBackground;
        if (isEpic)
        {
            suitImage.color = Color.black;
        }
        itemState = ITEM_STATE.LOCKED;
    }

    public void SetUnlocked()
    {
        backgroundImage.sprite = (isEpic) ? epicItemUnlockedBackground : itemUnlockedBackground;
        suitImage.color = Color.white;
        itemState = ITEM_STATE.UNLOCKED;
    }

    public void SetInUse()
    {
        backgroundImage.sprite = itemInUseBackground;
        suitImage.color = Color.white;
        itemState = ITEM_STATE.IN_USE;
    }

    #region Events
    /// <summary>
    /// Already-highlighted locked tiles ignore clicks, so the locked sound plays once; unlocked or
    /// in-use tiles notify the panel every time.
    /// </summary>
    public void OnItemClicked()
    {
        if (itemState == ITEM_STATE.LOCKED && !itemHighlighted)
        {
            SetHighlight(true);
            skinsController.OnSuitHighlight(this);

            FindObjectOfType<AudioController>().Play("suit_up_locked");
        }
        else if (itemState == ITEM_STATE.UNLOCKED || itemState == ITEM_STATE.IN_USE)
        {
            skinsController.OnSuitSetIn(this);

            FindObjectOfType<AudioController>().Play("suit_up");
        }
    }
    #endregion

    public void SetSkinImage(string imageName)
    {
        suitImage.sprite = Resources.Load<Sprite>(imageName);
    }
}
