using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Runs before scripts with the default execution order.
/// </summary>
[DefaultExecutionOrder(-180)]
public class GlobalTimer : Singleton<GlobalTimer>, INetworkReciver
{
	private string lastKnowServerTime = string.Empty;
	private string lastKnowClientTime = string.Empty;

	private double secondsElapsedInGame;

	private TimeSpan timeZone;

	private List<ITimeElapsed> timers = new List<ITimeElapsed>();

	private HttpRequest httpRequest;
	/// <summary>
	/// Blocks overlapping requests. It is cleared on any response, whether it succeeded or failed.
	/// </summary>
	private bool sendWebRequest;
	private bool updateTimers;

	private bool isStartAppPauseMethod = true;

	private const int minSecondsRequestDelay = 1;
	private const int maxSecondsRequestDelay = 5;

	private int currentSecondsRequestDelay = minSecondsRequestDelay;

	void Start()
	{
		SendRequestTime();	
	}

//	Web Request Logic
	private HttpRequest CreateRequest()
	{
		if (httpRequest == null)
		{
			httpRequest = new HttpRequest();
			httpRequest.sender = this;
			httpRequest.requestType = HttpRequestType.GetServerTime;
			httpRequest.data = string.Empty;
		}

		return httpRequest;
	}

	private void SendRequestTime()
	{
		if (sendWebRequest)
		{
			return;
		}
		
		sendWebRequest = true;
		HttpNetworkManager.instance.HttpRequest(CreateRequest());
	}

	public void OnMessageReceived(HttpResponse response)
	{
		sendWebRequest = false;

		bool hasErrors = false;
		NetworkServerTime serverTime = null;

		if (response.IsError() || string.IsNullOrEmpty(response.data))
		{
			hasErrors = true;
		}
		else
		{
			serverTime = JsonUtility.FromJson<NetworkServerTime>(response.data);
			if(serverTime == null)
			{
				hasErrors = true;
			}
			else if(string.IsNullOrEmpty(serverTime.server_time))
			{
				hasErrors = true;
			}
		}

		if (hasErrors)
		{
			// Cancels any pending retry so only one delayed request exists at a time.
			StopAllCoroutines();
			StartCoroutine(DelayedRequestTime(currentSecondsRequestDelay));
			// The delay grows after this retry is scheduled. Successive failures wait 1, 2, 3, 4,
			// 5, 5... seconds.
			currentSecondsRequestDelay = Mathf.Min(currentSecondsRequestDelay + 1, maxSecondsRequestDelay);
		}
		else
		{
			currentSecondsRequestDelay = minSecondsRequestDelay;

			// The first success sets the baseline and starts ticking. Later ones only correct the
			// drift.
			if(lastKnowServerTime == string.Empty)
			{
				SetNewTime(serverTime.server_time);
				updateTimers = true;
			}
			else
			{
				GetNewTimeFromServer(serverTime.server_time);
			}
		}
	}

	private IEnumerator DelayedRequestTime(int delayTimeSecodns)
	{
		yield return new WaitForSeconds(delayTimeSecodns);
		SendRequestTime();
	}

	private void GetNewTimeFromServer(string newTime)
	{
		// The last known server time plus the seconds counted in game is our estimate
		// of the current time. The difference to the new server time is our calculation
		// error, which is passed to the timers so they stay in sync.

		// Calculate the difference in the seconds how much lost our calculation.
		DateTime oldTime = DateTime.Parse(lastKnowServerTime).AddSeconds(secondsElapsedInGame);
		// Example: last server time 12:00:00 with 90 s counted gives an estimate of 12:01:30. A
		// new server time of 12:01:32 sends +2 s to the timers. The correction can be negative.
		DateTime newDateTime = DateTime.Parse(newTime);

		TimeSpan difference = newDateTime - oldTime;

		// Send difference time to timers
		UpdateTimeElapsed(difference.TotalSeconds);

		SetNewTime(newTime);
		// Reset because the baseline has moved to the new server time.
		secondsElapsedInGame = 0;
		updateTimers = true;
	}

	private void SetNewTime(string newTime)
	{
		lastKnowServerTime = newTime;
		lastKnowClientTime = DateTime.Now.ToString();
		CalculateTimeZone(lastKnowServerTime, lastKnowClientTime);
	}

	// This method is for conertin Server time to our time zone
	private void CalculateTimeZone(string serverTime, string clientTime)
	{
		DateTime server = DateTime.Parse(serverTime);
		DateTime client = DateTime.Parse(clientTime);

		// This is the client clock minus the server clock, so it also includes any clock skew, not
		// only the zone.
		timeZone = client - server;
	}

	public TimeSpan GetTimeZone()
	{
		return timeZone;
	}

	public DateTime ConvertServerTimeToLocalTime(string serverTime)
	{
		DateTime serverDateTime = DateTime.Parse(serverTime);
		DateTime localDateTime = serverDateTime.Add(GetTimeZone());

		// Round to the nearest minute
		if(localDateTime.Second >= 30)
		{
			// 10:15:42 becomes 10:16:00, and 10:15:12 becomes 10:15:00.
			localDateTime = localDateTime.AddSeconds(60 - localDateTime.Second);
		}
		else
		{
			localDateTime = localDateTime.Subtract(new TimeSpan(0, 0, localDateTime.Second));
		}
		return localDateTime;
	}

	public bool RegisterTimer(ITimeElapsed timer)
	{
		for(int i = 0; i < timers.Count; i++)
		{
			// Null entries are skipped and never count as a duplicate.
			if(timers[i] == null) { continue; }

			// Check if timer with same object already exists
			// already registered, dont do anything
			if(ReferenceEquals(timers[i], timer))
			{
				return false;
			}
		}

		// If not exists, add it
		timers.Add(timer);
		return true;
	}

	public bool UnregisterTimer(ITimeElapsed timer)
	{
		// Walks backwards so RemoveAt does not skip entries. Nulls above the match are purged on
		// the way, and nulls below it stay.
		for(int i = timers.Count - 1; i >= 0; i--)
		{
			// null timer exists, remove it
			if(timers[i] == null)
			{
				timers.RemoveAt(i);
			}
			// find timer reference, remove it
			else if(ReferenceEquals(timers[i], timer))
			{
				timers.RemoveAt(i);
				return true;
			}
		}

		return false;
	}

	private void UpdateTimeElapsed(double seconds)
	{ 
		for(int i = 0; i < timers.Count; i++)
		{
			if(timers[i] == null) { continue; }
			timers[i].TimeElapsed(seconds);
		}
	}

	private void Update()
	{ 
		if(updateTimers)
		{
			// Unscaled, so timers keep running when Time.timeScale is 0.
			float secondsElapsed = Time.unscaledDeltaTime;
			UpdateTimeElapsed(secondsElapsed);
			secondsElapsedInGame += secondsElapsed;
		}
	}

	private void OnApplicationPause(bool isPause)
	{
		// Must skip on Start, OnApplicationPause triggers on start
		if(isStartAppPauseMethod)
		{
			isStartAppPauseMethod = false;
			return;
		}

		// Ticking stops while paused. The server correction on resume then adds the paused time to
		// the timers.
		if(isPause)
		{
			// Stop updating timers and stop time elapsed
			updateTimers = false;
		}
		else
		{
			// Stop all current ongoing requests and
			// send new one if necessery
			StopAllCoroutines();
			// Does nothing while a request is still in flight, because sendWebRequest stays set
			// until a response arrives.
			SendRequestTime();
		}
	}
}
