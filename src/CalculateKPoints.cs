/*
 * Converts between a ski jump length and its points score, using a per-metre rate chosen from
 * bands of hill size and K point. getPointsPerMeter picks the hill-size band, then a band helper
 * maps the K point to a rate. getKPoints scores a length with that rate, and
 * getJumpLengthFromPoints inverts the same formula to get a length back from a score. Both
 * directions start from a base of 60 points at the K point, or 120 when K is above 170, and both
 * round to one decimal.
 */
using System;
using UnityEngine;

public class CalculateKPoints
{   
    /// <summary>
    /// Returns 0 when hillSize is below 20, or when the K point falls in no band of the chosen
    /// helper, so callers can receive a zero rate.
    /// </summary>
    static float getPointsPerMeter(int hillSize, int pointK)  {
        float calculatedP = 0;
        if(hillSize >= 20 && hillSize <= 49)
        {
            calculatedP = smallHill(pointK);
        }
        else if(hillSize >= 50 && hillSize <= 84)
        {
            calculatedP = mediumHill(pointK);
        }
        else if(hillSize >= 85 && hillSize <= 109)
        {
            calculatedP = normalHill(pointK);
        }
        else if(hillSize >= 110 && hillSize <= 184)
        {
            calculatedP = bigHill(pointK);
        }
        else if(hillSize >= 185)
        {
            calculatedP = mammothHill(pointK);
        }

        return calculatedP;
    }

    public static float getJumpLengthFromPoints(int hillSize, int pointK, float score) {
        float calculatedP = getPointsPerMeter(hillSize, pointK);
        float jumpLength = 0;
        float pointK_Element = 0;
        
        // This base must match the one in calcPointsPerMeter, or a score would not convert back to
        // the length it came from.
        if(pointK <= 170) {
            pointK_Element = 60;
        }
        else {
            pointK_Element = 120;
        }

        float overtimePoints = score - pointK_Element;
        // Inverse of the scoring formula: on a hill of size 120 with K100 (1.8 per metre), score
        // 87 gives 100 + 27/1.8 = 115.
        jumpLength = pointK + (overtimePoints/calculatedP);

        // With a zero rate the float division gives infinity or NaN rather than throwing, and that
        // value is what gets rounded and returned.
        return (float)Math.Round((double)jumpLength,1);
    }

    public static float getKPoints(int hillSize, int pointK, float jumpLength)
    {
        float points_per_meter = getPointsPerMeter(hillSize, pointK);
        return calcPointsPerMeter(points_per_meter, pointK, jumpLength);
    }

    /// <summary>
    /// Adds the base to the signed metres past K times the rate. For hill 120, K100 at 1.8 per
    /// metre, a 95 m jump gives 60 + (-5 × 1.8) = 51.
    /// </summary>
    static float calcPointsPerMeter(float pointsPerMeter, int pointK, float jumpLength)
    {
        float kElement = 0;

        if(pointK <= 170)
            kElement += 60;
        else
            kElement += 120;


        float overtimePoints = jumpLength - pointK;

        float calculatedP = kElement + overtimePoints*pointsPerMeter;
        calculatedP = (float)Math.Round((double)calculatedP, 1);

        return calculatedP;
    }

    /// <summary>
    /// Ranges are checked in order, so the first match wins. Any K outside 20 to 44 returns 0.
    /// </summary>
    static float smallHill(int pointK) {
        if(pointK >= 20 && pointK <= 25) {
            return 4.8f;
        }
        else if(pointK >= 26 && pointK <= 30) {
            return 4.4f;
        }
        else if(pointK >= 30 && pointK <= 34) {
            return 4.0f;
        }
        else if(pointK >= 35 && pointK <= 39) {
            return 3.6f;
        }
        else if(pointK >= 40 && pointK <= 44) {
            return 3.2f;
        }
        return 0;
    }

    static float mediumHill(int pointK)
    {
        if (pointK >= 45 && pointK <= 49)
        {
            return 3.2f;
        }
        else if (pointK >= 50 && pointK <= 59)
        {
            return 2.8f;
        }
        else if (pointK >= 60 && pointK <= 69)
        {
            return 2.4f;
        }
        else if (pointK >= 70 && pointK <= 74)
        {
            return 2.2f;
        }

        return 0;
    }

    static float normalHill(int pointK)
    {
        if (pointK >= 75 && pointK <= 79)
        {
            return 2.2f;
        }
        else if (pointK >= 80 && pointK <= 99)
        {
            return 2.0f;
        }

        return 0;
    }

    /// <summary>
    /// Every hill from 110 to 184 uses 1.8 per metre for K 70 to 169, whatever its exact size.
    /// </summary>
    static float bigHill(int pointK)
    {
        if (pointK >= 70 && pointK <= 169)
        {
            return 1.8f;
        }

        return 0;
    }

    static float mammothHill(int pointK)
    {
        if (pointK >= 170)
        {
            return 1.2f;
        }

        return 0;
    }
}
