/// <summary>
/// Result of opening one box: its type, the rolled item, and the grant flag and skin id from
/// awarding it.
/// </summary>
public class LootBoxOpenStatus {
    public readonly LootBoxType lootBoxType;
    public readonly ItemInfo item;
    public readonly bool? grantItem;
    public readonly int? skinId;

    public LootBoxOpenStatus(LootBoxType lootBoxType, ItemInfo item, bool? grantItem, int? skinId) {
        this.lootBoxType = lootBoxType;
        this.item = item;
        this.grantItem = grantItem;
        this.skinId = skinId;
    }
}
