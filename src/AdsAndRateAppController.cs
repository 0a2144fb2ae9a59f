/*
 * After each completed jump, WhatNext increments and saves the jump count, then decides the popups
 * in order. The rate-app panel comes first. An interstitial is shown only if the rate-app panel
 * was not chosen. The buy-no-ads panel is flagged only if an ad was actually shown. Panels are
 * requested by setting flags on Globals, while the ad is shown directly through AdsController.
 */
using UnityEngine;

public class AdsAndRateAppController {
	public AdsAndRateAppController() {}

	public static void WhatNext()
	{
		var prefs = Object.FindObjectOfType<UserPreferences>();
		var globals = Object.FindObjectOfType<Globals>();

		// Without both objects nothing happens, not even the jump-count increment.
		if(globals == null || prefs == null)
		{
			return;
		}

		var numberOfJumps = IncrementAndSetNumberOfCompletedJumps(prefs);
		bool rateApp = TestForRateAppPanel(prefs, globals, numberOfJumps);
		bool commercial = TestForAd(prefs, globals, numberOfJumps, rateApp);
		bool buyNoAds = TestForNoAds(prefs, globals, numberOfJumps, commercial);
	}

	static int IncrementAndSetNumberOfCompletedJumps(UserPreferences userPreferences)
	{
		userPreferences.playerData.completedGamesNumber++;
		var completedJumps = userPreferences.playerData.completedGamesNumber;
		userPreferences.Save(false);

		return completedJumps;
	}
		
	static bool TestForRateAppPanel(UserPreferences userPreferences, Globals globals, int completedJumps)
	{
		bool showPanel = false;
		// With a contest running, the rate-app panel ignores rateAppPanelEnabled and whether the
		// game was already rated.
		if(globals.contestEnabled)
		{
			if(IsCompletedJumpSuitableForRateApp(globals, completedJumps))
			{
				globals.showRateAppPanel = true;
				showPanel = true;
			}
		}
		else
		{
			if(IsRateAppPanelEnabled(globals, userPreferences) && IsCompletedJumpSuitableForRateApp(globals, completedJumps))
			{
				globals.showRateAppPanel = true;
				showPanel = true;
			}
		}

		return showPanel;
	}

	static bool IsCompletedJumpSuitableForRateApp(Globals globals, int completedJumps)
	{
		// True at the first level and every frequency jumps after it, e.g. first 5 and frequency 3
		// gives 5, 8, 11…; a frequency of zero makes % throw DivideByZeroException.
		return ((completedJumps >= globals.rateAppPanelFirstAppearAfterLevel) && ((completedJumps - globals.rateAppPanelFirstAppearAfterLevel) % globals.rateAppPanelShowFrequency == 0));
	}

	static bool IsRateAppPanelEnabled(Globals globals, UserPreferences userPreferences)
	{
		return globals.rateAppPanelEnabled && !userPreferences.playerData.gameRated;
	}

	static bool TestForAd(UserPreferences userPreferences, Globals globals, int completedJumps, bool rateApp)
	{
		bool showAnAds = false;
		// Ads are skipped when the rate-app panel was chosen for this jump or the no-ads purchase
		// is owned; the result stays false if no AdsController exists.
		if(AreAdsEnabled(userPreferences) && AdsAndRateAppController.IsCompletedJumpsSuitableForAds(globals, completedJumps) && !rateApp)
		{
			var ads = Object.FindObjectOfType<AdsController>();
			if(ads != null)
			{
				ads.ShowInterstitialAd();
				showAnAds = true;
			}
		}

		return showAnAds;
	}

	static bool AreAdsEnabled(UserPreferences userPreferences)
	{
		return !userPreferences.playerData.adsDisabled_IAP;
	}

	static bool IsCompletedJumpsSuitableForAds(Globals globals, int completedJumps)
	{
		return (completedJumps >= globals.showAdsFirstAppearAfterLevel) && ((completedJumps - globals.showAdsFirstAppearAfterLevel) % globals.showAdsFrequency == 0);
	}

	static bool TestForNoAds(UserPreferences userPreferences, Globals globals, int completedJumps, bool commercial)
	{
		bool showingNoAdsPanel = false;
		// The no-ads panel needs its own schedule to match and an ad to have just been shown.
		if(AreAdsEnabled(userPreferences) && IsCompletedJumpsSuitableForNoAds(globals, completedJumps))
		{
			if(commercial)
			{
				globals.showBuyNoAdsPanel = true;
				showingNoAdsPanel = true;				
			}
		}

		return showingNoAdsPanel;
	}

	static bool IsCompletedJumpsSuitableForNoAds(Globals globals, int completedJumps)
	{
		return completedJumps >= globals.butNoAdsPanelFirstApearAfterLevel && ((completedJumps - globals.butNoAdsPanelFirstApearAfterLevel) % globals.buyNoAdsPanelFrequency == 0);
	}
	
}
