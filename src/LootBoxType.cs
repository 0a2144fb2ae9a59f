/// <summary>
/// Loot box tiers ranked from COMMON at 1 to LEGENDARY at 3.
/// </summary>
public enum LootBoxType {
	COMMON = 1,
	EPIC = 2,
	LEGENDARY = 3
}
