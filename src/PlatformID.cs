/// <summary>
/// Platform codes as powers of two: Android 1, IOS 2, WindowsPhone 4.
/// </summary>
public enum PlatformID
{
	Android = 1,
	IOS = 2,
	WindowsPhone = 4
}
