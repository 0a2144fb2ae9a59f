/*
 * Keeps a serializable count of how many times each loot box type has been opened, stored as a
 * list of type and count pairs that is searched linearly. Types never recorded read as zero, and
 * an entry is created only the first time that type's counter is increased.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HowManyTimesOpenedLootBoxTypes
{
    [System.Serializable]
    public class HowManyTimesOpenedLootBoxType
    {
        public LootBoxType lootBoxType;
        public uint count;

        public HowManyTimesOpenedLootBoxType(LootBoxType lootBoxType, uint count = 0)
        {
            this.lootBoxType = lootBoxType;
            this.count = count;
        }
    }

    [SerializeField]
    private List<HowManyTimesOpenedLootBoxType> list = new List<HowManyTimesOpenedLootBoxType>();

    /// <summary>
    /// Returns the count of the first entry that matches the type, or 0 when there is none.
    /// </summary>
    public uint GetHowManyTimesOpened(LootBoxType lootBoxType)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].lootBoxType == lootBoxType)
            {
                return list[i].count;
            }
        }

        return 0;
    }

    public void AddOpenedTimesCounter(LootBoxType lootBoxType, uint count = 1)
    {
        HowManyTimesOpenedLootBoxType howManyTimesOpenedLootBoxType = null;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].lootBoxType == lootBoxType)
            {
                howManyTimesOpenedLootBoxType = list[i];
                break;
            }
        }

        // The first opening of a type adds a zero entry, so a default count of 1 leaves it at 1.
        if (howManyTimesOpenedLootBoxType == null)
        {
            howManyTimesOpenedLootBoxType = new HowManyTimesOpenedLootBoxType(lootBoxType, 0);
            list.Add(howManyTimesOpenedLootBoxType);
        }

        howManyTimesOpenedLootBoxType.count += count;
    }
}
