/// <summary>
/// Skin slots: helmet, torso, foot and trail, with the values 0 to 3.
/// </summary>
public enum SkinParts {
	HELMET,
	TORSO,
	FOOT,
	TRAIL
}
