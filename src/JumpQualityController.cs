/*
 * Shows take-off feedback by turning a jump quality value into a localized verdict text, a colour
 * animation and a sound, then sending the clamped value and the early/late sign to the indicator,
 * which slides to an offset taken from its band table. Awake caches the Animator and
 * LanguageController, gives the indicator its four quality bands and hides every child, then loads
 * the sentences. PlayQualityAnimation shows the children again, and OnAnimationEnd hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class JumpQualityController : MonoBehaviour
{
    [SerializeField] private Text jumpQualityText;
    [SerializeField] private JumpQualityIndicator indicator;

    private Animator animator;

    private LanguageController languagesController;

    private string weakSentenceToEarly = string.Empty;
    private string weakSentenceToLate = string.Empty;
    private string goodSentence = string.Empty;
    private string averageSentence = string.Empty;
    private string excellentSentence = string.Empty;

    private List<Graphic> graphicsObjects = new List<Graphic>();

    private void Awake()
    {
        // Must run before LoadJumpQualitySentences, which returns early while languagesController
        // is still null and leaves all sentences empty.
        CreateDependecies();
        LoadJumpQualitySentences();
    }

    protected void CreateDependecies()
    {
        animator = GetComponent<Animator>();
        languagesController = FindObjectOfType<LanguageController>();

        if (indicator != null)
        {
            // Bands run from 0.5 to 1 with inclusive ends, and higher quality maps to a smaller
            // offset, so 1.0 gives 0 and 0.5 gives 281.
            indicator.InitializeStates(new List<JumpQualityIndicator.StateParams>()
            {
                new JumpQualityIndicator.StateParams(0.95f, 1.0f, 0f, 40),
                new JumpQualityIndicator.StateParams(0.85f, 0.95f, 41, 100),
                new JumpQualityIndicator.StateParams(0.7f, 0.85f, 101, 164),
                new JumpQualityIndicator.StateParams(0.5f, 0.7f, 165, 281),
            });
        }
        DisableGraphics();
    }

    protected void LoadJumpQualitySentences()
    {
        if (languagesController == null)
        {
            return;
        }
        
        weakSentenceToEarly = languagesController.GetLocalizedString("WeakJumpToEarly");
        weakSentenceToLate = languagesController.GetLocalizedString("WeakJumpToLate");
        goodSentence = languagesController.GetLocalizedString("GoodJump");
        averageSentence = languagesController.GetLocalizedString("AverageJump");
        excellentSentence = languagesController.GetLocalizedString("ExcellentJump");
    }

    public void PlayQualityAnimation(float jumpQuality, int jumpSign)
    {
        string sound = string.Empty;
        EnableGraphics();

        // Below 0.7 is red, below 0.85 orange, below 0.95 yellow, and anything else green; e.g.
        // 0.9 shows the good sentence with the yellow animation and the good take-off sound.
        if (jumpQuality < 0.7)
        {
            // A sign of zero or less counts as too early, and a positive sign as too late.
            jumpQualityText.text = jumpSign <= 0 ? weakSentenceToEarly : weakSentenceToLate;
            animator.Play("red");
            sound = "particle_take_off_bad";

        }
        else if (jumpQuality < 0.85)
        {
            jumpQualityText.text = averageSentence;
            animator.Play("orange");
            sound = "particle_take_off_good";
        }
        else if (jumpQuality < 0.95)
        {
            jumpQualityText.text = goodSentence;
            animator.Play("yellow");
            sound = "particle_take_off_good";
        }
        else
        {
            jumpQualityText.text = excellentSentence;
            animator.Play("green");
            sound = "particle_take_off_vgood";
        }

        if (sound != string.Empty)
        {
            FindObjectOfType<AudioController>().Play(sound, null, true, false);
        }

        // Clamping to 0.5..1 keeps the value inside the band table; e.g. 0.6 with sign -1 gives
        // progress (0.7-0.6)/0.2 = 0.5 and an end offset of -223.
        indicator.PlayAnimation(Mathf.Clamp(jumpQuality, 0.5f, 1f), jumpSign);
    }

    public void OnAnimationEnd()
    {
        DisableGraphics();
    }

    public void DisableGraphics()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    public void EnableGraphics()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
