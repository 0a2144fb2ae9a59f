/// <summary>
/// Shows a main-menu notification count, set as a value, or clears it.
/// </summary>
public interface IMainMenuNotificator {
	void SetNotifications(int value);
 	void DiscardNotifications ();
}
