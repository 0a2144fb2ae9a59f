/// <summary>
/// Implemented by anything that reacts to a back action, through one callback.
/// </summary>
public interface IBackAction {
	void OnBackAction();
}
