/*
 * Static facade that hands game events to one analytics listener, which a factory builds in the
 * static constructor. Each public method passes its argument straight to the listener, except jump
 * reporting, which first reads and raises a per-player jump counter.
 */
using UnityEngine;

public class AnalyticsController
{
   public enum GameModeEvent
   {
      FacebookGameCreated,
      RankingGameButtonPressed,
      HotPhoneGameCreated,
      FastRankingGameCreated,
      FastRankingGameStarted,
      RankingOpened,
      FriendsRankingOpened,
      QuickGameStarted
   }

   public enum PlayerDevelopementEvent
   {
      SetsButtonPressed,
      SetBought,
      OutfitPartBought,
      PartButtonPressed,
      SkillBought,
      EquipmentBought
   }

   public enum JumpType
   {
      OneFinger,
      TwoFingers
   }


   /// <summary>
   /// Assigned once in the static constructor, which runs before the first static method call.
   /// </summary>
   private static IAnalyticsListener listener;
   /// <summary>
   /// Cap on reported jumps per player: with 20, jumps 1 to 20 are sent and every later jump is
   /// dropped.
   /// </summary>
   private const int jumpsToAnalytics = 20;

   static AnalyticsController()
   {
      listener = AnalyticsListenerFactory.Create();
   }

   public static void OnLevelUp(int characterLevel)
   {
      listener.OnLevelUp(characterLevel);
   }

   public static void OnHillUnlocked(int hillId)
   {
      listener.OnHillUnlocked(hillId);
   }

   public static void OnChestBought(LootBoxType boxType)
   {
      listener.OnChestBought(boxType);
   }

   public static void OnChestOpened(LootBoxType boxType)
   {
      listener.OnChestOpened(boxType);
   }

   public static void GameModeEvents(GameModeEvent eventType)
   {
      listener.GameModeEvents(eventType);
   }

   public static void PlayerDevelopementEvents(PlayerDevelopementEvent eventType)
   {
      listener.PlayerDevelopementEvents(eventType);
   }

   public static void PlayerJumpedEvent(JumpType jumpType)
   {
      // Without a UserPreferences object in the scene the count can't be read or raised, so
      // nothing is sent.
      var userPreferences = Object.FindObjectOfType<UserPreferences>();
      if (userPreferences == null)
         return;

      if (userPreferences.playerData.jumpsCompleted < jumpsToAnalytics)
      {
         Debug.Log("Sending Event: Wybicie");
         listener.PlayerJumpedEvent(jumpType);
         // No Save is called here; the raised count stays in playerData in memory.
         userPreferences.playerData.jumpsCompleted++;
      }
   }
}
