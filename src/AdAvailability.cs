/// <summary>
/// Enumerates the ad display kind and the moments an ad may appear.
/// </summary>
public enum AdShowType {
	FullScreen = 1,
}

public enum AdType {
	OnGameStart = 1,
	OnLevelFinished = 2,
	SpecialAd = 3
}
