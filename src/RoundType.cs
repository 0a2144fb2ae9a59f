/// <summary>
/// NONE is first, so an unset round reads as none.
/// </summary>
public enum RoundType {
	NONE,
	SINGLE,
	ELIMINATIONS,
	SERIES1,
	SERIES2,
	END_GAME,
	FINISH,
	SHOW_GLOBAL_DATA
}
