/*
 * Builds and animates the results table shown after a round, then wires its buttons to the next
 * step of the game flow. Start runs Clear, which destroys the old rows and then starts
 * GenerateObjects; that creates one row per player and lets the ContentSizeFitter size the list
 * once before its height is frozen. Show is the entry point: it calls Summarize, which starts the
 * Fill coroutine to write positions, names, distances, scores, avatars, medals and colours into
 * the rows. Show also sets the titles and the Proceed, BackToMenu and Retry listeners by round
 * type, game mode and whether the player qualified. Fill, the two scroll coroutines and the button
 * handlers share the coroutine, podium, scroll and group fields, and the tournament handlers
 * update and save tour data before leaving the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayersOrder : MonoBehaviour
{
    private ScrollRect scroll;
    /// <summary>
    /// Reused buffer for FocusScroll. It keeps the content's current x and receives each frame's
    /// interpolated y, so only the vertical offset changes.
    /// </summary>
    private Vector2 scrollPosition = new Vector2();
    public string plyr;
    /// <summary>
    /// Written only through SetPosition while Fill walks the rows, and returned by Summarize.
    /// </summary>
    private int plyrPosition;
    public GameObject rowNormal;
    public GameObject rowLoose;
    public GameObject rowPlayer;
    public GameObject rowPlayerLoose;

    private GameObject row;

    /// <summary>
    /// Avatar sprites keyed by sprite name, filled in Start. Fill looks up player.avatar here, so
    /// every avatar string must match a loaded sprite name or the lookup throws.
    /// </summary>
    private Dictionary<string, Sprite> heads = new Dictionary<string, Sprite>();

    private LanguageController lang;
    /// <summary>
    /// Suffix for every distance shown in Fill. Start switches it to the Cyrillic unit when the
    /// language is Russian.
    /// </summary>
    private string unit = " m";

    /// <summary>
    /// Each colour table is read by setColors by index: 0 medal, 1 position, 2 name, 3 result1, 4
    /// result2, 5 result3 and 6 the "left" image inside result3. The Series2 tables are used for
    /// SERIES2 and SHOW_GLOBAL_DATA rounds.
    /// </summary>
    private Color[] rowPlayerColorsSeries2 =
        {
            new Color32(255, 255, 255, 255), /// medal
            new Color32(255, 116, 046, 255), // position
            new Color32(252, 179, 050, 255), // name
            new Color32(255, 116, 046, 255), // result1
            new Color32(252, 179, 050, 255), // result2
            new Color32(255, 116, 046, 255), // result3
            new Color32(255, 116, 046, 255) }; // result3-left

    /// <summary>
    /// Used only for the local player's row in the tournament general classification, through
    /// SummaryBarType.PLAYERGENERAL.
    /// </summary>
    private Color[] rowPlayerColorsGeneral = new Color[]
    {
        new Color32(255, 255, 255, 255), /// medal
        new Color32(255, 116, 046, 255), // position
        new Color32(252, 179, 050, 255), // name
        new Color32(252, 179, 050, 255), // result1
        new Color32(252, 179, 050, 255), // result2
        new Color32(255, 116, 046, 255), // result3
        new Color32(255, 116, 046, 255) }; // result3- left
    
    private Color[] rowNormalColorsSeries2 =
        {
            new Color32(255, 255, 255, 255), /// medal
            new Color32(028, 076, 159, 255), // position
            new Color32(087, 175, 234, 255), // name
            new Color32(028, 076, 159, 255), // result1
            new Color32(087, 175, 234, 255), // result2
            new Color32(028, 076, 159, 255), // result3
            new Color32(028, 076, 159, 255) }; // result3-left
    private Color[] rowLooseColorsSeries2 =
        {
            new Color32(164, 196, 223, 255), /// medal
            new Color32(073, 105, 132, 255), // position
            new Color32(106, 138, 165, 255), // name
            new Color32(073, 105, 132, 255), // result1
            new Color32(106, 138, 165, 255), // result2
            new Color32(073, 105, 132, 255), // result3
            new Color32(073, 105, 132, 255) }; // result3-left
    private Color[] rowPlayerLooseColorsSeries2 =
        {
            new Color32(202, 230, 225, 255), /// medal
            new Color32(123, 155, 182, 255), // position
            new Color32(164, 196, 223, 255), // name
            new Color32(123, 155, 182, 255), // result1
            new Color32(164, 196, 223, 255), // result2
            new Color32(123, 155, 182, 255), // result3
            new Color32(123, 155, 182, 255) }; // result3-left

    /// <summary>
    /// The Series1 tables serve SERIES1 and NONE rounds. Their last entry has alpha 0, so the
    /// "left" image inside result3 becomes fully transparent in those rounds.
    /// </summary>
    private Color[] rowPlayerColorsSeries1 =
    {
            new Color32(255, 255, 255, 255), /// medal
            new Color32(255, 116, 046, 255), // position
            new Color32(252, 179, 050, 255), // name
            new Color32(252, 179, 050, 255), // result1
            new Color32(255, 116, 046, 255), // result2
            new Color32(252, 179, 050, 255), // result3
            new Color32(252, 179, 050, 0) }; // result3-left
    private Color[] rowNormalColorsSeries1 =
        {
            new Color32(255, 255, 255, 255), /// medal
            new Color32(028, 076, 159, 255), // position
            new Color32(087, 175, 234, 255), // name
            new Color32(087, 175, 234, 255), // result1
            new Color32(028, 076, 159, 255), // result2
            new Color32(087, 175, 234, 255), // result3
            new Color32(087, 175, 234, 0) }; // result3-left
    /// <summary>
    /// This is the only table with an eighth entry. setColors sees length 8 and also recolours the
    /// name, result2 and result3 texts with it, so loose rows in Series1 get lighter text.
    /// </summary>
    private Color[] rowLooseColorsSeries1 =
        {
            new Color32(164, 196, 223, 255), /// medal
            new Color32(073, 105, 132, 255), // position
            new Color32(106, 138, 165, 255), // name
            new Color32(106, 138, 165, 255), // result1
            new Color32(073, 105, 132, 255), // result2
            new Color32(106, 138, 165, 255), // result3
            new Color32(106, 138, 165, 0), // result3-left
            new Color32(177, 210, 221, 255)};
    private Color[] rowPlayerLooseColorsSeries1 =
        {
            new Color32(202, 230, 225, 255), /// medal
            new Color32(123, 155, 182, 255), // position
            new Color32(164, 196, 223, 255), // name
            new Color32(164, 196, 223, 255), // result1
            new Color32(123, 155, 182, 255), // result2
            new Color32(164, 196, 223, 255), // result3
            new Color32(164, 196, 223, 0) }; // result3-left

    /// <summary>
    /// Row category chosen in Fill. NONE matches no case in either colour switch, so such a row
    /// keeps its previous colours. PLAYERGENERAL is handled only in the Series2/global switch.
    /// </summary>
    private enum SummaryBarType { NONE, NORMAL, LOOSE, PLAYER, PLAYERLOOSE, PLAYERGENERAL }

    /// <summary>
    /// Holds the row currently being filled. Awake first uses it to read the row height from a
    /// temporary instance.
    /// </summary>
    private LayoutElement result;
    private LayoutElement playerResult;
    private float lastResult;
    /// <summary>
    /// The Fill loop counts with the field i below, not a local, so its current value is visible to
    /// the rest of the class while Fill runs.
    /// </summary>
    private int position;
    private int index;

    private Color winners;
    private Color loosers;

    private LayoutElement[] layoutElements;
    private VerticalLayoutGroup group;
    public List<PlayerScore> podium = new List<PlayerScore>();

    /// <summary>
    /// Row minimum height read from the prefab in Awake. FocusScroll uses it to compute the scroll
    /// offset of a given row.
    /// </summary>
    private float height;
    private int i;
    private int playersCount;
    /// <summary>
    /// The scroll coroutine most recently started by Fill. ScrollStartEnd, FocusScroll and
    /// StopScrolling stop it so that only one scroll animation drives the list.
    /// </summary>
    private Coroutine coroutine;
    private GameObject btn;
    private GameObject title;
    private GameObject subtitle;

    private JumpSummary jumpSummary;
    private Globals globals;
    private UserPreferences uprefs;
    private Tournaments tour;

    /// <summary>
    /// Awake has already loaded the row prefab and height by the time this runs. The
    /// VerticalLayoutGroup must be fetched before Clear starts, because Clear disables it on its
    /// first step.
    /// </summary>
    private void Start()
    {
        globals = FindObjectOfType<Globals>();
        uprefs = FindObjectOfType<UserPreferences>();
        jumpSummary = FindObjectOfType<JumpSummary>();
        group = GetComponent<VerticalLayoutGroup>();
        lang = FindObjectOfType<LanguageController>();
        if (lang.userLanguageString == "Russian")
        {
            unit = " м";
        }

        // Started by name, so StopCoroutine("Clear") could stop it; Clear then chains into
        // GenerateObjects.
        StartCoroutine("Clear");

        // Add throws on a duplicate key, so the SkinsMenu folder must not contain two sprites with
        // the same name.
        var sprites = Resources.LoadAll<Sprite>("SkinsMenu");
        foreach (var sprite in sprites)
        {
            heads.Add(sprite.name, sprite);
        }
    }

    /// <summary>
    /// All four row fields point to the same UI_SeriesBar prefab; rows differ only by the colours
    /// setColors applies later. A throwaway instance is created only to read minHeight and is
    /// destroyed at once.
    /// </summary>
    private void Awake()
    {
        rowNormal = Resources.Load("UI/UI_SeriesBar") as GameObject;
        rowLoose = Resources.Load("UI/UI_SeriesBar") as GameObject;
        rowPlayer = Resources.Load("UI/UI_SeriesBar") as GameObject;
        rowPlayerLoose = Resources.Load("UI/UI_SeriesBar") as GameObject;
        var tempObj = Instantiate(rowNormal);
        result = tempObj.GetComponent<LayoutElement>();
        height = result.minHeight;
        Destroy(tempObj);
    }

    /// <summary>
    /// Destroys every LayoutElement found in the scene past the first PlayersCount entries of the
    /// array that FindObjectsOfType returns.
    /// </summary>
    void DeleteRowsFrom()
    {
        layoutElements = FindObjectsOfType<LayoutElement>();
        for (int i = globals.gameInfo.PlayersCount(); i < layoutElements.Length; i++)
        {
            Destroy(layoutElements[i].gameObject);
        }
    }

    /// <summary>
    /// Creates one row per player, one per frame, and parents each row under this layout with unit
    /// scale so the canvas scaling does not distort it. It then re-enables the group that Clear
    /// disabled and runs one content-size-fitter pass. When globals is null nothing is created.
    /// </summary>
    private IEnumerator GenerateObjects()
    {
        if (globals != null)
        {
            playersCount = globals.gameInfo.PlayersCount();
            for (var i = 0; i < playersCount; i++)
            {
                GameObject instance = Instantiate(rowNormal);
                instance.transform.SetParent(transform);
                instance.transform.localScale = Vector3.one;
                yield return null;
            };
            group.enabled = true;

            enableContentSizeFitter();
            StartCoroutine(disableContentSizeFitter());
        }
    }

    /// <summary>
    /// Applies a colour table to the named child images of a row. c needs at least seven entries;
    /// an eighth entry, when present, also colours three texts. Each Find assumes the row prefab's
    /// child names, and a missing child throws.
    /// </summary>
    private void setColors(GameObject g, Color[] c)
    {
        Transform gt = g.GetComponent<RectTransform>().transform;
        gt.Find("bg_medal").GetComponent<Image>().color = c[0];
        gt.Find("bg_position").GetComponent<Image>().color = c[1];
        gt.Find("bg_player_name").GetComponent<Image>().color = c[2];
        gt.Find("bg_result1").GetComponent<Image>().color = c[3];
        gt.Find("bg_result2").GetComponent<Image>().color = c[4];
        GameObject res3 = gt.Find("bg_result3").gameObject;
        res3.GetComponent<Image>().color = c[5];
        res3.GetComponent<RectTransform>().Find("left").GetComponent<Image>().color = c[6];
        if(c.Length == 8)
        {
            gt.Find("text_player_name").GetComponent<Text>().color = c[7];
            gt.Find("bg_result2").GetComponentInChildren<Text>().color = c[7];
            gt.Find("text_result3").GetComponent<Text>().color = c[7];
        }
    }

    private void SetPosition(int pos)
    {
        plyrPosition = pos;
    }

    /// <summary>
    /// Eases verticalNormalizedPosition toward point, where 1 is the top and 0 the bottom, by a
    /// fraction of 2·deltaTime of the remaining gap each frame. It exits when within 0.001, or
    /// snaps and exits once the position has passed the target end.
    /// </summary>
    private IEnumerator ScrollStartEnd(float point)
    {
        // When Fill runs `coroutine = StartCoroutine(...)`, this body executes before the
        // assignment, so the coroutine stopped here is the one stored earlier, not this one.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        while (Mathf.Abs(scroll.verticalNormalizedPosition - point) > 0.001f)
        {
            if (scroll.verticalNormalizedPosition >= 1 && point == 1)
            {
                scroll.verticalNormalizedPosition = 1;
                StopCoroutine("ScrollStartEnd");
                yield break;
            }
            if (scroll.verticalNormalizedPosition <= 0 && point == 0)
            {
                scroll.verticalNormalizedPosition = 0;
                StopCoroutine("ScrollStartEnd");
                yield break;
            }
            scroll.verticalNormalizedPosition = Mathf.Lerp(scroll.verticalNormalizedPosition, point, 2.0f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Slides the content's anchored y toward fromTop + height + (position − 3)·(height + spacing),
    /// which scrolls the given row index so it sits about three rows below the top. Example: height
    /// 80, spacing 10, top padding 20 and index 7 give a target of 20 + 80 + 4·90 = 460.
    /// </summary>
    private IEnumerator FocusScroll(int position, float spacing, float fromTop)
    {
        scrollPosition.x = scroll.content.anchoredPosition.x;
        while (Mathf.Abs(scroll.content.anchoredPosition.y - (fromTop + height + (position - 3) * (height + spacing))) >= 0)
        {
            // Reaching the bottom of the scroll range ends the animation there, because a target
            // beyond the range can never be reached.
            if (scroll.verticalNormalizedPosition <= 0)
            {
                scroll.verticalNormalizedPosition = 0;
                StopCoroutine("FocusScroll");
                yield break;
            }

            // Within 0.3 units the stored coroutine is stopped. When Fill started this
            // FocusScroll, that stored coroutine is this one, so the animation ends.
            if (Mathf.Abs(scroll.content.anchoredPosition.y - (fromTop + height + (position - 3) * (height + spacing))) < 0.3f)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            else
            {
                scrollPosition.y = Mathf.Lerp(scroll.content.anchoredPosition.y, fromTop + height + (position - 3) * (height + spacing), 2.0f * Time.deltaTime);
                scroll.content.anchoredPosition = scrollPosition;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns the list index of the entry whose unique_id equals the jump summary's player score.
    /// When several entries match the last one wins, and when none matches the result is 0, the top
    /// row.
    /// </summary>
    private int IndexOfPlayer(List<PlayerScore> players)
    {
        int i = 0;
        int result = 0;
        foreach (var player in players)
        {
            if (player.unique_id == jumpSummary.GetPlayerScore().unique_id)
            {
                result = i;
            }
            i++;
        }
        return result;
    }

    /// <summary>
    /// Public hook that halts the current list scroll animation, if any.
    /// </summary>
    public void StopScrolling()
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Fills existing rows with one player each. It waits a frame so the layout has placed the
    /// rows, sorts the rows by y, then pairs players[0] with the top row and walks downward one row
    /// per frame. Along the way it picks each row's colour category, writes its texts and avatar,
    /// and starts a single scroll animation when it reaches row index 10.
    /// </summary>
    private IEnumerator Fill(List<PlayerScore> players, string playerName, int maxWiningPosition, RoundType round)
    {

        scroll = GetComponentInParent<ScrollRect>();
        group = GetComponent<VerticalLayoutGroup>();
        GameObject bar = null;

        // In a single-player final series, podium collects every entry at position 1–3, plus the
        // local player's score when it placed lower. createPrizesMenu later hands this list to
        // PrizesController.
        if (round == RoundType.SERIES2 && globals.gameInfo.gameType == GameType.SINGLEPLAYER)
        {
            for (var i = 0; i < players.Count; i++)
            {
                if (players[i].position <= 3)
                {
                    podium.Add(players[i]);
                }
            }
            if (jumpSummary.GetPlayerScore().position > 3)
            {
                podium.Add(jumpSummary.GetPlayerScore());
            }
        }

        // The same podium collection runs for the tournament's general classification, but only
        // after its last hill.
        if (round == RoundType.SHOW_GLOBAL_DATA && globals.gameInfo.gameType == GameType.TOURNAMENT && globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps())
        {
            for (var i = 0; i < players.Count; i++)
            {
                if (players[i].position <= 3)
                {
                    podium.Add(players[i]);
                }
            }
            if (jumpSummary.GetPlayerScore().position > 3)
            {
                podium.Add(jumpSummary.GetPlayerScore());
            }
        }

        // Counts every LayoutElement in the scene. For the tournament general table, rows are
        // added for players beyond that count, and the list is resized once through the content
        // size fitter.
        layoutElements = FindObjectsOfType<LayoutElement>();

        if(round == RoundType.SHOW_GLOBAL_DATA && globals.gameInfo.gameType == GameType.TOURNAMENT)
        {
            for(int i = layoutElements.Length; i < players.Count; i++)
            {
                GameObject instance = Instantiate(rowNormal);
                instance.transform.SetParent(transform);
                instance.transform.localScale = Vector3.one;
            }

            enableContentSizeFitter();
            StartCoroutine(disableContentSizeFitter());
        }

        // Waiting for the end of the frame lets the layout group position newly created rows, so
        // their anchored y values are valid for the sort below.
        yield return new WaitForEndOfFrame();
        layoutElements = FindObjectsOfType<LayoutElement>();

        // Sorting is ascending by y. Rows lower in the list have smaller y, so the row with the
        // greatest y, the top one, ends up at the last index.
        layoutElements = layoutElements.OrderBy(x => x.GetComponent<RectTransform>().anchoredPosition.y).ToArray();

        int playerPosition = jumpSummary.GetPlayerScore().position;
        float spacing = group.spacing;
        float fromTop = group.padding.top;
        RectTransform rt = GetComponent<RectTransform>();
        float whole = rt.rect.height;

        // Fast and friends games keep their current scroll position; every other mode jumps to the
        // top before the rows are filled.
        if(globals.gameInfo.gameType == GameType.FAST_GAME || globals.gameInfo.gameType == GameType.FRIENDS_GAME)
        {
            
        }
        else
        {
            scroll.verticalNormalizedPosition = 1;
        }

        yield return new WaitForEndOfFrame();

        // i counts down while the player index counts up. With 3 players, i = 2 takes players[0]
        // into layoutElements[2] (the top row), and i = 0 takes players[2] into the bottom row.
        for (i = players.Count - 1; i > -1; i--)
        {
            SummaryBarType barType = SummaryBarType.NONE;
            var player = players[players.Count - 1 - i];

            if (layoutElements[i] != null)
            {
                bar = layoutElements[i].gameObject;

                // Only tables with at least 11 players reach i == 10, so shorter lists never
                // auto-scroll. The scroll target is chosen once there.
                if (i == 10)
                {
                    // If the local player's position is one of the last four positions (the last
                    // player's position down to three less), scroll to the bottom. If it equals
                    // one of the first four entries' positions, scroll to the top. Otherwise
                    // centre on the player's row. With 30 players and a local position of 28, the
                    // first test matches and the list scrolls to the bottom.
                    if (jumpSummary.GetPlayerScore().position == players[players.Count - 1].position ||
                        jumpSummary.GetPlayerScore().position == players[players.Count - 1].position - 1 ||
                        jumpSummary.GetPlayerScore().position == players[players.Count - 1].position - 2 ||
                        jumpSummary.GetPlayerScore().position == players[players.Count - 1].position - 3)
                    {
                        coroutine = StartCoroutine(ScrollStartEnd(0));
                    }
                    else
                    if (jumpSummary.GetPlayerScore().position == players[0].position ||
                        jumpSummary.GetPlayerScore().position == players[1].position ||
                        jumpSummary.GetPlayerScore().position == players[2].position ||
                        jumpSummary.GetPlayerScore().position == players[3].position)
                    {
                        coroutine = StartCoroutine(ScrollStartEnd(1));
                    }
                    else
                    {
                        coroutine = StartCoroutine(FocusScroll(IndexOfPlayer(players), spacing, fromTop));
                    }
                }

                // Rows at or above maxWiningPosition count as winners. The local player is
                // recognised by name equality, so two players with the same name would both be
                // styled as the player.
                if (player.position <= maxWiningPosition)
                {
                    if (player.playerName == playerName)
                    {

                        row = rowPlayer;
                        barType = SummaryBarType.PLAYER;
                        if (round == RoundType.SHOW_GLOBAL_DATA && globals.gameInfo.gameType == GameType.TOURNAMENT)
                            barType = SummaryBarType.PLAYERGENERAL;
                        // Remembers the local player's list index and position for use outside the
                        // loop.
                        index = players.Count - 1 - i;
                        SetPosition(player.position);
                    }
                    else
                    {
                        row = rowNormal;
                        barType = SummaryBarType.NORMAL;
                    }
                }
                else
                {
                    if (player.playerName == playerName)
                    {
                        row = rowPlayerLoose;
                        barType = SummaryBarType.PLAYERLOOSE;
                        SetPosition(player.position);
                        index = players.Count - 1 - i;
                        scroll = GetComponentInParent<ScrollRect>();
                        group = GetComponent<VerticalLayoutGroup>();
                    }
                    else
                    {
                        row = rowLoose;
                        barType = SummaryBarType.LOOSE;
                    }
                }

                result = layoutElements[i];
                // The third Image under the row, in hierarchy order, is taken as the avatar image.
                // This index depends on the prefab's child order.
                result.GetComponentsInChildren<Image>()[2].sprite = heads[player.avatar];

                if (player.playerName == playerName)
                {
                    playerResult = result;
                }

                // Series2 and the general classification use the Series2 colour tables. Series1
                // and NONE use the Series1 tables, and any other round type leaves colours
                // untouched.
                if (round == RoundType.SERIES2 || round == RoundType.SHOW_GLOBAL_DATA)
                {
                    switch (barType)
                    {
                        case SummaryBarType.LOOSE:
                            setColors(bar, rowLooseColorsSeries2);
                            break;
                        case SummaryBarType.NORMAL:
                            setColors(bar, rowNormalColorsSeries2);
                            break;
                        case SummaryBarType.PLAYER:
                            setColors(bar, rowPlayerColorsSeries2);
                            break;
                        case SummaryBarType.PLAYERLOOSE:
                            setColors(bar, rowPlayerLooseColorsSeries2);
                            break;
                        case SummaryBarType.PLAYERGENERAL:
                            setColors(bar, rowPlayerColorsGeneral);
                            break;
                    }
                }

                if (round == RoundType.SERIES1 || round == RoundType.NONE)
                {
                    switch (barType)
                    {
                        case SummaryBarType.LOOSE:
                            setColors(bar, rowLooseColorsSeries1);
                            break;
                        case SummaryBarType.NORMAL:
                            setColors(bar, rowNormalColorsSeries1);
                            break;
                        case SummaryBarType.PLAYER:
                            setColors(bar, rowPlayerColorsSeries1);
                            break;
                        case SummaryBarType.PLAYERLOOSE:
                            setColors(bar, rowPlayerLooseColorsSeries1);
                            break;
                    }
                }

                // In the general classification the medal is hidden and only position, name and
                // total score are shown. Text indices follow the prefab order: 0 position, 1 name,
                // 2 result1, 3 result2, 4 score.
                if(round == RoundType.SHOW_GLOBAL_DATA)
                {
                    bar.GetComponent<RectTransform>().transform.Find("image_medal").gameObject.SetActive(false);
                    result.GetComponentsInChildren<Text>()[0].text = player.position.ToString();
                    result.GetComponentsInChildren<Text>()[1].text = player.playerName;
                    result.GetComponentsInChildren<Text>()[2].text = string.Empty;
                    result.GetComponentsInChildren<Text>()[3].text = string.Empty;
                    result.GetComponentsInChildren<Text>()[4].text = player.score.ToString();
                }
                else
                {
                    if (round == RoundType.SERIES2)
                    {

                        // Only the final series shows medals: sprites for positions 1, 2 and 3,
                        // hidden for all others. Nothing here re-activates a hidden medal.
                        switch (player.position)
                        {
                            case 1:
                                bar.GetComponent<RectTransform>().transform.Find("image_medal").GetComponent<Image>().sprite = Resources.Load<Sprite>("SummarySeries/gold_medal_series");
                                break;
                            case 2:
                                bar.GetComponent<RectTransform>().transform.Find("image_medal").GetComponent<Image>().sprite = Resources.Load<Sprite>("SummarySeries/silver_medal_series");
                                break;
                            case 3:
                                bar.GetComponent<RectTransform>().transform.Find("image_medal").GetComponent<Image>().sprite = Resources.Load<Sprite>("SummarySeries/bronze_medal_series");
                                break;
                            default:
                                bar.GetComponent<RectTransform>().transform.Find("image_medal").gameObject.SetActive(false);
                                break;
                        }
                    }
                    else
                    {
                        bar.GetComponent<RectTransform>().transform.Find("image_medal").gameObject.SetActive(false);
                    }
                    result.GetComponentsInChildren<Text>()[0].text = player.position.ToString();
                    result.GetComponentsInChildren<Text>()[1].text = player.playerName;
                    // One-series rounds leave result1 empty and show the first distance in
                    // result2. The final series shows both jump distances.
                    if (round == RoundType.NONE || round == RoundType.SERIES1)
                    {
                        result.GetComponentsInChildren<Text>()[2].text = string.Empty;
                        // A distance of -1 or less is shown as a dash. Other distances are rounded
                        // to the nearest half metre: 123.26 doubles to 246.52, rounds to 247 and
                        // halves to "123.5"; 123.74 becomes "123.5" and 123.75 becomes "124.0".
                        if (player.dist1 <= -1)
                        {
                            result.GetComponentsInChildren<Text>()[3].text = "-";
                        }
                        else
                        {
                            result.GetComponentsInChildren<Text>()[3].text = ((float)Math.Round(player.dist1 * 2, MidpointRounding.AwayFromZero) / 2).ToString("F1") + unit;
                        }
                    }
                    else
                    {
                        if (player.dist1 <= -1)
                        {
                            result.GetComponentsInChildren<Text>()[2].text = "-";
                        }
                        else
                        {
                            result.GetComponentsInChildren<Text>()[2].text = ((float)Math.Round(player.dist1 * 2, MidpointRounding.AwayFromZero) / 2).ToString("F1") + unit;
                        }
                        if (player.dist2 <= -1)
                        {
                            result.GetComponentsInChildren<Text>()[3].text = "-";
                        }
                        else
                        {
                            result.GetComponentsInChildren<Text>()[3].text = ((float)Math.Round(player.dist2 * 2, MidpointRounding.AwayFromZero) / 2).ToString("F1") + unit;
                        }
                    }
                    // The score uses the same -1 marker for a dash and is printed with one decimal
                    // without rounding to halves.
                    if (player.score <= -1)
                    {
                        result.GetComponentsInChildren<Text>()[4].text = "-";
                    }
                    else
                    {
                        result.GetComponentsInChildren<Text>()[4].text = player.score.ToString("F1");
                    }
                }

                // For the general classification the result1 and result2 blocks are hidden and the
                // remaining texts turn white; this runs after setColors, so it overrides the table
                // colours.
                if (round == RoundType.SHOW_GLOBAL_DATA)
                {
                    Transform pt = bar.GetComponent<RectTransform>().transform;
                    pt.Find("bg_result1").gameObject.SetActive(false);
                    pt.Find("bg_result2").gameObject.SetActive(false);
                    pt.Find("text_player_name").GetComponent<Text>().color = Color.white;
                    pt.Find("bg_result2").GetComponentInChildren<Text>().color = Color.white;
                    pt.Find("text_result3").GetComponent<Text>().color = Color.white;
                }

                lastResult = player.score;

                // Re-parents the row under this layout and resets its scale, so rows that were
                // found elsewhere in the scene also end up in this list.
                result.transform.SetParent(transform);
                result.transform.localScale = Vector3.one;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Disables the layout group so the rows do not reflow while they are destroyed one per frame
    /// from the last child. It then starts GenerateObjects by name, which re-enables the group.
    /// </summary>
    public IEnumerator Clear()
    {
        group.enabled = false;

        for (var i = transform.childCount - 1; i > -1; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
            yield return null;
        }

        StartCoroutine("GenerateObjects");
    }

    /// <summary>
    /// Fill is started here, but it runs its first yield before it reaches the row loop. The value
    /// returned is therefore the position stored by an earlier Fill run, or 0 if there was none.
    /// </summary>
    public int Summarize(List<PlayerScore> players, string playerName, int maxWiningPosition, RoundType round)
    {
        StartCoroutine(Fill(players, playerName, maxWiningPosition, round));
        return plyrPosition;
    }

    /// <summary>
    /// Entry point after a round. It fills the table, sets the hill counter, hill name, K point and
    /// round title, and then picks the Proceed and BackToMenu actions. position is compared with
    /// maxWiningPosition to decide between the qualified branch and the eliminated branch.
    /// </summary>
    public void Show(List<PlayerScore> playersList, string player, int maxWiningPosition, RoundType roundType, int position)
    {
        winners = Color.green;
        winners.a = 0.5f;
        loosers = Color.red;
        loosers.a = 0.5f;
        tour = FindObjectOfType<Tournaments>();

        // The tournament definition file is parsed so that the hill counter can show the
        // configured numberOfHills of the current tournament.
        INIParser ip = new INIParser();
        TextAsset textAsset = Resources.Load("Tournaments/tournaments") as TextAsset;
        ip.Open(textAsset);

        int pos = Summarize(playersList, player, maxWiningPosition, roundType);

        GameObject go = GameObject.Find("HillName (1)");
        if (go != null)
        {
            Text hillname = go.GetComponentInChildren<Text>();
            if (globals.gameInfo.gameType == GameType.TOURNAMENT)
            {
                // The tournament counter is the one-based current hill over numberOfHills from the
                // INI file, for example a currentHill of 2 with 5 hills reads "3 / 5". Other modes
                // use the game's map counters.
                hillname.text = (tour.tournamentsData.tournaments[globals.gameInfo.tourID].currentHill + 1).ToString() + " / " + ip.ReadValue("turniej_" + globals.gameInfo.tourID, "numberOfHills", 0);
            }
            else
            {
                hillname.text = globals.gameInfo.getCurrentMap().ToString() + " / " + globals.gameInfo.getMaxMaps().ToString();
            }
            // A single-map game hides both the counter and the hill image.
            if (globals.gameInfo.getMaxMaps() == 1)
            {
                GameObject.Find("HillName (1)").SetActive(false);
                GameObject.Find("HillImage").SetActive(false);
            }
        }
        lang = FindObjectOfType<LanguageController>();
        subtitle = GameObject.Find("HillName");
        subtitle.GetComponent<Text>().text = lang.GetLocalizedString(globals.gameInfo.hillName) + " K " + globals.gameInfo.kPoint.ToString();
        title = GameObject.Find("Series");
        Text subType = title.GetComponentInChildren<Text>();
        switch (roundType)
        {
            case RoundType.ELIMINATIONS:
                subType.text = lang.GetLocalizedString("SeriesElimination");
                break;
            case RoundType.SERIES1:
                subType.text = lang.GetLocalizedString("SeriesSeries1");
                break;
            case RoundType.SERIES2:
                subType.text = lang.GetLocalizedString("SeriesSeries2");
                break;
        }

        Button button = GameObject.Find("BackToMenu").GetComponent<Button>();
        // AddListener does not clear earlier listeners, so each Show call adds another main-menu
        // handler to BackToMenu unless a branch below removes them.
        button.onClick.AddListener(delegate () { OnClickButtonMainMenu(); });

        btn = GameObject.Find("Proceed");
        Text text = btn.GetComponentInChildren<Text>();
        // Proceed's earlier listeners are cleared here, so each branch below installs the only
        // action for this screen.
        btn.GetComponent<Button>().onClick.RemoveAllListeners();
        if (position <= maxWiningPosition)
        {
            switch (roundType)
            {
                case RoundType.ELIMINATIONS:
                    text.text = lang.GetLocalizedString("ButtonSeries1");
                    goToNextRound();
                    break;

                case RoundType.SERIES1:
                    text.text = lang.GetLocalizedString("ButtonSeries2");
                    goToNextRound();
                    break;

                case RoundType.SERIES2:
                    // The final series leads to the general classification when another map
                    // follows or when this is the last map of a multi-map game. Otherwise the game
                    // ends here with a branch chosen per mode.
                    if (globals.gameInfo.getNextMapFlag() || (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps() && globals.gameInfo.getMaxMaps() > 1))
                    {
                        text.text = lang.GetLocalizedString("NextButton");
                        if (globals.gameInfo.gameType == GameType.TOURNAMENT)
                        {
                            // In tournaments the global score is updated before the summary is
                            // opened. BackToMenu then either ends the tournament with prizes on
                            // its last hill, or saves progress and returns to the menu.
                            globals.gameInfo.calculateGlobalScore(true);
                            Button btnHill = GameObject.Find("BackToMenu").GetComponent<Button>();
                            btnHill.onClick.RemoveAllListeners();
                            if (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps())
                            {
                                btnHill.onClick.AddListener(delegate () { createPrizesMenuTournament(); });
                            }
                            else
                            {
                                btnHill.onClick.AddListener(delegate () { OnClickMainMenuTournament(); });
                            }
                        }
                        if (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps() && globals.gameInfo.gameType == GameType.HOTSEAT)
                        {
                            globals.gameInfo.calculateGlobalScore(true);
                        }
                        goToGlobalSummary();
                    }
                    else
                    {
                        // A hot-seat game with a single map still shows the general
                        // classification; with more maps, Proceed goes to the main menu.
                        if (globals.gameInfo.gameType == GameType.HOTSEAT)
                        {
                            text.text = lang.GetLocalizedString("NextButton");
                            btn.GetComponent<Button>().onClick.RemoveAllListeners();
                            if (globals.gameInfo.getMaxMaps() == 1)
                            {
                                globals.gameInfo.calculateGlobalScore(true);
                                goToGlobalSummary();
                            }
                            else
                            {
                                goToMainMenu();
                            }
                        }
                        else
                        {
                            if (globals.gameInfo.gameType == GameType.SINGLEPLAYER || globals.gameInfo.gameType == GameType.TOURNAMENT)
                            {
                                text.text = lang.GetLocalizedString("NextButton");
                                // Experience and money are granted as soon as this screen appears,
                                // before Proceed opens the prizes screen.
                                globals.gameInfo.addExpAndMoney();
                                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                                btn.GetComponent<Button>().onClick.AddListener(delegate () { createPrizesMenu(); });
                                ShowRateAppPanelAndAds();
                            }
                        }
                    }
                    break;
            }
        }
        else
        {
            // An eliminated tournament player still gets the general classification, with
            // calculateGlobalScore called with false instead of true. BackToMenu is rewired just
            // as in the qualified path.
            if (globals.gameInfo.gameType == GameType.TOURNAMENT)
            {
                text.text = lang.GetLocalizedString("NextButton");
                globals.gameInfo.calculateGlobalScore(false);
                goToGlobalSummary();
                Button btnHill = GameObject.Find("BackToMenu").GetComponent<Button>();
                btnHill.onClick.RemoveAllListeners();
                if (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps())
                {
                    btnHill.onClick.AddListener(delegate () { createPrizesMenuTournament(); });
                }
                else
                {
                    btnHill.onClick.AddListener(delegate () { OnClickMainMenuTournament(); });
                }
            }
            else
            {
                // Outside tournaments elimination clears Proceed's listeners, so Proceed does
                // nothing, and shows the Retry button, which resets the game and reloads the
                // scene.
                GameObject resetButton = GameObject.Find("UI_SeriesSummary(Clone)").GetComponent<RectTransform>().transform.Find("Retry_GoldButton").gameObject;
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                resetButton.GetComponent<Button>().onClick.AddListener(delegate () { restartScene(); });
                resetButton.SetActive(true);
                ShowRateAppPanelAndAds();
            }
        }
    }
    /// <summary>
    /// Saves tournament progress before leaving: the hill index moves forward and the
    /// classification is replaced by a copy of the current global data, then tour.Save persists it.
    /// </summary>
    private void OnClickMainMenuTournament()
    {
        tour.tournamentsData.tournaments[globals.gameInfo.tourID].currentHill += 1;

        var list = globals.gameInfo.getGlobalData();
        tour.tournamentsData.tournaments[globals.gameInfo.tourID].classification = new List<PlayerScore>();
        for (var i = 0; i < list.Count; i++)
        {
            tour.tournamentsData.tournaments[globals.gameInfo.tourID].classification.Add(list[i]);
        }
        tour.Save();

        OnClickButtonMainMenu();
    }
    /// <summary>
    /// Resets the shared game state before reloading, so the reloaded scene starts from a fresh
    /// game.
    /// </summary>
    private void restartScene()
    {
        Globals g = FindObjectOfType<Globals>();
        g.gameInfo.resetGame();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    /// <summary>
    /// Switches to the prizes screen. It fades this panel out, hides the jump-summary and game
    /// canvases, and spawns the podium, its panel and the prizes UI. The podium list built by Fill
    /// decides what PrizesController shows, and sortingOrder 2 draws the prizes canvas above the
    /// others.
    /// </summary>
    public void createPrizesMenu()
    {
        List<PlayerScore> list = globals.gameInfo.getGlobalData();

        FadeOut();

        GameObject perodiumGO = Instantiate(Resources.Load("Podium/Podium")) as GameObject;
        GameObject.Find("UI_JumpSummary(Clone)").GetComponent<Canvas>().enabled = false;
        GameObject.Find("UI_GameCanvas").GetComponent<Canvas>().enabled = false;

        GameObject perodiumPanelGO = Instantiate(Resources.Load("Podium/PodiumPanel")) as GameObject;
        perodiumGO.GetComponent<PrizesController>().chooseAttachments(podium);
        GameObject uiPrizes = Instantiate(Resources.Load("UI/UI_PrizesPanel")) as GameObject;
        uiPrizes.GetComponent<Canvas>().sortingOrder = 2;
    }
    /// <summary>
    /// Ends a tournament. The first entry in the global data with a non-negative unique_id adds a
    /// win when its position is 1. The hill index and classification are then reset for the next
    /// run and saved before the prizes screen opens.
    /// </summary>
    private void createPrizesMenuTournament()
    {
        globals.gameInfo.addExpAndMoney();

        List<PlayerScore> list = globals.gameInfo.getGlobalData();

        int position = -1;
        for(int i = 0; i < list.Count; i++)
        {
            if (list[i].unique_id >= 0)
            {
                position = list[i].position;
                break;
            }
        }

        if (position == 1)
        {
            tour.tournamentsData.tournaments[globals.gameInfo.tourID].timesWon += 1;
        }

        tour.tournamentsData.tournaments[globals.gameInfo.tourID].currentHill = 0;
        tour.tournamentsData.tournaments[globals.gameInfo.tourID].classification.Clear();
        tour.Save();

        createPrizesMenu();
    }
    /// <summary>
    /// Reorders human players before the next round, then makes Proceed reset gameplay in the same
    /// scene.
    /// </summary>
    private void goToNextRound()
    {
        globals.gameInfo.shuffleHumanPlayerOrder(false);
        btn.GetComponent<Button>().onClick.AddListener(delegate () { OnClickButtonRestartScene(); });
    }
    private void goToMainMenu()
    {
        btn.GetComponent<Button>().onClick.AddListener(delegate () { OnClickButtonMainMenu(); });
    }
    /// <summary>
    /// Requires an Animator on a parent object with a "FadeOut" trigger.
    /// </summary>
    private void FadeOut()
    {
        GetComponentInParent<Animator>().SetTrigger("FadeOut");
    }
    /// <summary>
    /// The rate-app and ads flow runs only when a DecideNextScreen object exists in the scene.
    /// </summary>
    public void ShowRateAppPanelAndAds()
    {        
        DecideNextScreen nextScreen = FindObjectOfType<DecideNextScreen>();
        if (nextScreen != null)
        {
            AdsAndRateAppController.WhatNext();
        }
    }
    private void OnClickButtonMainMenu()
    {
        LoadingCanvasController loader = FindObjectOfType<LoadingCanvasController>();
        loader.StartLoadingCanvasAnimation("MainMenu");
    }
    /// <summary>
    /// Clear starts first, but its first yield comes after destroying one child, so the references
    /// refreshed here are in place before GenerateObjects reads globals whenever the list had rows.
    /// </summary>
    public void RestartSummary()
    {
        StartCoroutine("Clear");
        globals = FindObjectOfType<Globals>();
        jumpSummary = FindObjectOfType<JumpSummary>();
    }
    public void OnClickButtonRestartScene()
    {
        FadeOut();
        GameController gc = FindObjectOfType<GameController>();
        gc.ResetGamePlay();
    }
    private void goToGlobalSummary()
    {
        btn.GetComponent<Button>().onClick.AddListener(delegate () { OnClickButtonShowGlobalScore(); });
    }
    /// <summary>
    /// StopAllCoroutines ends any pending Fill, scroll or Clear before the table is refilled with
    /// global data. maxWiningPosition 999 makes every row a winning row. Hot-seat passes an empty
    /// name, so no row is styled as the player, while tournaments highlight the local player's
    /// name.
    /// </summary>
    private void OnClickButtonShowGlobalScore()
    {
        StopAllCoroutines();
        if (globals.gameInfo.gameType == GameType.HOTSEAT)
        {
            int pos = Summarize(globals.gameInfo.getGlobalData(), string.Empty, 999, RoundType.SHOW_GLOBAL_DATA);
            title.GetComponentInChildren<Text>().text = lang.GetLocalizedString("GeneralClassification");
            subtitle.GetComponent<Text>().text = lang.GetLocalizedString("HotSeat");
            btn.GetComponentInChildren<Text>().text = lang.GetLocalizedString("NextButton");
            // On the last map Proceed goes to the main menu (hot-seat) or to the tournament
            // prizes; otherwise it moves to the next hill.
            if (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps())
            {
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(delegate () { OnClickButtonMainMenu(); });
            }
            else
            {
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(delegate () { onClickNextHill(); });
            }
        }
        if (globals.gameInfo.gameType == GameType.TOURNAMENT)
        {
            title.GetComponentInChildren<Text>().text = lang.GetLocalizedString("GeneralClassification");
            subtitle.GetComponent<Text>().text = lang.GetLocalizedString("Tournament_" + globals.gameInfo.tourID);
            btn.GetComponentInChildren<Text>().text = lang.GetLocalizedString("NextButton");
            if (globals.gameInfo.getCurrentMap() == globals.gameInfo.getMaxMaps())
            {
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(delegate () { createPrizesMenuTournament(); });
            }
            else
            {
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(delegate () { onClickNextHill(); });
            }

            int pos = Summarize(globals.gameInfo.getGlobalData(), uprefs.playerData.playerName, 999, RoundType.SHOW_GLOBAL_DATA);
        }
    }
    /// <summary>
    /// Advances to the next hill. Tournaments first save the incremented hill index and a copy of
    /// the classification. Hot-seat reshuffles human players with true instead of the false used
    /// between rounds. The active scene is then reloaded through ChangeSceneScript, whose Start is
    /// called by hand before ChangeScene.
    /// </summary>
    public void onClickNextHill()
    {
        if (globals.gameInfo.gameType == GameType.TOURNAMENT)
        {
            tour.tournamentsData.tournaments[globals.gameInfo.tourID].currentHill += 1;

            var list = globals.gameInfo.getGlobalData();
            tour.tournamentsData.tournaments[globals.gameInfo.tourID].classification = new List<PlayerScore>();
            for (var i = 0; i < list.Count; i++)
            {
                tour.tournamentsData.tournaments[globals.gameInfo.tourID].classification.Add(list[i]);
            }
            tour.Save();
        }
        globals.gameInfo.nextMap();
        if (globals.gameInfo.gameType == GameType.HOTSEAT)
        {
            globals.gameInfo.shuffleHumanPlayerOrder(true);
        }

        ChangeSceneScript s = new ChangeSceneScript();
        s.Start();
        s.ChangeScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Waits one frame so the enabled ContentSizeFitter can size the list, then disables it and
    /// writes the measured height into sizeDelta. That keeps the list size fixed while rows are
    /// destroyed or refilled later.
    /// </summary>
    private IEnumerator disableContentSizeFitter()
    {
        yield return null;

        RectTransform rt = GetComponent<RectTransform>();
        float height = rt.rect.height;
        GetComponent<ContentSizeFitter>().enabled = false;

        rt.sizeDelta = new Vector2(0, height);
    }

    private void enableContentSizeFitter()
    {
        GetComponent<ContentSizeFitter>().enabled = true;
    }
}
