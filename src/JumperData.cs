using UnityEngine;

/// <summary>
/// Serializable progress of one jumper: skills, equipment levels, experience and level.
/// </summary>
[System.Serializable]
public class JumperData{
    ////////////////
    // Purchasable
    public int trail;
    /////////////////

    /// <summary>
    ///
    /// Levels of charcater skills.
    /// 
    /// All their values ultimately sum-up to: characterLevel - 1, as the initial skill distribution is all set to 1.
    ///
    /// </summary>
	public int head = 1;
    public int torso = 1;
    public int foot = 1;
    public int difficultyLevel;

    public int jumpLevel;
    public int flightLevel;
    public int landingLevel;
    public int styleLevel;
    public int luckyWindLevel;
    public int negotiationsLevel;

    public int skiesLevel;
    public int goggleLevel;
    public int helmetLevel;
    public int glovesLevel;
    public int skiSuitLevel;
    public int bootsLevel;

    public int characterLevel = 1;
    public int currentExp;
    public int unusedPoints = 1;

    // Total distance the character has travelled.
    public float travelDistance = 0;

    /// <summary>
    /// Level up grants one skill point and resets difficulty and experience for the new level.
    /// </summary>
    public void unlockNextLevel()
    {
        characterLevel++;
        unusedPoints++;
        difficultyLevel = 0;
        currentExp = 0;

        // Log the level up.
        AnalyticsController.OnLevelUp(characterLevel);
    }

    // Returns in what range of levels the player is to play with other players.
    public int getPlayerLevelMultiplayer()
    {
        int playerTemp = 0;

        playerTemp += skiesLevel;
        playerTemp += goggleLevel;
        playerTemp += helmetLevel;
        playerTemp += glovesLevel;
        playerTemp += skiSuitLevel;
        playerTemp += bootsLevel;

        playerTemp += jumpLevel;
        playerTemp += flightLevel;
        playerTemp += landingLevel;
        playerTemp += styleLevel;
        playerTemp += luckyWindLevel;
        playerTemp += negotiationsLevel;
        return playerTemp;
    }
}
