/// <summary>
/// Kinds of summary bar; NONE comes first, so it is the default.
/// </summary>
public enum SummaryBarType {
	NONE,
	NORMAL,
	LOOSE,
	PLAYER,
	PLAYERLOOSE
}
