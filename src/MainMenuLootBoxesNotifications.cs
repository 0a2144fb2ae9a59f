/*
 * Shows on the chests button the stored notification count plus the number of inventory loot boxes
 * that can be opened now. A press clears the display and resets and saves the stored count. If no
 * UserPreferences is found, nothing is set.
 */
using UnityEngine;

public class MainMenuLootBoxesNotifications : MainMenuNoticationsInterface
{
	private UserPreferences uPrefs;

	public override void InitializeNotifications(IMainMenuNotificator notificator)
	{
		uPrefs = FindObjectOfType<UserPreferences>();
		if (uPrefs != null) {
			// new int() is 0; it counts the boxes that are ready to open.
			int boxesWaitingTime = new int();
			foreach (LootBoxInInventory box in uPrefs.playerData.lootBoxesInInventory.lootBoxes) {
				if (LootBoxesManager.instance.CanOpenLootBoxToGetPrize(box.slotId)) {
					boxesWaitingTime++;
				}
			}
			notificator.SetNotifications(uPrefs.playerData.chestsButtonNotifications + boxesWaitingTime);
		}
	}

	public override void OnTargetButtonPressed(IMainMenuNotificator notificator)
	{
		notificator.DiscardNotifications();
		if (uPrefs != null) {
			uPrefs.playerData.chestsButtonNotifications = 0;
			uPrefs.Save(false);
		}
	}
}
