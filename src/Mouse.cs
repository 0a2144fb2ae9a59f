/// <summary>
/// Mouse button indices 0 to 2, ordered left, right, middle.
/// </summary>
public enum Mouse {
	LeftButton		= 0,
	RightButton		= 1,
	MiddleButton	= 2
}
