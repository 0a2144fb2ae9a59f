/*
 * Counts down the time until a prize is ready, registered with GlobalTimer for TimeElapsed ticks
 * and unregistered on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineTournamentWaitForPrizeStateButton : MonoBehaviour, ITimeElapsed
{
    [Header("Components")]
    public Text leftTime;
    private double timer;

    public void SetupStateButton(int leftTime)
    {
        GlobalTimer.instance.RegisterTimer(this);
        this.timer = leftTime;

        // Example: 0 or a negative value shows 0 and unregisters at once; 1 or more keeps the
        // timer registered and counting.
        if (leftTime < 1)
        {
            GlobalTimer.instance.UnregisterTimer(this);
            this.timer = 0;
        }

        this.leftTime.text = StringFormater.FormatSecondsToCompleteTime((int)this.timer);
    }

    public void TimeElapsed(double timeElapsed)
    {
        this.timer -= timeElapsed;
        this.leftTime.text = StringFormater.FormatSecondsToCompleteTime((int)this.timer);
    }

    public void OnDestroy()
    {
        GlobalTimer.instance.UnregisterTimer(this);
    }
}
