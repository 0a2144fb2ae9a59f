/*
 * Shows the rank a player needs for a tournament and its sign-up date. RankedDataController turns
 * the required points into an icon and a rank index, and the index picks a localized tier name and
 * text color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentWrongRankStateButton : MonoBehaviour
{
    [Header("Components")]
    public Text requiredRankText;
    public Image requiredRankImage;
    public Text beginningDateText;
    [Header("Text Colors")]
    public Color bronzeRankColor;
    public Color silverRankColor;
    public Color goldRankColor;
    public Color masterRankColor;

    public void SetupStateButton(int requiredRankPoints, DateTime signUpDate)
    {
        // Looked up on every call; a RankedDataController must exist in the scene.
        RankedDataController rankedDataController = FindObjectOfType<RankedDataController>();
        requiredRankImage.sprite = rankedDataController.GetRankIcon(true, requiredRankPoints);
        // Resizes the image to the new sprite's own pixel size.
        requiredRankImage.SetNativeSize();
        SetRequiredRankTextAndColor(rankedDataController.GetCurrentRank(requiredRankPoints));
        beginningDateText.text = signUpDate.ToString("dd.MM.yyyy - HH:mm");
    }

    private void SetRequiredRankTextAndColor(int rankIndex)
    {
        string textField = string.Empty;
        // Index ranges: 1–3 bronze, 4–6 silver, 7–9 gold, 10 master; for example 5 gives silver.
        // Any other index leaves the text empty and keeps the previous color.
        if (rankIndex >= 1 && rankIndex <= 3)
        {
            textField = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentRequiredRank_Bronze");
            requiredRankText.color = bronzeRankColor;
        }
        else if (rankIndex >= 4 && rankIndex <= 6)
        {
            textField = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentRequiredRank_Silver");
            requiredRankText.color = silverRankColor;
        }
        else if (rankIndex >= 7 && rankIndex <= 9)
        {
            textField = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentRequiredRank_Gold");
            requiredRankText.color = goldRankColor;
        }
        else if (rankIndex == 10)
        {
            textField = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentRequiredRank_Master");
            requiredRankText.color = masterRankColor;
        }

        requiredRankText.text = textField;
    }
}
