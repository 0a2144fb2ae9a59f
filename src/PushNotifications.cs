using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Holds the device's push token; null until Firebase has delivered one.
/// </summary>
public class PushNotifications : MonoBehaviour
{
    public TokenReceivedEventArgs token;
}
