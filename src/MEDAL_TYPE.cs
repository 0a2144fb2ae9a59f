/// <summary>
/// Medal grades where NONE is 0 and higher values mean better medals.
/// </summary>
public enum MEDAL_TYPE {
	NONE = 0,
	BRONZE = 1,
	SILVER = 2,
	GOLD = 3
}
