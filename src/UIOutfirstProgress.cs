/*
 * Writes "purchased/total" for one skin part type into a text label, using the player's purchase
 * data and the global SkinsManager count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOutfirstProgress : MonoBehaviour
{
    [SerializeField]
    private SkinParts targetSkinParts;
    [SerializeField]
    private Text outfitProgressText;

    private bool initialized = false;


    /// <summary>
    /// OnEnable fires before Start on the first activation. The flag skips that call so the first
    /// refresh happens once, in Start, while later re-enables refresh again.
    /// </summary>
    private void OnEnable()
    {
        if (initialized)
        {
            UpdateOutffitProgress();
        }
    }

    private void Start()
    {
        if (!initialized)
        {
            UpdateOutffitProgress();
            initialized = true;
        }
    }

    private void UpdateOutffitProgress()
    {
        UserPreferences user_preferences = FindObjectOfType<UserPreferences>();
        // With no UserPreferences in the scene, the label keeps its previous text.
        if(user_preferences == null)
        {
            return;
        }

        int items_purchased = user_preferences.playerData.purchaseItemsData.GetPurchasedSkinsPartsCount(targetSkinParts);
        int all_items_count = Singleton<SkinsManager>.instance.GetSkinPartCount(targetSkinParts);

        outfitProgressText.text = items_purchased.ToString() + "/" + all_items_count;
    }
}
