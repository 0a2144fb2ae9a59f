using UnityEngine;

namespace Notifications
{
    /// <summary>
    /// Schedules the game's local reminders through Globals' notifications manager, one topic per
    /// chest slot or tournament event, so setting one again replaces it and removing it cancels it.
    /// </summary>
    public class LocalPushNotificationsController : MonoBehaviour
    {
        /// <summary>
        /// The jump reminder fires this long before its series ends (series over 600 s get one).
        /// </summary>
        private const int jumpReminderBeforeSeriesEnd = 300;

        public void SetChestReadyToOpenNotification(int seconds, int slotId)
        {
            SetNotification(ChestTopic(slotId), "NotificationOpenChest", "NotificationChestUnlocked", seconds);
        }

        public void RemoveChestReadyToOpenNotification(int slotId)
        {
            RemoveNotification(ChestTopic(slotId));
        }

        public void SetTournamentStartedNotification(int delay, int tournamentId)
        {
            SetNotification("tournament_started_" + tournamentId, "NotificationJump", "NotificationTournament", delay);
        }

        public void SetSeriesStartedReminerNotificationOnTournament(int delay, int tournamentId, int seriesId)
        {
            SetNotification("tournament_series_" + tournamentId + "_" + seriesId, "NotificationJump", "NotificationTournament", delay);
        }

        public void SetJumpReminderNotificationOnTournament(int delay, int tournamentId, int seriesId)
        {
            SetNotification(JumpReminderTopic(tournamentId, seriesId), "NotificationJump", "NotificationTournament", delay - jumpReminderBeforeSeriesEnd);
        }

        /// <summary>
        /// The round number is the series number the reminder was set for.
        /// </summary>
        public void RemoveJumpReminderNotificationOnTournament(int tournamentId, int roundId)
        {
            RemoveNotification(JumpReminderTopic(tournamentId, roundId));
        }

        public void SetTournamentRewardWhenFinished(int seconds, int tournamentId)
        {
            SetNotification(RewardTopic(tournamentId), "NotificationGetPrizes", "NotificationTournament", seconds);
        }

        public void RemoveTournamentRewardWhenFinished(int tournamentId)
        {
            RemoveNotification(RewardTopic(tournamentId));
        }

        private string ChestTopic(int slotId)
        {
            return "chest_" + slotId;
        }

        private string JumpReminderTopic(int tournamentId, int seriesId)
        {
            return "tournament_jump_" + tournamentId + "_" + seriesId;
        }

        private string RewardTopic(int tournamentId)
        {
            return "tournament_reward_" + tournamentId;
        }

        /// <summary>
        /// Replaces the topic's notification, with the texts of the in-game notification bar; a delay
        /// that is already over schedules nothing.
        /// </summary>
        private void SetNotification(string topic, string titleKey, string messageKey, int delay)
        {
            RemoveNotification(topic);
            if (delay > 0)
            {
                LanguageController language = Singleton<LanguageController>.instance;
                Singleton<Globals>.instance.notificationsManager.RegisterNotification(
                    new TopicDelayedNotification(language.GetLocalizedString(titleKey), language.GetLocalizedString(messageKey), delay, topic));
            }
        }

        private void RemoveNotification(string topic)
        {
            INotificationsManager notificationsManager = Singleton<Globals>.instance.notificationsManager;
            if (notificationsManager.IsTopicActive(topic))
            {
                notificationsManager.RemoveTopicNotifications(topic);
            }
        }
    }
}
