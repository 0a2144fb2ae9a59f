/*
 * Serializable record of one owned loot box in a slot. It holds the box type, the unlock-timer
 * flags and two time strings. Its two methods only store the strings and the flag they are given;
 * they never parse or check them.
 */
using System;
using UnityEngine;

[Serializable]
public class LootBoxInInventory {

	public int slotId;
	
	public LootBoxType lootBoxType;

	public string dateTimeStartClickOnLootBox;
	public bool isClickedOnLootBoxToStartTimer;
	public bool isReadyToOpen;
	public string lastKnownServerTime;
	public bool chestHaveFallenOnLog;

	public LootBoxInInventory(int slotId, LootBoxType lootBoxType) {
		this.lootBoxType = lootBoxType;
		this.slotId = slotId;
    }

	/// <summary>
	/// The start moment is stored exactly as passed. This flag is what the slot reads to tell a
	/// started chest from an idle one.
	/// </summary>
	public void ClickToStartTimerToOpenLootBox(string startDate) {
		this.isClickedOnLootBoxToStartTimer = true;
		this.dateTimeStartClickOnLootBox = startDate;
    }

	public void SetLastKnownServerTime(string lastKnownServerTime) {
		this.lastKnownServerTime = lastKnownServerTime;
    }

}
