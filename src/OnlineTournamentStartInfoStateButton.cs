/*
 * Shows the tournament start as a localized today or tomorrow label plus hours and minutes, or as
 * day.month and time, by comparing calendar dates with the local clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentStartInfoStateButton : MonoBehaviour
{
    [Header("Components")]
    public Text startDate;

    public void SetupStateButton(DateTime date)
    {
        string result = string.Empty;
        if (date.Date == DateTime.Now.Date)
        {
            result = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentStateButton_StartInfo_Today") + " " + date.ToString("HH:mm");
        }
        else if (date.Date == DateTime.Now.Date.AddDays(1))
        {
            result = Singleton<LanguageController>.instance.GetLocalizedString("OnlineTournamentStateButton_StartInfo_Tomorrow") + " " + date.ToString("HH:mm");
        }
        else
        {
            // Every other date, past ones included, falls through to this form with no year.
            result = date.ToString("dd.MM HH:mm");
        }
        this.startDate.text = result;
    }
}
