/*
 * Queues chests for a staggered falling animation and keeps the loot box slots found under this
 * object. Awake and OnEnable both call LootBoxesManager's CheckIfLordAndAddSlot, and Awake then
 * collects LootBoxSlot components from children named Slot_0 to Slot_4. LaunchingFallingAnimations
 * plays queued chests one at a time, 0.2 seconds apart, and moves each played chest into
 * removedFallingChests. DropChestsWaitingToFall empties both lists and snaps every chest in them
 * to its landed state. The two update methods refresh each non-empty slot from the manager's
 * inventory entry for that slot id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestEquipmentController : MonoBehaviour {
	/// <summary>
	/// Created on the first add, so it stays null until something is queued; both readers check for
	/// null first.
	/// </summary>
	List <ChestOnSlot> listOfFallingAnimations;
    /// <summary>
    /// Chests whose animation has started, kept so DropChestsWaitingToFall can finish them at once
    /// as well.
    /// </summary>
    List<ChestOnSlot> removedFallingChests;
    List<LootBoxSlot> lootBoxSlots;

    void Awake () {
        removedFallingChests = new List<ChestOnSlot>();
        Singleton<LootBoxesManager>.instance.CheckIfLordAndAddSlot();
        GetSlots();
	}

    public void GetChestOnLootBoxSlot()
    {
        foreach (LootBoxSlot slot in lootBoxSlots)
        {
            slot.GetChestOnSlot();
        }
        StartCoroutine(LaunchingFallingAnimations());
    }

    void OnEnable()
    {
        Singleton<LootBoxesManager>.instance.CheckIfLordAndAddSlot();

        StartCoroutine(LaunchingFallingAnimations());
    }

    public void AddFallingAnimationToList (ChestOnSlot slot) {
		if (listOfFallingAnimations == null)
			listOfFallingAnimations = new List <ChestOnSlot> ();
		
			listOfFallingAnimations.Add (slot);
	}

    IEnumerator LaunchingFallingAnimations () {
        yield return new WaitForSeconds(0.2f);
        if (listOfFallingAnimations != null) {
			while (listOfFallingAnimations.Count > 0) {
				// Index 0 is always played and removed, so chests animate in the order they were
				// added, and chests added during a wait join the end of the queue.
				listOfFallingAnimations [0].AnimateChestFalling ();
                removedFallingChests.Add(listOfFallingAnimations[0]);
				listOfFallingAnimations.RemoveAt (0);
                yield return new WaitForSeconds (0.2f);
			}
		}
	}


	public void DropChestsWaitingToFall () {
		if (listOfFallingAnimations != null) {
			while (listOfFallingAnimations.Count > 0) {
					listOfFallingAnimations [0].DropChestImmediately ();
					listOfFallingAnimations.RemoveAt (0);
			}
		}

        if (removedFallingChests != null)
        {
            while (removedFallingChests.Count > 0)
            {
                removedFallingChests[0].DropChestImmediately();
                removedFallingChests.RemoveAt(0);
            }
        }
    }


    public void GetSlots () {
        lootBoxSlots = new List<LootBoxSlot>();

        for (int i = 0; i < 5; i++) {
            LootBoxSlot lootBoxSlot = transform.FindDeepChild("Slot_" + i.ToString()).GetComponent<LootBoxSlot>();
            if(lootBoxSlot != null)
                lootBoxSlots.Add(lootBoxSlot);
        }
    }

    public void UpdateSlots () {
        for(int i = 0; i < lootBoxSlots.Count; i++) {
            // Empty slots are skipped.
            if (lootBoxSlots[i] != null && lootBoxSlots[i].state != LootBoxSlot.State.Empty)
            {
                lootBoxSlots[i].DecideOnSlotState(Singleton<LootBoxesManager>.instance.GetLootBoxInInventoryAtSlotId(lootBoxSlots[i].slotId));
            } 
        }
    }

    public void UpdateSlotsWithoutNetworkServer()
    {
        for (int i = 0; i < lootBoxSlots.Count; i++)
        {
            if (lootBoxSlots[i] != null && lootBoxSlots[i].state != LootBoxSlot.State.Empty)
            {
                lootBoxSlots[i].UpdateSlotState(Singleton<LootBoxesManager>.instance.GetLootBoxInInventoryAtSlotId(lootBoxSlots[i].slotId));
            }
        }
    }
}
