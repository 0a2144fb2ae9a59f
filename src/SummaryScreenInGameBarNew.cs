/*
 * Renders one row of the in-game summary list: the scroll view calls ScrollCellIndex with a row
 * index, the row pulls that player's score and the round settings from the scene's
 * SummaryScreenInGameGUI, and InitBarObject fills the row. Awake caches every child widget once by
 * name. Each fill first clears all visuals through ResetState and then runs four steps in a fixed
 * order: classify the bar, write its texts, pick its background and text tint, and set its medal.
 * Distances equal to -1 or -2 are shown as markers instead of numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryScreenInGameBarNew : MonoBehaviour, ILoopScrollRect
{
    private Transform backgroundImageFirst;
    private Transform backgroundImageSecond;
    private Transform backgroundImageGeneral;
    private Transform backgroundImageDisqualification;

    private Image barNoQualifyImage;
    private Image medal;
    private Image head;

    private Text position;
    private Text playerName;
    private Text second;
    private Text first;
    private Text value;

    private LanguageController languageController;
    /// <summary>
    /// Distance values that are displayed as text rather than as numbers: GetSpecialFloatValue
    /// turns -1 into "-" and -2 into the localized no-jump string.
    /// </summary>
    float[] specialFloatValue = { -1, -2 };

    public SummaryScreenInGameBarNew()
    {

    }

    /// <summary>
    /// Every lookup is by child name under this object, so renaming a child in the prefab breaks
    /// the matching lookup here. Background variants are searched only under "BackgroundImage".
    /// </summary>
    private void Awake()
    {
        Transform firstObj = transform.FindDeepChild("BackgroundImage");

        backgroundImageFirst = firstObj.FindDeepChild("1st");
        backgroundImageSecond = firstObj.FindDeepChild("2nd");
        backgroundImageGeneral = firstObj.FindDeepChild("general");
        backgroundImageDisqualification = firstObj.FindDeepChild("disqualification");

        medal = transform.FindDeepChild("MedalImage").GetComponent<Image>();
        head = transform.FindDeepChild("Head").GetComponent<Image>();
        position = transform.FindDeepChild("Position_Text").GetComponent<Text>();
        playerName = transform.FindDeepChild("PlayerName_Text").GetComponent<Text>();
        second = transform.FindDeepChild("2nd_Text").GetComponent<Text>();
        first = transform.FindDeepChild("1st_Text").GetComponent<Text>();
        value = transform.FindDeepChild("Value_Text").GetComponent<Text>();
        barNoQualifyImage = transform.FindDeepChild("Bar_no_qualify_Image").GetComponent<Image>();


        languageController = LanguageController.instance;
    }

    public void ScrollCellContent(object obj)
    {
    }

    public void ScrollCellReturn()
    {
    }

    /// <summary>
    /// Scroll callback for a row index. The GUI is located in the scene on every call. If there is
    /// no GUI or no score for the index, the row keeps whatever it showed before, because the reset
    /// happens only inside InitBarObject.
    /// </summary>
    public void ScrollCellIndex(int idx)
    {
        SummaryScreenInGameGUI summaryScreenInGameGUI = GameObject.FindObjectOfType<SummaryScreenInGameGUI>();

        if (summaryScreenInGameGUI != null)
        {
            PlayerScore player = summaryScreenInGameGUI.GetPlayerScore(idx);

            if (player != null)
            {
                string playerName = summaryScreenInGameGUI.GetPlayerName();

                int maxWiningPosition = summaryScreenInGameGUI.GetMaxWiningPosition();
                RoundType roundType = summaryScreenInGameGUI.GetRoundType();
                GameType gameType = summaryScreenInGameGUI.GetGameType();
                string unitType = summaryScreenInGameGUI.GetUnitType();
                Sprite head = summaryScreenInGameGUI.GetPlayerHead(player.avatar);

                InitBarObject(player, playerName, maxWiningPosition, roundType, gameType, unitType, head);
            }
        }

    }

    /// <summary>
    /// Order matters: ResetState must run first so that only the variant chosen here is visible and
    /// no text or medal remains from an earlier index. The classification also has to exist before
    /// the colors are applied.
    /// </summary>
    private void InitBarObject(PlayerScore player, string playerName, int maxWiningPosition, RoundType roundType, GameType gameType, string unitType, Sprite headSprite)
    {
        ResetState();
        SummaryBarType barType = GetBarType(player, playerName, maxWiningPosition, roundType, gameType);
        SetDataForBar(player, roundType, unitType);
        SetColorsForBarType(barType, roundType);
        SetMedalForBar(player, roundType);
        head.sprite = headSprite;
    }

    /// <summary>
    /// Deactivates every background variant, makes the medal fully transparent (alpha 0), resets
    /// the text tint to white, empties all texts and hides the no-qualify overlay.
    /// SetColorsForBarType and SetMedalForBar then turn back on only what applies.
    /// </summary>
    private void ResetState()
    {
        HideGameObjectsChilds(backgroundImageFirst);
        HideGameObjectsChilds(backgroundImageSecond);
        HideGameObjectsChilds(backgroundImageGeneral);
        HideGameObjectsChilds(backgroundImageDisqualification);

        medal.color = new Color(255f, 255f, 255f, 0);

        SetColorForTexts(Color.white);

        position.text = string.Empty;
        playerName.text = string.Empty;
        second.text = string.Empty;
        first.text = string.Empty;
        value.text = string.Empty;

        barNoQualifyImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deactivates only the direct children of tr. Grandchildren keep their own active flag but are
    /// hidden through their parent.
    /// </summary>
    private void HideGameObjectsChilds(Transform tr)
    {
        for (int i = tr.childCount - 1; i >= 0; i--)
        {
            tr.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Qualification is position &lt;= maxWiningPosition, and the local player is matched by exact
    /// name equality. For example, with maxWiningPosition 30 a player at position 31 whose name
    /// matches becomes PLAYERLOOSE. Both branches assign a value, so NONE is never returned.
    /// </summary>
    private SummaryBarType GetBarType(PlayerScore player, string playerName, int maxWiningPosition, RoundType round, GameType gameType)
    {
        SummaryBarType barType = SummaryBarType.NONE;

        if (player.position <= maxWiningPosition)
        {
            if (player.playerName == playerName)
            {
                barType = SummaryBarType.PLAYER;
            }
            else
            {
                barType = SummaryBarType.NORMAL;
            }
        }
        else
        {
            if (player.playerName == playerName)
            {
                barType = SummaryBarType.PLAYERLOOSE;
            }
            else
            {
                barType = SummaryBarType.LOOSE;
            }
        }
        return barType;
    }

    /// <summary>
    /// Distances are rounded to the nearest half unit. For example, dist1 = 123.26 gives 246.52,
    /// which rounds to 247, which halves to 123.5 and displays as "123.5" plus unitType. With
    /// AwayFromZero, 123.25 also becomes 123.5.
    /// </summary>
    private void SetDataForBar(PlayerScore player, RoundType roundType, string unitType)
    {
        SetPosition(player);
        playerName.text = player.playerName;

        string dist1;
        float dist1_rounded = (float)System.Math.Round((double)(player.dist1 * 2), System.MidpointRounding.AwayFromZero) / 2;
        dist1 = dist1_rounded.ToString("F1") + unitType;
        string dist2 = ((float)System.Math.Round((double)(player.dist2 * 2), System.MidpointRounding.AwayFromZero) / 2).ToString("F1") + unitType;

        // Single-jump rounds use only the "first" column, which shows dist1. Other rounds put
        // dist1 in "second" and dist2 in "first".
        if (roundType == RoundType.SERIES1 || roundType == RoundType.ELIMINATIONS)
        {
            second.text = string.Empty;

            if (IsSpecialFloatValue(player.dist1))
            {
                first.text = GetSpecialFloatValue(player.dist1);
            }
            else
            {
                first.text = dist1;
            }


        }
        else
        {
            if (IsSpecialFloatValue(player.dist1))
            {
                second.text = GetSpecialFloatValue(player.dist1);
            }
            else
            {
                second.text = dist1;
            }

            if (IsSpecialFloatValue(player.dist2))
            {
                first.text = GetSpecialFloatValue(player.dist2);
            }
            else
            {
                first.text = dist2;
            }
        }

        // A score of -1 or lower shows as "-". Anything else is shown with one decimal place.
        if (player.score <= -1f)
        {
            value.text = "-";
        }
        else
        {
            value.text = player.score.ToString("F1");
        }

        // Global data overrides everything above: the distance columns are emptied and the score
        // uses its default ToString, so here a negative score is shown as a number, not "-".
        if (roundType == RoundType.SHOW_GLOBAL_DATA)
        {
            first.text = string.Empty;
            second.text = string.Empty;
            value.text = player.score.ToString();
        }
    }

    /// <summary>
    /// The position becomes the no-jump string only when both dist1 and dist2 are -2. If only dist1
    /// is -2, the numeric position is shown. A dist1 of -1 shows "-".
    /// </summary>
    private void SetPosition(PlayerScore player)
    {
        if (player.dist1 == -2f || Mathf.Approximately(player.dist1, -2f))
        {
            if (player.dist2 == -2f || Mathf.Approximately(player.dist2, -2f))
            {
                position.text = languageController.GetStringWithSpaces("OnlineTournamentNoJumpInSeries");
                return;
            }
        }

        if (Mathf.Approximately(player.dist1, -1f))
        {
            position.text = "-";
        }
        else
        {
            position.text = player.position.ToString();
        }
    }

    /// <summary>
    /// Exact equality is checked before Mathf.Approximately, so that a value of exactly -1 or -2
    /// matches even where the tolerance check would not.
    /// </summary>
    private bool IsSpecialFloatValue(float value)
    {
        for (int i = 0; i < specialFloatValue.Length; i++)
        {
            if (specialFloatValue[i] == value || Mathf.Approximately(specialFloatValue[i], value))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns an empty string for any value that is not -1 or -2. Callers reach this only after
    /// IsSpecialFloatValue has returned true.
    /// </summary>
    private string GetSpecialFloatValue(float value)
    {
        if (value == -1 || Mathf.Approximately(value, -1))
            return "-";
        if (value == -2 || Mathf.Approximately(value, -2))
            return languageController.GetStringWithSpaces("OnlineTournamentNoJumpInSeries");
        return string.Empty;
    }

    /// <summary>
    /// The round type selects the background group (first, second or general) and the bar type
    /// selects the child inside it. Only LOOSE in SERIES1/ELIMINATIONS also changes the text tint.
    /// For any other round type no background child is activated, so every variant stays hidden
    /// after ResetState.
    /// </summary>
    private void SetColorsForBarType(SummaryBarType barType, RoundType round)
    {
        if (round == RoundType.SERIES1 || round == RoundType.ELIMINATIONS)
        {
            switch (barType)
            {
                case SummaryBarType.LOOSE:
                    backgroundImageFirst.FindDeepChild("enemy_no_qualify").gameObject.SetActive(true);
                    SetColorForTexts(new Color32(177, 210, 221, 255));
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
                case SummaryBarType.NORMAL:
                    backgroundImageFirst.FindDeepChild("enemy_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYER:
                    backgroundImageFirst.FindDeepChild("player_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYERLOOSE:
                    backgroundImageFirst.FindDeepChild("player_no_qualify").gameObject.SetActive(true);
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
            }
        }

        if (round == RoundType.SERIES2)
        {
            switch (barType)
            {
                case SummaryBarType.LOOSE:
                    backgroundImageSecond.FindDeepChild("enemy_no_qualify").gameObject.SetActive(true);
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
                case SummaryBarType.NORMAL:
                    backgroundImageSecond.FindDeepChild("enemy_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYER:
                    backgroundImageSecond.FindDeepChild("player_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYERLOOSE:
                    backgroundImageSecond.FindDeepChild("player_no_qualify").gameObject.SetActive(true);
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
            }
        }

        if (round == RoundType.SHOW_GLOBAL_DATA)
        {
            switch (barType)
            {
                case SummaryBarType.LOOSE:
                    backgroundImageGeneral.FindDeepChild("enemy_no_qualify").gameObject.SetActive(true);
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
                case SummaryBarType.NORMAL:
                    backgroundImageGeneral.FindDeepChild("enemy_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYER:
                    backgroundImageGeneral.FindDeepChild("player_qualify").gameObject.SetActive(true);
                    break;
                case SummaryBarType.PLAYERLOOSE:
                    backgroundImageGeneral.FindDeepChild("player_no_qualify").gameObject.SetActive(true);
                    barNoQualifyImage.gameObject.SetActive(true);
                    break;
            }
        }
    }

    private void SetColorForTexts(Color color)
    {
        position.color = color;
        playerName.color = color;
        second.color = color;
        first.color = color;
        value.color = color;
    }

    /// <summary>
    /// Only SERIES2 awards medals, and only to positions 1 to 3. In every other case the medal
    /// stays transparent from ResetState. The sprites are loaded from Resources each time the row
    /// is filled.
    /// </summary>
    private void SetMedalForBar(PlayerScore player, RoundType roundType)
    {
        if (roundType == RoundType.SERIES2)
        {
            switch (player.position)
            {
                case 1:
                    medal.sprite = Resources.Load<Sprite>("SummarySeries/gold_medal_series");
                    medal.color = new Color(255f, 255f, 255f, 255f);
                    break;
                case 2:
                    medal.sprite = Resources.Load<Sprite>("SummarySeries/silver_medal_series");
                    medal.color = new Color(255f, 255f, 255f, 255f);
                    break;
                case 3:
                    medal.sprite = Resources.Load<Sprite>("SummarySeries/bronze_medal_series");
                    medal.color = new Color(255f, 255f, 255f, 255f);
                    break;
            }
        }
    }
}
