using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Holds the device's push token; null until Firebase has delivered one.
/// </summary>
public class PushNotifications : MonoBehaviour
{
    public TokenReceivedEventArgs token;

    private void Start()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        this.token = token;
    }
}
