/// <summary>
/// Identifies the purchase panels for coins, skills and VIP, numbered from zero.
/// </summary>
public enum IAPPanel {
	COIN		= 0,
	SKILL 		= 1,
	VIP			= 2
}
