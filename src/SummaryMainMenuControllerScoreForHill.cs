/*
 * Plain data: one user's name, score and placing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryMainMenuControllerScoreForHill
{
    public float    score;
    public int      position;
    public string   userName = string.Empty;
}
