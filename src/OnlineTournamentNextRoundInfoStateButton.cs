/*
 * Shows when the next jump happens: a localized today or tomorrow label with hours and minutes, or
 * day.month and time for other dates, judged against the local clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentNextRoundInfoStateButton : MonoBehaviour
{
    [Header("Components")]
    public Text nextJumpDate;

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
            // Any other date, including past ones, shows day and month with no year.
            result = date.ToString("dd.MM HH:mm");
        }
        this.nextJumpDate.text = result;
    }
}
