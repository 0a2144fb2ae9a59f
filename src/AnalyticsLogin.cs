/*
 * Records a Firebase Analytics app-open event once, when this component starts.
 */
using UnityEngine;
using Firebase.Analytics;

public class AnalyticsLogin : MonoBehaviour
{
    void Start()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
    }
}
