/// <summary>
/// Lists the game modes, numbered implicitly from zero in declaration order.
/// </summary>
public enum GameType
{
	SINGLEPLAYER,
	HOTSEAT,
	PRACTICE_MODE,
	TOURNAMENT,
	FAST_GAME,
	FRIENDS_GAME,
	ONLINE_TOURNAMENT
}
