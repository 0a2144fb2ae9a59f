// Stand-in for an interstitial ad service (plain: Initialize makes it ready; ShowInterstitial counts the ads shown).
namespace Ads
{
	public static class AdService
	{
		public static bool IsInitialized { get; private set; }
		public static bool Personalized { get; private set; }
		public static bool IsReady => IsInitialized;
		public static int InterstitialsShown { get; private set; }

		public static void Initialize(bool personalized)
		{
			IsInitialized = true;
			Personalized = personalized;
		}

		public static void ShowInterstitial()
		{
			if (IsReady) InterstitialsShown++;
		}
	}
}
