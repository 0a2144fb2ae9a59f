/// <summary>
/// None is first, so no menu is chosen until a button is pressed.
/// </summary>
public enum RivalryButton {
	None,
	QuickGame,
	FacebookGame
}
