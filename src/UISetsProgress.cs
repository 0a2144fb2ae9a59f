/*
 * Writes "purchased/total" for outfit sets into a label: the count of purchased set entries over
 * the SkinsManager set count, refreshed in Start and on every later enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetsProgress : MonoBehaviour
{
    [SerializeField]
    private Text outfitProgressText;

    private bool initialized = false;


    /// <summary>
    /// Skipped on the first activation, when OnEnable runs before Start, so the label isn't filled
    /// twice.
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
        // No UserPreferences in the scene leaves the label unchanged.
        if (user_preferences == null)
        {
            return;
        }

        int items_purchased = user_preferences.playerData.purchaseItemsData.GetPurchasedSetsData().Count;
        int all_items_count = Singleton<SkinsManager>.instance.GetSetsCount();

        outfitProgressText.text = items_purchased.ToString() + "/" + all_items_count;
    }
}
