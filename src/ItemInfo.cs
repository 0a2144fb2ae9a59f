/*
 * Immutable record of one droppable item: its type, drop chance, value and alternative prize, all
 * set once in the constructor and stored in readonly fields.
 */
using UnityEngine;

public class ItemInfo {
    #region Member fields

    public readonly int chanceToDrop;
    public readonly ItemType itemType;
    public readonly int alternativePrize;
    public readonly int value;
    #endregion

    #region Public methods
    public ItemInfo(ItemType itemType, int chanceToDrop, int value, int alternativePrize) {
        this.itemType = itemType;
        this.chanceToDrop = chanceToDrop;
        this.alternativePrize = alternativePrize;
        this.value = value;
    }
    #endregion
}
