/// <summary>
/// Implemented by components that need a callback when an animation ends.
/// </summary>
public interface IOnEndAnimation {
	void OnEndAnimation();
}
