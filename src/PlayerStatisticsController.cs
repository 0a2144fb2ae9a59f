/*
 * Drives an on-screen statistics readout for the jumper. Start finds the JumperController and the
 * hill end, then waits one second. After that it refreshes the speed, distance and jump quality
 * texts every 0.1 s for as long as the coroutine runs. Speeds and quality use two decimals through
 * "F2".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatisticsController : MonoBehaviour {

    public Text speedXValue;
    public Text speedYValue;
    public Text speedValue;
    public Text distance;
    public Text jumpQuality;
    public JumperController jumperController;

    public Transform slopEnd;

    private string formatType = "F2";
   
    IEnumerator Start () {
        jumperController = FindObjectOfType<JumperController>();
        slopEnd = (FindObjectOfType<SkiHillEnd>()).transform;

        yield return new WaitForSeconds(1.0f);

        while (true){
            UpdateSpeedUI();
            UpdateJumpDistance();
            UpdateJumpQuality();
            yield return new WaitForSeconds(0.1f);
        }
        

    } 

    protected void UpdateSpeedUI()
    {

        Vector2 velocity = jumperController.getVelocity();
        // Overall speed is the vector length, so a velocity of (3, -4) shows 5.00, 3.00 and -4.00.
        speedValue.text = velocity.magnitude.ToString(formatType);
        speedXValue.text = velocity.x.ToString(formatType);
        speedYValue.text = velocity.y.ToString(formatType);
    }

    protected void UpdateJumpDistance()
    {
        // The distance uses the default ToString, so it is not limited to two decimals.
        distance.text = jumperController.jumpDistance.ToString();
    }

    protected void UpdateJumpQuality()
    {
        jumpQuality.text = jumperController.getJumpQuality().ToString(formatType);
    }

}
