/*
 * Fills and shows the screen that appears after a jump. SummarizeJump reads the human player's
 * data from Globals and writes name, distances, score and predicted place into the PlayerInfo text
 * fields. It adds the distance to the stored travel distance and scores the jump as K-point score
 * plus judges' notes, never below zero. It then triggers the Enter animation and, after a delay, a
 * happy or sad jumper animation based on the place. gameObjectsToHide is filled by FindGameObjects
 * in Awake and toggled either at once or once the animator settles in Idle; subclasses override
 * both virtual methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class JumpSummary : MonoBehaviour
{
    protected Text[] info;
    protected GameObject notes;
    protected GameController gameController;
    private PlayerScore p;

    private int pos;
    private LanguageController lang;
    public  float totalPoints;

    private Coroutine setActiveElementsDelayedCoroutine;
    /// <summary>
    /// Places 1–3 trigger the happy animation, 4–10 leave the jumper as is, and any other place
    /// triggers the sad one.
    /// </summary>
    private int happy_pos_min = 1;
    private int happy_pos_max = 3;

    private int stand_idle_min = 4;
    private int stand_idle_max = 10;

    private float emotionDelaySeconds = 1f;
    private string unit = " m";


    // For enabling and disabling blocking UI elements during specific animations
    protected List<GameObject> gameObjectsToHide = new List<GameObject>();

    public void PlaySound()
    {
        FindObjectOfType<AudioController>().Play("snd_button");
    }

    public PlayerScore GetPlayerScore()
    {
        return p;
    }

    public virtual void SummarizeJump(float jumpQuality, float flightStability, LandType landType, int hillSize, int pointK, float jumpLength)
    {
        SetActiveElements(true, true);

        Globals g = FindObjectOfType<Globals>();

        notes = GameObject.Find("UI_Notes_Group");
        // The text fields are used by hierarchy order: 0 name, 1 first distance, 2 second
        // distance, 3 score, 4 place.
        info = GameObject.Find("PlayerInfo").GetComponentsInChildren<Text>();

        p = g.gameInfo.getHumanData();

        info[0].text = p.playerName;
       
        // Distance field
        // Fix to single length for single rounds
        if (g.gameInfo.roundType == RoundType.SINGLE || g.gameInfo.roundType == RoundType.SERIES1)
        {
            // Negative lengths are shown as 0; in single-jump rounds only the first of the three
            // CanvasGroups is visible.
            info[1].text = Mathf.Max(0, jumpLength) + unit;      
            GetComponentsInChildren<CanvasGroup>()[0].alpha = 1.0f;
            GetComponentsInChildren<CanvasGroup>()[1].alpha = 0.0f;
            GetComponentsInChildren<CanvasGroup>()[2].alpha = 0.0f;
        }
        else
        {
            // For series jumps
            info[2].text = Mathf.Max(0, jumpLength) + unit;
            // Series jumps also show the third group, with the earlier distance in field 1, this
            // one in field 2, and the stored score in field 3 for the sum below.
            GetComponentsInChildren<CanvasGroup>()[0].alpha = 1.0f;
            GetComponentsInChildren<CanvasGroup>()[1].alpha = 0.0f;
            GetComponentsInChildren<CanvasGroup>()[2].alpha = 1.0f;
            info[1].text = Mathf.Max(0, p.dist1) + unit;
            info[3].text = p.score.ToString();
        }

        // Add distance to travelDistance
        if (landType != LandType.FallDown) // Don't increase if you fall down
        {
            UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
            if (userPreferences != null)
            {
                // Added only when UserPreferences exists; this method does not save it.
                userPreferences.playerData.jumperData.travelDistance += jumpLength;
            }
        }
        totalPoints = CalculateKPoints.getKPoints(hillSize, pointK, jumpLength) + notes.GetComponent<CalculateNotes>().calculateNotes(jumpQuality, flightStability, landType);
        // A negative total, e.g. K points of -12 plus notes of 5, is clamped to 0.
        if (totalPoints <= 0)
            totalPoints = 0;

        // In the second series round the stored score gets this jump added, e.g. 120.5 plus 118.0
        // shows 238.5; otherwise field 3 holds only this jump's points.
        if (info[3].text != string.Empty && g.gameInfo.roundType == RoundType.SERIES2)
        {
            info[3].text = (float.Parse(info[3].text) + totalPoints).ToString("F1");
        }
        else
        {
            info[3].text = totalPoints.ToString("F1");
        }

        notes.GetComponent<CalculateNotes>().showNotes();

        // The place is predicted from the length and the score just written, so field 3 must be
        // filled first.
        pos = g.gameInfo.predictHumanPosition(jumpLength, float.Parse(info[3].text));

        // In tournaments, a predicted place equal to getMaxWiningPosition is shown as 1.
        if (g.gameInfo.gameType == GameType.TOURNAMENT && pos == g.gameInfo.getMaxWiningPosition())
            pos = 1;

        info[4].text = pos.ToString();

        GetComponentInChildren<Animator>().SetTrigger("Enter");
        StartCoroutine(ShowEmotions(pos));
    }

    IEnumerator ShowEmotions(int p)
    {
        // Single rounds show no emotion. For other rounds, place 2 plays happy, 7 plays nothing,
        // and 12 or 0 plays sad.
        yield return new WaitForSeconds(emotionDelaySeconds);

        Globals g = FindObjectOfType<Globals>();
        if (g.gameInfo.roundType != RoundType.SINGLE)
        {

            JumperSpineAnimationsController jumper = FindObjectOfType<JumperSpineAnimationsController>();

            if (p >= happy_pos_min && p <= happy_pos_max)
            {
                if (jumper != null)
                {
                    jumper.PlayAnimationWithIdle("happy", "happy_idle");
                }
            }
            else if (p >= stand_idle_min && p <= stand_idle_max)
            {
                yield break;
            }
            else
            {
                if (jumper != null)
                {
                    jumper.PlayAnimationWithIdle("sad", "sad_idle");
                }
            }
        }
    }

    /// <summary>
    /// Color is a struct, so this returns a copy with alpha 0 or 1 and leaves the caller's value
    /// unchanged.
    /// </summary>
    Color turnOffOnAlpha(Color color, bool turn)
    {
        if (!turn)
        {
            color.a = 0f;
            
        }
        else
        {
            color.a = 1f;
        }
        return color;
    }
           

    public void Pause()
    {
        gameController.OnBackButtonPressed();
    }

    void Awake()
    {
        FindGameObjects();
        // The collected elements are hidden at once, so they stay off until SummarizeJump shows
        // them.
        SetActiveElements(false, true);
    }

    // Use this for initialization
    void Start()
    {
        gameController = FindObjectOfType<GameController>();
        lang = FindObjectOfType<LanguageController>();
        if ((lang != null) && lang.userLanguageString == "Russian")
        {
            unit = " м";
        }

    }

    protected virtual void FindGameObjects()
    {
        gameObjectsToHide.Add(transform.FindDeepChildAsGameObject("Panel"));
    }

    public void SetActiveElements(bool enabled, bool immediately)
    {
        // Any pending delayed toggle is cancelled first, so the latest call decides the final
        // state.
        if (setActiveElementsDelayedCoroutine != null)
        {
            StopCoroutine(setActiveElementsDelayedCoroutine);
            setActiveElementsDelayedCoroutine = null;
        }

        if (immediately)
        {
            SetActiveElementsImmediately(enabled);
        }
        else
        {
            setActiveElementsDelayedCoroutine = StartCoroutine(SetActiveElementsDelayed(enabled));
        }
    }

    void SetActiveElementsImmediately(bool enabled)
    {
        for (int i = 0; i < gameObjectsToHide.Count; i++)
        {
            // Null entries are skipped, and objects already in the wanted state are left
            // untouched.
            if (gameObjectsToHide[i] != null && gameObjectsToHide[i].activeSelf != enabled)
            {
                gameObjectsToHide[i].SetActive(enabled);
            }
        }
    }

    IEnumerator SetActiveElementsDelayed(bool enabled)
    {
        Animator anim = GetComponentInChildren<Animator>();
        // Waits until layer 0 is in Idle and not in a transition, then one more frame end, before
        // applying the toggle. The handle is then cleared so that SetActiveElements sees nothing
        // pending.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") || anim.IsInTransition(0))
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        SetActiveElementsImmediately(enabled);

        setActiveElementsDelayedCoroutine = null;
    }


}
