/*
 * Drives one outfit-set tile, showing the set's helmet, suit, skis and trail icons, its lock
 * state, and a price lowered by parts the player already owns. InitializeSetSkin must run before
 * anything else, because the price, tint and click paths all read targetSetSkin. For elite sets,
 * every state change re-tints each part icon by ownership through SetColour. Clicks go to the
 * scene's UISetsPanel, and they also clear the new-item tag and report the try-on to the global
 * tag manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetPick : MonoBehaviour
{
    [Header("Sprites")]
    public Sprite itemInUseBackground;
    public Sprite itemLockedBackground;
    public Sprite itemUnlockedBackground;

    [Header("Content")]
    public Image selectedImage;
    public Image backgroundImage;

    public Image helmetImage;
    public Image suitImage;
    public Image skisImage;
    public Image trailsImage;

    public Image newItemTag;
    public Text setNameText;

    [Header("ControllVariables")]
    public SetSkin targetSetSkin;

    private enum ITEM_STATE
    {
        LOCKED,
        UNLOCKED,
        IN_USE
    }

    private ITEM_STATE itemState = ITEM_STATE.LOCKED;
    private bool itemHighlighted = false;
    /// <summary>
    /// Found anywhere in the scene during Start, so clicks before Start have no panel.
    /// </summary>
    private UISetsPanel setsController;

    public float spacing = 20f; //space between shown setSkins parts

    /// <summary>
    /// For each owned part, subtracts that part's share of the base set price, weighted by its shop
    /// price against the summed prices of all parts. Example: a set costs 1000, with helmet 200,
    /// skis 300, suit 500 and no trail; owning the helmet and suit gives 1000 - 200 - 500 = 300.
    /// </summary>
    public int Price
    {
        get
        {
            //base
            int price = targetSetSkin.shopPrice;
            int baseSetSkinPrice = price;
            UserPreferences user_preferences = FindObjectOfType<UserPreferences>();

            // With no UserPreferences in the scene, no reduction is applied and the full shopPrice
            // is returned.
            if (user_preferences != null)
            {
                int itemsInSetPrice = 0;
                itemsInSetPrice += targetSetSkin.helmetSkin == null ? 0 : targetSetSkin.helmetSkin.shopPrice;
                itemsInSetPrice += targetSetSkin.footSkin == null ? 0 : targetSetSkin.footSkin.shopPrice;
                itemsInSetPrice += targetSetSkin.torsoSkin == null ? 0 : targetSetSkin.torsoSkin.shopPrice;
                itemsInSetPrice += targetSetSkin.trailSkin == null ? 0 : targetSetSkin.trailSkin.shopPrice;

                if (targetSetSkin.helmetSkin != null && user_preferences.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.helmetSkin.id, SkinParts.HELMET))
                {
                    // Every share is taken from the base price rather than the running price and
                    // is floored on its own. The order of checks doesn't change the result, but
                    // rounding can leave the reduction slightly low: a share of 333.3 removes 333.
                    price -= Mathf.FloorToInt(baseSetSkinPrice * ((float)targetSetSkin.helmetSkin.shopPrice / itemsInSetPrice));
                }
                if (targetSetSkin.footSkin != null && user_preferences.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.footSkin.id, SkinParts.FOOT))
                {
                    price -= Mathf.FloorToInt(baseSetSkinPrice * ((float)targetSetSkin.footSkin.shopPrice / itemsInSetPrice));
                }
                if (targetSetSkin.torsoSkin != null && user_preferences.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.torsoSkin.id, SkinParts.TORSO))
                {
                    price -= Mathf.FloorToInt(baseSetSkinPrice * ((float)targetSetSkin.torsoSkin.shopPrice / itemsInSetPrice));
                }
                if (targetSetSkin.trailSkin != null && user_preferences.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.trailSkin.id, SkinParts.TRAIL))
                {
                    price -= Mathf.FloorToInt(baseSetSkinPrice * ((float)targetSetSkin.trailSkin.shopPrice / itemsInSetPrice));
                }

                // Keeps the returned price at or above zero.
                price = Mathf.Max(0, price);
            }

            return price;
        }
    }

    #region Initialization

    private void Start()
    {
        setsController = FindObjectOfType<UISetsPanel>();
    }

    #endregion

    /// <summary>
    /// There is no epic background here; owned sets fall back to the unlocked sprite, replacing the
    /// in-use one.
    /// </summary>
    public void SetHighlight(bool active)
    {
        selectedImage.enabled = active;
        itemHighlighted = active;

        if (itemState == ITEM_STATE.IN_USE || itemState == ITEM_STATE.UNLOCKED)
        {
            backgroundImage.sprite = itemUnlockedBackground;
        }
    }

    /// <summary>
    /// Elite sets tint each part by ownership even while locked, so owned parts show white inside a
    /// locked set; other sets keep their tint.
    /// </summary>
    public void SetLocked()
    {
        backgroundImage.sprite = itemLockedBackground;
        if (targetSetSkin.isElite)
        {
            SetColour();
        }
        itemState = ITEM_STATE.LOCKED;
    }

    public void SetUnlocked()
    {
        backgroundImage.sprite = itemUnlockedBackground;
        if (targetSetSkin.isElite)
        {
            SetColour();
        }
        itemState = ITEM_STATE.UNLOCKED;
    }

    public void SetInUse()
    {
        backgroundImage.sprite = itemInUseBackground;
        if (targetSetSkin.isElite)
        {
            SetColour();
        }
        itemState = ITEM_STATE.IN_USE;
    }

    #region Events

    /// <summary>
    /// The new-item tag is cleared on any click, including a click on a locked, already highlighted
    /// set that otherwise does nothing.
    /// </summary>
    public void OnItemClicked()
    {
        if (itemState == ITEM_STATE.LOCKED && !itemHighlighted)
        {
            SetHighlight(true);
            setsController.OnSetHighlight(this);
            FindObjectOfType<AudioController>().Play("suit_up_locked");
        }
        else if (itemState == ITEM_STATE.UNLOCKED || itemState == ITEM_STATE.IN_USE)
        {
            setsController.OnSetSetIn(this);
            FindObjectOfType<AudioController>().Play("suit_up");
        }

        if (newItemTag.gameObject.activeSelf)
        {
            HideNewItemTag();
            Singleton<Globals>.instance.newItemTagManager.TriedOnSet(targetSetSkin.skinId);
        }
    }

    #endregion

    /// <summary>
    /// Each part the set has turns white if owned and black if not; parts the set lacks are
    /// skipped. Needs a UserPreferences in the scene.
    /// </summary>
    public void SetColour()
    {
        UserPreferences userPref = FindObjectOfType<UserPreferences>();
        if (targetSetSkin.helmetSkin != null)
        {
            helmetImage.color = userPref.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.helmetSkin.id, SkinParts.HELMET) ?
                Color.white : Color.black;
        }
        if (targetSetSkin.torsoSkin != null)
        {
            suitImage.color = userPref.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.torsoSkin.id, SkinParts.TORSO) ?
                Color.white : Color.black;
        }
        if (targetSetSkin.footSkin != null)
        {
            skisImage.color = userPref.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.footSkin.id, SkinParts.FOOT) ?
                Color.white : Color.black;
        }
        if (targetSetSkin.trailSkin != null)
        {
            trailsImage.color = userPref.playerData.purchaseItemsData.IsSkinPartPurchased(targetSetSkin.trailSkin.id, SkinParts.TRAIL) ?
                Color.white : Color.black;
        }
    }

    /// <summary>
    /// A missing part disables its icon rather than clearing it. SetElementsPosition reads that
    /// enabled flag, so the trail branch has to run before the layout call.
    /// </summary>
    public void InitializeSetSkin(SetSkin setSkin)
    {
        this.targetSetSkin = setSkin;

        // assigning item sprites
        // helmet
        if (targetSetSkin.helmetSkin != null)
        {
            // The helmet picks its shop image by the player's gender, while the other parts each
            // use a single shop image.
            helmetImage.sprite = Resources.Load<Sprite>(targetSetSkin.helmetSkin.GetShopImage(FindObjectOfType<UserPreferences>().playerData.playerGender));
        }
        else
        {
            helmetImage.enabled = false;
        }
        // suit
        if (targetSetSkin.torsoSkin != null)
        {
            suitImage.sprite = Resources.Load<Sprite>(targetSetSkin.torsoSkin.shopImage);
        }
        else
        {
            suitImage.enabled = false;
        }
        // skis
        if (targetSetSkin.footSkin != null)
        {
            skisImage.sprite = Resources.Load<Sprite>(targetSetSkin.footSkin.shopImage);
        }
        else
        {
            skisImage.enabled = false;
        }
        // trails
        if (targetSetSkin.trailSkin != null)
        {
            trailsImage.sprite = Resources.Load<Sprite>(targetSetSkin.trailSkin.shopImage);
        }
        else
        {
            trailsImage.enabled = false;
        }

        // setting the elements positions, so it won't overflow of the panel.
        SetElementsPosition();

        // assigning rest of the values
        if (targetSetSkin.isElite)
        {
            // A name appears only for elite sets, and only when a text component is assigned.
            if (setNameText != null)
            {
                setNameText.enabled = true;
                setNameText.text = targetSetSkin.setNameTranslated;
            }
        }
    }

    /// <summary>
    /// Can also be run from the editor's context menu. Offsets add to the current positions, so
    /// each run shifts the icons further right.
    /// </summary>
    [ContextMenu("Update Elements Position")]
    private void SetElementsPosition()
    {
        // if there is no trail in skin, push icons to the center of canvas
        if (!trailsImage.enabled)
        {
            // With no trail icon, each remaining icon moves right by its own fixed amount.
            helmetImage.GetComponent<RectTransform>().anchoredPosition += new Vector2(50f, 0);
            suitImage.GetComponent<RectTransform>().anchoredPosition += new Vector2(95f, 0);
            skisImage.GetComponent<RectTransform>().anchoredPosition += new Vector2(135f, 0);
        }
    }

    public void HideNewItemTag()
    {
        newItemTag.gameObject.SetActive(false);
    }
}
