/// <summary>
/// Collects leaderboard identifier constants as static strings; one entry is defined.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_test = "LEADERBOARD_ID_PLACEHOLDER";
}
