/*
 * Stores per-hill progress as a serializable list of levels keyed by hill id and found by linear
 * search. A best ranking position of int.MaxValue means no result yet, and lower positions are
 * better. Merging and updating only ever improve a level: the position keeps its minimum and the
 * unlock flag never goes back to false.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnlockedLevels
{
    [System.Serializable]
    public class Level
    {
        public bool unlockedNextLevel;
        public string hillId = string.Empty;
        public int bestRankingPosition = int.MaxValue;

        public Level(string hillId)
        {
            this.hillId = hillId;
        }
    }

    [SerializeField]
    private List<Level> levels = new List<Level>();

    private Level FindLevel(string hillId)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (hillId == levels[i].hillId)
            {
                return levels[i];
            }
        }

        return null;
    }

    public void AddLevel(Level inputLevel)
    {
        Level foundLevel = FindLevel(inputLevel.hillId);
        if (foundLevel == null)
        {
            levels.Add(inputLevel);
        }
        else
        {
            if (inputLevel.unlockedNextLevel == true)
            {
                foundLevel.unlockedNextLevel = true;
            }
            if (inputLevel.bestRankingPosition < foundLevel.bestRankingPosition)
            {
                foundLevel.bestRankingPosition = inputLevel.bestRankingPosition;
            }
        }
    }

    /// <summary>
    /// A hill with no level yet gets one created before the update.
    /// </summary>
    public void SetBestRankingPosition(string hillId, int rankingPosition)
    {
        Level level = FindLevel(hillId);

        if (level == null)
        {
            level = new Level(hillId);
            levels.Add(level);
        }

        level.bestRankingPosition = Mathf.Min(level.bestRankingPosition, rankingPosition);
        // Reaching position 30 or better unlocks the next hill once. For example, a best of 45
        // improved to 28 unlocks it, while a later 10 only lowers the best and does not count
        // another unlock.
        if (level.unlockedNextLevel == false && level.bestRankingPosition <= 30)
        {
            level.unlockedNextLevel = true;

            UserPreferences up = GameObject.Find("Utilities").GetComponent<UserPreferences>();
            up.playerData.levelsUnlocked++;

            // We need to set this, so that an animation would be made for opening a new hill.
            up.playerData.animateNewLevelUnlock = true;

            #region Analytic
            // We are logging a new event, that the hill has been unlocked.
            AnalyticsController.OnHillUnlocked(up.playerData.levelsUnlocked);
            #endregion
        }
    }

    public int GetBestRankingPosition(string hillId)
    {
        Level level = FindLevel(hillId);
        if (level != null)
        {
            return level.bestRankingPosition;
        }

        return int.MaxValue;
    }

    /// <summary>
    /// Returns the internal list itself, so changes made by callers alter this object's state.
    /// </summary>
    public List<Level> GetLevelsList()
    {
        return levels;
    }
}
