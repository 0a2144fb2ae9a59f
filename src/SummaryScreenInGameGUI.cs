/*
 * Holds the score list and round settings for a summary leaderboard and positions a looping
 * vertical scroll list so the named player's row is in view. Awake must run first, since it finds
 * the scroll view, the layout group and the localized distance suffix. AddBars stores the data,
 * resets the scroll when the row count changes, sets how many cells the list has and scrolls to
 * the player; the Get methods then expose the stored values and avatar sprites loaded once and
 * cached by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryScreenInGameGUI : MonoBehaviour
{
    // references 
    private LoopVerticalScrollRect  scroll;
    private VerticalLayoutGroup     group;
    private LanguageController      lang;

    private string                  unitType;
    
    // data 
    private List<PlayerScore>       players     = new List<PlayerScore>();
    private int                     maxWiningPosition;
    private RoundType               roundType;
    private GameType                gameType;
    private string                  playerName  = string.Empty;

    // data audit
    private const                   int elementsInView = 2;
    private Dictionary<string, Sprite>  headSprites  = new Dictionary<string, Sprite>();
   
    private void Awake()
    {
        group = transform.FindDeepChild("SeriesSummary").FindDeepChild("Content").GetComponent<VerticalLayoutGroup>();
        lang  = FindObjectOfType<LanguageController>();

        unitType = lang.GetLocalizedStringWithNewLineCharacters("DistanceSuffix");

        scroll = transform.FindDeepChild("ViewPort").GetComponent<LoopVerticalScrollRect>();
    }

    public void ClearAll()
    {
    }

    public void AddBars(List<PlayerScore> players, string playerName, int maxWiningPosition, RoundType roundType, GameType gameType, int position)
    {
        if (players == null) 
        {
            return;
        }

        // The reset stops inertia and jumps to the top only when the number of rows changes; a
        // refresh with the same count keeps the old offset until the refill below.
        if (this.players == null)
        {
            scroll.StopMovement();
            scroll.verticalNormalizedPosition = 0; 
            scroll.StopAllCoroutines();
        } 
        else if (this.players.Count != players.Count)
        {
            scroll.StopMovement();
            scroll.verticalNormalizedPosition = 0; 
            scroll.StopAllCoroutines();
        }

        this.players            = players;
        this.playerName         = playerName;
        this.maxWiningPosition  = maxWiningPosition;
        this.roundType          = roundType;
        this.gameType           = gameType;

        // The cell count must be set before either refill call so the scroll builds the right
        // number of rows.
        scroll.totalCount = players.Count;

        ScrollToPosition(players, playerName);
    }

    private void ScrollToPosition(List<PlayerScore> players, string playerName) 
    {   
        int offsetPosition = GetOffsetPosition(players, playerName);

        RectTransform rt = group.GetComponent<RectTransform>();

        Debug.Log("SCROLLVIEW -> position=" + offsetPosition);

        // With 100 players the end branch is taken for index 97 or later (97 >= 100 - 1 - 2); with
        // three or fewer players even index 0 takes it.
        if (offsetPosition >= players.Count - 1 - elementsInView)
        {
            Debug.Log("SCROLLVIEW -> RefillCellsFromEnd(0)");
            scroll.RefillCellsFromEnd(0);
            rt.anchoredPosition = rt.anchoredPosition + new Vector2(0, (group.padding.bottom + group.padding.top));
            return;
        }

        // Index 40 refills from cell 38, leaving two rows above the player; indexes 0 and 1 both
        // start at cell 0.
        int positionTrim = Mathf.Max(0, offsetPosition - elementsInView);

        Debug.Log("SCROLLVIEW  -> RefillCells(" + positionTrim + ")");

        scroll.RefillCells(positionTrim);
    }

    /// <summary>
    /// Returns the first index whose name matches, or 0 when none does or the list is empty, so an
    /// unknown player scrolls to the top.
    /// </summary>
    private int GetOffsetPosition(List<PlayerScore> players, string playerName)
    {
        int pos = 0;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playerName == playerName)
            {
                pos = i;
                break;
            }
        }

        return pos;
    }

    /// <summary>
    /// Resets the scroll on disable so the next time it is shown it starts at the top with no
    /// leftover motion.
    /// </summary>
    private void OnDisable()
    {
        scroll.StopMovement();
        scroll.verticalNormalizedPosition = 0;
        scroll.StopAllCoroutines();
    }

    public List<PlayerScore> GetAllPlayerScore()
    {
        return players;
    }

    public PlayerScore GetPlayerScore(int index)
    {
        // Out-of-range indexes return null rather than throwing, so callers must handle a missing
        // row.
        if (index < 0 || index >= players.Count)
        {
            return null;
        }

        return players[index];
    }

    public string GetPlayerName()
    {
        return playerName;
    }

    public int GetMaxWiningPosition()
    {
        return maxWiningPosition;
    }

    public RoundType GetRoundType()
    {
        return roundType;
    }

    public GameType GetGameType()
    {
        return gameType;
    }

    public string GetUnitType()
    {
        return unitType;
    }

    public Sprite GetPlayerHead(string avatar)
    {
        // Each avatar is loaded from Resources at most once; a name with no sprite stores null,
        // which is then returned from the cache without a second load.
        if (headSprites.ContainsKey(avatar)) 
        {
            return headSprites[avatar];
        }

        Sprite helmetSprite = Resources.Load<Sprite>("SkinsMenu/" + avatar);
        headSprites.Add(avatar, helmetSprite);

        return helmetSprite;
    }
}
