/*
 * Shows the sign-up time and gem price, and on click asks the parent OnlineTournamentGridPanel to
 * try registering.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentSignUpStateButton : MonoBehaviour
{
    [Header("Components")]
    public Text signUpTime;
    public Text gemsPrice;

    private void Awake()
    {
        // Added once in Awake, so repeated SetupStateButton calls never stack listeners.
        this.GetComponentInChildren<Button>().onClick.AddListener(OnButtonPressed);
    }

    public void SetupStateButton(DateTime date, int gemsPrice)
    {
        this.signUpTime.text = date.ToString("dd.MM.yyyy - HH:mm");
        this.gemsPrice.text = gemsPrice.ToString();
    }

    private void OnButtonPressed()
    {
        GetComponentInParent<OnlineTournamentGridPanel>().OnTryingToRegisterToTournament();
    }
}
