/*
 * Serializable wrapper for the list of owned loot boxes, which starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LootBoxesInInventory {
    [SerializeField] public List<LootBoxInInventory> lootBoxes = new List<LootBoxInInventory>();
}
