/*
 * Base for components that set a main-menu button's notification count and respond to that button
 * being pressed.
 */
using UnityEngine;

public abstract class MainMenuNoticationsInterface : MonoBehaviour
{
	public abstract void OnTargetButtonPressed(IMainMenuNotificator notificator);

	public abstract void InitializeNotifications(IMainMenuNotificator notificator);
}
