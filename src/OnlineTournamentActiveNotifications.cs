/*
 * Keeps a list of tournament series time windows, persisted to a binary file, so callers can count
 * how many series are running at a given moment. The list is loaded in the constructor. Every
 * change made through RegisterTournamentActions or RemoveTournamentAction rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineTournamentActiveNotifications
{
	private List<TournamentActiveNotification> activeNotifications = new List<TournamentActiveNotification>();

	private const string file = "/tdan.dat";   

	public OnlineTournamentActiveNotifications()
	{
		LoadData();
	}
	
	public int ActiveNotifications(DateTime dateTime)
	{
		int counter = 0;
		foreach(TournamentActiveNotification x in activeNotifications)
		{
			if( x.IsActive (dateTime))
			{
				counter ++;
			}
		}
		return counter;
	}

	public void RegisterTournamentActions(int tournamentId, List<NetworkOnlineTournamentsSeriesTimes> seriesTimes)
	{
		// A tournament is registered only once. If any of its series is already stored, the new
		// series times are ignored.
		if(ContainTournamentNotification (tournamentId))
		{
			return;
		}

		for(int i = 0; i < seriesTimes.Count; i++)
		{
			NetworkOnlineTournamentsSeriesTimes times = seriesTimes[i];
			// Series times arrive in server time and are stored as local time, so
			// ActiveNotifications must also be given a local time.
			var startTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(times.startTime);
			var endTime = Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(times.endTime);

			// The series number is the position in seriesTimes, and RemoveTournamentAction later
			// matches against it.
			activeNotifications.Add(new TournamentActiveNotification(tournamentId, i, startTime, endTime));
		}
		SaveData ();
	}

	public void RemoveTournamentAction(int tournamentId,int series)
	{
		// Removes only the first entry that matches both tournament and series. The file is
		// rewritten only when something was actually removed.
		TournamentActiveNotification notifitaction = activeNotifications.Find(x => x.Tournament == tournamentId && x.Series == series);
		
		if(notifitaction != null)
		{
			activeNotifications.Remove (notifitaction);
			SaveData ();
		}

	}

	private bool ContainTournamentNotification(int tournamentId)
	{
		return activeNotifications.Find (x => x.Tournament == tournamentId) != null;
	}

	#region Save

	private void SaveData()
	{
		BinnaryFile.Save(file, activeNotifications);
	}
	
	private void LoadData()
	{
		if(BinnaryFile.Exists(file))
		{
			// The loaded list replaces the default empty one. Without the file, the list stays
			// empty.
			var loaded = BinnaryFile.Load<List<TournamentActiveNotification>>(file);
			activeNotifications = loaded;
		}

		Debug.Log ( "Loaded:"  );
		foreach(TournamentActiveNotification x in activeNotifications)
		{
			Debug.Log ( x.ToString()  );
		}

	}

	#endregion

	#region Classes

	[Serializable]
	private class TournamentActiveNotification
	{
		[SerializeField]
		private DateTime _start;
		
		[SerializeField]
		private DateTime _end;

		[SerializeField]
		private int _tournamentId;

		[SerializeField]
		private int _series;

		public TournamentActiveNotification(int tournamentId,int series, DateTime start, DateTime end)
		{
			_tournamentId = tournamentId;
			_series  = series;
			_start = start;
			_end = end;
		}

		public int Tournament
        {
			get{return _tournamentId;}
        }

		public int Series
        {
			get{return _series;}
        }

		public bool IsActive(DateTime time)
		{
			// Both bounds are exclusive, so a time exactly equal to the start or the end counts as
			// inactive.
			return time > _start && time < _end;
		}
		public bool IsExpired(DateTime time)
		{
			return time > _end;
		}

		public override string ToString ()
		{
			return string.Format ("Tournament: {0} Series: {1} Start: {2} End: {3}", Tournament, Series, _start, _end);
		}
	}
	#endregion

}
