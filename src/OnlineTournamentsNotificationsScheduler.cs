/*
 * Converts a tournament's series start and end times from server time into delays in seconds from
 * now and schedules local push reminders through the global localPushNotificationsController. The
 * first series sets the mode for all of them. If it lasts more than 600 seconds, each series gets
 * a start notification and a jump reminder timed at its end; otherwise only start notifications
 * are scheduled. The first series uses the tournament-started notification, and later ones use the
 * series-started reminder with their list index as series id. Delays for times already past come
 * out zero or negative.
 */
using System;
using System.Collections.Generic;

public class OnlineTournamentsNotificationsScheduler {

	public OnlineTournamentsNotificationsScheduler() {
	}

    public void ScheduleSeriesNotifications(int tournamentId, List<NetworkOnlineTournamentsSeriesTimes> seriesTimes) {
        if (seriesTimes == null || seriesTimes.Count == 0)
            return;

        // A 900-second first series takes the full path; one of exactly 600 seconds takes the fast
        // path. Later series' lengths are never checked.
        if (SeriesTime(seriesTimes[0]) > 600) {
            ScheduleFirstSeriesNotifications(tournamentId, 0, seriesTimes[0]);

            for (int i = 1; i < seriesTimes.Count; i++) 
                ScheduleSeriesNotifications(tournamentId, i, seriesTimes[i]);
        }
        else {
            ScheduleFastFirstSeriesNotifications(tournamentId, 0, seriesTimes[0]);

            for (int i = 1; i < seriesTimes.Count; i++) 
                ScheduleFastSeriesNotifications(tournamentId, i, seriesTimes[i]);
        }
    }

    private void ScheduleFirstSeriesNotifications(int tournamentId, int seriesId, NetworkOnlineTournamentsSeriesTimes seriesTime) {
        int seriesStartDelay = SeriesStartDelay(seriesTime);
        Singleton<Globals>.instance.localPushNotificationsController.SetTournamentStartedNotification(seriesStartDelay, tournamentId);
        // Despite its name, this is the plain number of seconds from now until the series' local
        // end, with nothing subtracted.
        int seriesEndDelay = SeriesEndDelayDecreased(seriesTime);
        Singleton<Globals>.instance.localPushNotificationsController.SetJumpReminderNotificationOnTournament(seriesEndDelay, tournamentId, seriesId);
    }

    private void ScheduleSeriesNotifications(int tournamentId, int seriesId, NetworkOnlineTournamentsSeriesTimes seriesTime) {
        int seriesStartDelay = SeriesStartDelay(seriesTime);
        int seriesEndDelay = SeriesEndDelayDecreased(seriesTime);
        Singleton<Globals>.instance.localPushNotificationsController.SetSeriesStartedReminerNotificationOnTournament(seriesStartDelay, tournamentId, seriesId);
        Singleton<Globals>.instance.localPushNotificationsController.SetJumpReminderNotificationOnTournament(seriesEndDelay, tournamentId, seriesId);
    }

    private void ScheduleFastFirstSeriesNotifications(int tournamentId, int seriesId, NetworkOnlineTournamentsSeriesTimes seriesTime) {
        int seriesStartDelay = SeriesStartDelay(seriesTime);
        Singleton<Globals>.instance.localPushNotificationsController.SetTournamentStartedNotification(seriesStartDelay, tournamentId);
    }

    private void ScheduleFastSeriesNotifications(int tournamentId, int seriesId, NetworkOnlineTournamentsSeriesTimes seriesTime) {
        int seriesStartDelay = SeriesStartDelay(seriesTime);
        Singleton<Globals>.instance.localPushNotificationsController.SetSeriesStartedReminerNotificationOnTournament(seriesStartDelay, tournamentId, seriesId);
    }

    private int SeriesTime(NetworkOnlineTournamentsSeriesTimes seriesTime) {
        DateTime seriesStartDateTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(seriesTime.startTime);
        DateTime seriesEndDateTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(seriesTime.endTime);
        // The cast truncates toward zero, so 600.9 seconds becomes 600 and does not pass the
        // greater-than-600 test.
        return (int)(seriesEndDateTime - seriesStartDateTime).TotalSeconds;
    }

    private int SeriesStartDelay(NetworkOnlineTournamentsSeriesTimes seriesTime) {
        DateTime seriesStartDateTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(seriesTime.startTime);
        // A start time 90.5 seconds in the future yields 90; a start 30 seconds ago yields -30.
        return (int)(seriesStartDateTime - DateTime.Now).TotalSeconds;
    }

    private int SeriesEndDelayDecreased(NetworkOnlineTournamentsSeriesTimes seriesTime) {
        DateTime seriesEndDateTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(seriesTime.endTime);
        return (int)(seriesEndDateTime - DateTime.Now).TotalSeconds;
    }
}
