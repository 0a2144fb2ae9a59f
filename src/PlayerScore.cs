/*
 * Serializable score records with a name, scores, two distances, avatar, equipment IDs and gender.
 * BotScore adds zone and judges info for bots.
 */
using UnityEngine;

[System.Serializable]
public class PlayerScore
{
    public int unique_id;
    public string playerName;

    public float score;
    public int position;
    public int generalScore;

    public float dist1;
    public float dist2;

    public string avatar;

    public int skisID;
    public int helmetID;
    public int suitID;
    public Globals.GENDER gender;

    /// <summary>
    /// The constructor never sets unique_id or position, so both stay 0 unless assigned later. A
    /// gender of 0 is the enum's zero value.
    /// </summary>
    public PlayerScore(string name, string avatar = null, float dist1 = 0f,  
        float dist2 = 0f, float score = 0f, int generalScore = 0, int skisID = 0, int helmetID = 0, int suitID = 0, Globals.GENDER gender = 0)
    {
        playerName = name;
        this.score = score;
        this.avatar = avatar;
        this.dist1 = dist1;
        this.dist2 = dist2;
        this.generalScore = generalScore;
        this.gender = gender;
        this.skisID = skisID;
        this.helmetID = helmetID;
        this.suitID = suitID;
    }
}

[System.Serializable]
public class BotScore : PlayerScore
{
    public ZoneInfo zone;
    public JudgesInfo judges;

    /// <summary>
    /// Bots get an explicit id. Their distances, scores and equipment IDs keep the base defaults of
    /// zero.
    /// </summary>
    public BotScore(int id, string name, string avatar, ZoneInfo zone, JudgesInfo judges) : base(name,avatar) {
        unique_id = id;
        this.zone = zone;
        this.judges = judges;
    }
}
