/// <summary>
/// Jumper phases from start beam through air and landing, numbered from 1.
/// </summary>
public enum JumperState {
	OnStartBeam 	= 1,
	OnInroad		= 2,
	OnAir			= 3,
	Landing			= 4,
	Landed			= 5,
	OnControllLost	= 6
}
