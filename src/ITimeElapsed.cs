/// <summary>
/// Receives an elapsed time span in seconds, given as a double.
/// </summary>
public interface ITimeElapsed {
	void TimeElapsed (double seconds);
}
