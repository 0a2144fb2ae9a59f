/*
 * Counts a displayed number down once per second in a coroutine. TimerMultiplayerData holds the
 * labels and the remaining time, and the coroutine decrements that time in place, so the object
 * returned to the caller tracks the live value. Each component runs one countdown at a time,
 * because starting a new one stops the previous coroutine. TimerMultiplayerFriends formats the
 * same countdown as a clock.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
	
public class TimerMultiplayerData{
	public Text textObject;
	public Text timerObject;
	public string prefix="";

	public float actualTime;
	public string suffix="";

	public TimerMultiplayerData(Text textObject, Text timerObject, string prefix, float startingTime, string suffix){
		this.textObject = textObject;
		this.timerObject = timerObject;
		this.prefix = prefix;
		this.actualTime = startingTime;
		this.suffix = suffix;
	}
}

public class TimerMultiplayer : MonoBehaviour {
	Coroutine coroutine;
	
	private float timeToWaitToUpdate = 1.0f;

	private IEnumerator UpdateTimer(TimerMultiplayerData data, float downTo)
	{
		data.textObject.text = data.prefix;
		// Starting at 2 with downTo 0, the timer shows 2, then 1, then leaves the loop at 0 and
		// shows 0 below.
		while(data.actualTime > downTo)
		{
			data.timerObject.text = formatTime(data.actualTime, data.suffix);
			yield return new WaitForSeconds(timeToWaitToUpdate);
			data.actualTime -= timeToWaitToUpdate;
		}
		// The last subtraction can overshoot downTo, for example 0.5 - 1 = -0.5, so the time is
		// pulled back to downTo before the final display.
		if(data.actualTime <= downTo) {
			data.actualTime = downTo;
		}
		data.timerObject.text = formatTime(data.actualTime, data.suffix);
	}

	protected virtual string formatTime(float time, string suffix) {
		// The cast truncates the value, so 2.9 seconds shows as "2".
		return ((int)(time)).ToString() + suffix;
	}

	public TimerMultiplayerData addTextToUpdate(Text textObject, Text timerObject, string prefix, float startingTime, string suffix, float downTo = 0f) {
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}
		TimerMultiplayerData newData = new TimerMultiplayerData (textObject,timerObject, prefix, startingTime, suffix);
		coroutine = StartCoroutine (UpdateTimer (newData, downTo));
		return newData;
	}

	public void stopTimer() {
		// Freezes the countdown, and the label keeps its last text.
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}
	}

}

public class TimerMultiplayerFriends : TimerMultiplayer
{
	/// <summary>
	/// 3725 seconds gives "1:02:05" and 125 gives "2:05". The suffix is appended only when under
	/// one minute is left, for example "45" plus the suffix.
	/// </summary>
	protected override string formatTime(float time, string suffix) {
		System.TimeSpan t = System.TimeSpan.FromSeconds(time);

		string result = string.Empty;
		if (t.Hours > 0)
			result = string.Format("{0}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
		else if (t.Minutes > 0)
			result = string.Format("{0}:{1:D2}", t.Minutes, t.Seconds);
		else result = string.Format("{0}", t.Seconds) + suffix; 

		return result;
	}
}
