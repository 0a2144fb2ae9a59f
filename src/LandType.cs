/// <summary>
/// Landing styles, each with a weak variant, plus a fall, numbered from zero.
/// </summary>
public enum LandType {
	Landfall = 0,
	LandfallWeak = 1,
	Telemark = 2,
	TelemarkWeak = 3,
	FallDown = 4
}
