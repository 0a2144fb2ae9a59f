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
            SetNotification(ChestTopic(slotId), "Chest ready", "Your chest is ready to open!", seconds);
        }

        public void RemoveChestReadyToOpenNotification(int slotId)
        {
            RemoveNotification(ChestTopic(slotId));
        }

        public void SetTournamentStartedNotification(int delay, int tournamentId)
        {
            SetNotification("tournament_started_" + tournamentId, "Tournament started", "Your online tournament has started. Time to jump!", delay);
        }

        public void SetSeriesStartedReminerNotificationOnTournament(int delay, int tournamentId, int seriesId)
        {
            SetNotification("tournament_series_" + tournamentId + "_" + seriesId, "New series", "A new series of your online tournament has started!", delay);
        }

        public void SetJumpReminderNotificationOnTournament(int delay, int tournamentId, int seriesId)
        {
            SetNotification(JumpReminderTopic(tournamentId, seriesId), "Last chance", "The series ends soon. Make your jump!", delay - jumpReminderBeforeSeriesEnd);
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
            SetNotification(RewardTopic(tournamentId), "Tournament finished", "Your online tournament is over. Collect your reward!", seconds);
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
        /// Replaces the topic's notification; a delay that is already over schedules nothing.
        /// </summary>
        private void SetNotification(string topic, string title, string message, int delay)
        {
            RemoveNotification(topic);
            if (delay > 0)
            {
                Singleton<Globals>.instance.notificationsManager.RegisterNotification(new TopicDelayedNotification(title, message, delay, topic));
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
