using Ads;
using UnityEngine;

/// <summary>
/// Sets up the interstitial ad service once the player has answered the consent question and shows
/// interstitials between games.
/// </summary>
public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Consent given: personalised ads.
    /// </summary>
    public void InitializeAds()
    {
        AdService.Initialize(true);
    }

    public void Reconfigure(bool personalized)
    {
        AdService.Initialize(personalized);
    }

    public void ShowInterstitialAd()
    {
        AdService.ShowInterstitial();
    }
}
