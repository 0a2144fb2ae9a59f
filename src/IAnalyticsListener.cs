/// <summary>
/// Callbacks an analytics sink implements for level-ups, hill unlocks, chest purchases and
/// openings, and jumps, using AnalyticsController event enums.
/// </summary>
public interface IAnalyticsListener {
	void OnLevelUp (int characterLevel);
	void OnHillUnlocked (int hillId);
	void OnChestBought (LootBoxType boxType);
	void OnChestOpened (LootBoxType boxType);
	void GameModeEvents (AnalyticsController.GameModeEvent eventType);
	void PlayerDevelopementEvents (AnalyticsController.PlayerDevelopementEvent eventType);
	void PlayerJumpedEvent (AnalyticsController.JumpType jumpType);
}
