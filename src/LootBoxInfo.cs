/*
 * Holds the loaded data for one loot box type and answers two questions from it: which item a roll
 * picks, and how long opening takes and what it costs, given how many boxes of that type the
 * player has opened before. Each Range row maps an interval of that opened count to a time and a
 * price. GetRange finds the matching row, and counts past every row fall back to the last row.
 */
using System.Collections.Generic;

public class Range {
    public readonly int min;
    public readonly int max;
    public readonly int timeToOpen;
    public readonly int moneyOpenPrice;

    public Range(int min, int max, int timeToOpen, int moneyOpenPrice) {
        this.min = min;
        this.max = max;
        this.timeToOpen = timeToOpen;
        this.moneyOpenPrice = moneyOpenPrice;
    }
}

public class LootBoxInfo {
    public readonly LootBoxType lootBoxType;
    public readonly int moneyBuyPrice;
    public readonly int moneyOpenPrice;
    public readonly List<ItemInfo> itemsInfo;
    public readonly List<Range> timeRanges;

    public LootBoxInfo(
        LootBoxType lootBoxType, 
        List<ItemInfo> itemsInfo, 
        int moneyBuyPrice,
        List<Range> timeRanges
    ) {
        this.lootBoxType = lootBoxType;
        this.itemsInfo = itemsInfo;
        this.moneyBuyPrice = moneyBuyPrice;
        this.timeRanges = timeRanges;
    }

    /// <summary>
    /// Walks the cumulative chances, which are in hundredths of a percent. With chances 6000, 3000
    /// and 1000, a value of 7500 passes 6000 and stops at 9000, which picks the second item. Values
    /// at or below 0 give the first item, and values of 10000 or more give the last.
    /// </summary>
    public ItemInfo GetRandomItemInLootBox(int value) {
        if(value <= 0) {
            return itemsInfo[0];
        }
        if(value >= 100* 100) {
            return itemsInfo[itemsInfo.Count-1];
        }
        int current = 0;
        for(int i = 0; i < itemsInfo.Count; i++) {
            current += itemsInfo[i].chanceToDrop;
            if(value <= current) {
                return itemsInfo[i];
            }
        }
        return null;
    }

    public double GetTimeToOpenBox(uint howManyOpenedBeforeSuccesfully){
        Range current = GetRange(howManyOpenedBeforeSuccesfully);
        if(current != null) {
            return current.timeToOpen;
        }
        return timeRanges[timeRanges.Count-1].timeToOpen;
    }

    public int GetMoneyOpenPrice(uint howManyOpenedBeforeSuccesfully){
        Range current = GetRange(howManyOpenedBeforeSuccesfully);
        if(current != null) {
            return current.moneyOpenPrice;
        }
        return timeRanges[timeRanges.Count-1].moneyOpenPrice;
    }

    private Range GetRange(uint howManyOpenedBeforeSuccesfully){
        for(int i = 0; i < timeRanges.Count; i++) {
            if(
                howManyOpenedBeforeSuccesfully >= timeRanges[i].min && 
                howManyOpenedBeforeSuccesfully <= timeRanges[i].max 
            ) {
                return timeRanges[i];
            }
        }
        return null;
    }
}
