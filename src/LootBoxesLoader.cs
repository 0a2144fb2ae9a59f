/*
 * Builds a LootBoxInfo for every LootBoxType from two INI text assets per type: one lists the
 * droppable items, and one holds the buy price and the opened-count ranges. LoadTypeData reads
 * numbered item sections for each ItemType, LoadRanges reads numbered RANGE_ sections, and
 * IsValidationOK decides whether the assembled box is kept. Reading of each numbered series stops
 * at the first missing or invalid section, so sections after a gap are never read. Fixed-skin
 * items are checked against the SkinsManager passed in, which must be ready before loading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class LootBoxesLoader {
    private string path = "loot_boxes/";
    private SkinsManager skinsManager;
    public LootBoxesLoader(SkinsManager skinsManager) {
        this.skinsManager = skinsManager;
    }

    /// <summary>
    /// Tries every enum value in declaration order. A type whose data fails validation is logged
    /// and left out, so the returned list can be shorter than the enum, and lookups by that type
    /// then find nothing.
    /// </summary>
    public List<LootBoxInfo> LoadInfoAboutBoxes() {
        List<LootBoxInfo> lootBoxes = new List<LootBoxInfo>();
        int s = 0;
        LootBoxType[] values = (LootBoxType[]) Enum.GetValues(typeof(LootBoxType));
        for(s = 0; s < values.Length; s++) {
            LootBoxInfo info = LoadLootBoxType(values[s]);
            if(info == null) {
                Debug.LogError("Can't load info about lootBox " + values[s]);
                continue;
            } else  {
                lootBoxes.Add(info);
            }
        }
        return lootBoxes;
    }

    private LootBoxInfo LoadLootBoxType(LootBoxType type) {
        List<ItemInfo> itemsInfo = new List<ItemInfo>();
        // Load drops
        string dropPath = path + type.ToString() + "_DROP";
        // Assets are looked up under Resources as loot_boxes/<TYPE>_DROP and
        // loot_boxes/<TYPE>_INFO. The DROP file is scanned once per ItemType, and all items found
        // are merged into one list.
        TextAsset dropText = Resources.Load<TextAsset>(dropPath);
        INIParser dropINI = new INIParser();
        dropINI.Open(dropText);
        ItemType[] itemTypeValues = (ItemType[]) Enum.GetValues(typeof(ItemType));
        for(int i = 0; i < itemTypeValues.Length; i++) {
            List<ItemInfo> list = LoadTypeData(dropINI, itemTypeValues[i]);
            itemsInfo.AddRange(list);
        }
        dropINI.Close();
        // Load info
        string infoPath = path + type.ToString() + "_INFO";
        TextAsset infoText = Resources.Load<TextAsset>(infoPath);
        INIParser infoINI = new INIParser();
        infoINI.Open(infoText);
        // A missing buy price reads as -1, which validation rejects.
        int infoMoneyBuyPrice = infoINI.ReadValue("INFO", "money_buy_price", -1);
        List<Range> infoRanges = LoadRanges(infoINI);
        infoINI.Close();

        // Sorting by chance, highest first, puts the most likely item at index 0 and the least
        // likely item last. LootBoxInfo.GetRandomItemInLootBox uses those two ends for rolls
        // outside the range.
        itemsInfo = itemsInfo.OrderByDescending(x => x.chanceToDrop).ToList();
        LootBoxInfo info = new LootBoxInfo(type, itemsInfo, infoMoneyBuyPrice, infoRanges);
        if(IsValidationOK(info) == false)
            {
                return null;
            }
        return info;
    }
    
    /// <summary>
    /// Reads RANGE_1, RANGE_2 and so on until a section is missing, lacks time_to_open, lacks both
    /// min and max, or holds a negative bound or a non-positive time or price. The ranges read
    /// before that point are returned.
    /// </summary>
    private List<Range> LoadRanges(INIParser ini) {
        string keyMin = "min"; 
        string keyMax = "max";
        string keyTimeToOpen = "time_to_open";
        string keyMoneyOpenPrice = "money_open_price";
        List<Range> ranges = new List<Range>();
        int range = 1;
        while(true) {
            string section = "RANGE_" + range.ToString();
            if(ini.IsSectionExists(section) == false)
                break;
            if(ini.IsKeyExists(section, keyTimeToOpen) == false)
                break;
            if(ini.IsKeyExists(section, keyMin) == false && ini.IsKeyExists(section, keyMax) == false)
                break;

            // Absent keys read as -1, so a section missing a bound or the open price fails the
            // check below and ends the list.
            int min = ini.ReadValue(section, keyMin, -1);
            int max = ini.ReadValue(section, keyMax, -1);
            int timeToOpen = ini.ReadValue(section, keyTimeToOpen, -1);
            int moneyOpenPrice = ini.ReadValue(section, keyMoneyOpenPrice, -1);
            if(ini.IsKeyExists(section, keyMin) == false || ini.IsKeyExists(section, keyMax) == false) {
                // if min doesn't exists
                if(ini.IsKeyExists(section, keyMin) == false) {
                    keyMax = keyMin;
                };
                // if max doesn't exists
                if(ini.IsKeyExists(section, keyMax) == false) {
                    keyMax = keyMin;
                };
            }
            if(min < 0 || max < 0 || timeToOpen <= 0 || moneyOpenPrice <= 0) {
                break;
            }
            ranges.Add(new Range(min, max, timeToOpen, moneyOpenPrice));
            range++;
        }
        return ranges;
    }

    /// <summary>
    /// Rejects a box that has no buy price or whose ranges fail ValidateRangesTime. Chances are
    /// summed in hundredths of a percent, so a full table adds up to 100 * 100 = 10000.
    /// </summary>
    private bool IsValidationOK(LootBoxInfo info) {
        if(info.moneyBuyPrice == -1) {
            Debug.LogError(info.lootBoxType + " moneyBuyPrice == -1");
            return false;
        }
        if(ValidateRangesTime(info.timeRanges) == false) {
            return false;
    }
        if(info.moneyOpenPrice == -1) {
            Debug.LogError(info.lootBoxType + " moneyOpenPrice == -1");
        }
        if(info.itemsInfo.Count == 0) {
            Debug.LogError(info.lootBoxType + " itemsInfo.Count == -1");
        }
        int sum = 0;
        for(int i = 0; i < info.itemsInfo.Count; i++) {
            sum += info.itemsInfo[i].chanceToDrop;
        }
        
        int maxSum = 100 * 100;
        if(sum != maxSum) {
            // The log divides by 100 to show a percentage, so a sum of 9950 prints 99.5%.
            Debug.LogError(info.lootBoxType + " all items in this box have more or less than 100%" + " (" + sum/100f + "%)");
            return true;
        }
        return true;
    }
        
        /// <summary>
        /// Requires the ranges to start at 0 and cover the opened count without gaps or overlaps:
        /// each min is at most its max, and each range begins right after the previous one ends, as
        /// in 0-2, 3-5, 6-9. An empty list is rejected because LootBoxInfo falls back to the last
        /// range.
        /// </summary>
        private bool ValidateRangesTime(List<Range> ranges) {;
           // An empty list means no valid RANGE_1 section was loaded.
           if(ranges.Count == 0) {
               Debug.LogError("RANGE_1 is missing or invalid");
               return false;
           }
           if(ranges[0].min != 0) {
               Debug.LogError("RANGE_1 must have min == 0");
               return false;
           }
            for(int i = 0; i < ranges.Count; i++) {
                if(ranges[i].min > ranges[i].max) {
                    string print = "RANGE_" + (i+1);
                    Debug.LogError(print + " min > max");
                    return false;
                }
            }
            // For example, a RANGE_1 with max 2 needs a RANGE_2 with min 3. A min of 4 would leave
            // count 3 uncovered and fail.
            for(int i = 0; i < ranges.Count - 1; i++) {
                if(ranges[i].max + 1 != ranges[i + 1].min){
                    string print = "RANGE_" + (i+1) + " and RANGE_" + (i+2); 
                    Debug.LogError(print + " dont have overlap values");
                    return false;
                }
            }
        return true;
    }
    
    /// <summary>
    /// Reads sections named &lt;ItemType&gt;_1, &lt;ItemType&gt;_2 and so on from the DROP file.
    /// Each must have chance_to_drop, value and alternative_prize, and the first section that is
    /// missing or fails a check ends the series for that type.
    /// </summary>
    private List<ItemInfo> LoadTypeData(INIParser ini, ItemType type) {
        List<ItemInfo> items = new List<ItemInfo>();
        string keyChance = "chance_to_drop";
        string keyImage = "image";
        string keyValue = "value";
        string keyAlternativePrize = "alternative_prize";
        int id = 1;
        while(true) {
            string section = type.ToString() + "_" + id;
            if(ini.IsSectionExists(section) == false) {
                break;
            }
            if(ini.IsKeyExists(section, keyChance) == false) {
                break;
            }
            if(ini.IsKeyExists(section, keyValue) == false) {
                break;
            }
            if(ini.IsKeyExists(section, keyAlternativePrize) == false) {
                break;
            }
            double chanceToDrop_slf = ini.ReadValue(section, keyChance, 0.0D);
            // Chances are written as percentages and stored as whole hundredths, rounded down. So
            // 12.5 becomes 1250, and 0.004 becomes 0, which stops the series below.
            int chanceToDrop = Mathf.FloorToInt((float) chanceToDrop_slf * 100f);
            int value = ini.ReadValue(section, keyValue, 0);
            int alternativePrize = ini.ReadValue(section, keyAlternativePrize, 0);
            if(chanceToDrop <= 0 || value < 0) {
                break;
            }
            // Fixed skins must name an id that the SkinsManager knows. Random skin types are not
            // checked against it.
            if(IsSkinRelatedItem(type) && !IsSkinValidationOK(type, value)) {
                break;
            }
            ItemInfo info = new ItemInfo(type, chanceToDrop, value, alternativePrize);
            items.Add(info);
            id++;
        }
        return items;
    }
    
    private bool IsSkinRelatedItem(ItemType type) {
        switch(type) {
            case ItemType.RANDOM_NORMAL_FOOT: 
            case ItemType.RANDOM_NORMAL_TRAIL:
            case ItemType.RANDOM_NORMAL_TORSO:
            case ItemType.RANDOM_NORMAL_HELMET:
            case ItemType.RANDOM_NORMAL_SET:
            
            case ItemType.RANDOM_ELITE_FOOT: 
            case ItemType.RANDOM_ELITE_TRAIL:
            case ItemType.RANDOM_ELITE_TORSO:
            case ItemType.RANDOM_ELITE_HELMET:
            case ItemType.RANDOM_ELITE_SET:
            
            case ItemType.CONST_FOOT: 
            case ItemType.CONST_TRAIL:
            case ItemType.CONST_TORSO:
            case ItemType.CONST_HELMET:
            case ItemType.CONST_SET:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only the CONST_ types look up their value as a skin id. Random types pass without a lookup.
    /// </summary>
    private bool IsSkinValidationOK(ItemType type, int value) {
        switch(type) {
            case ItemType.RANDOM_NORMAL_FOOT: 
            case ItemType.RANDOM_NORMAL_TRAIL:
            case ItemType.RANDOM_NORMAL_TORSO:
            case ItemType.RANDOM_NORMAL_HELMET:
            case ItemType.RANDOM_NORMAL_SET:
            case ItemType.RANDOM_ELITE_FOOT: 
            case ItemType.RANDOM_ELITE_TRAIL:
            case ItemType.RANDOM_ELITE_TORSO:
            case ItemType.RANDOM_ELITE_HELMET:
            case ItemType.RANDOM_ELITE_SET:
                return true;
            case ItemType.CONST_FOOT: 
                return skinsManager.IsFootExists(value);
            case ItemType.CONST_TRAIL:
                return skinsManager.IsTrailExists(value);
            case ItemType.CONST_TORSO:
                return skinsManager.IsTorsoExists(value);
            case ItemType.CONST_HELMET:
                return skinsManager.IsHelmetExists(value);
            case ItemType.CONST_SET:
                return skinsManager.IsSetExists(value);
            default:
                return false;
        }
    }
}
