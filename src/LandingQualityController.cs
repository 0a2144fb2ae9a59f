/*
 * Shows landing feedback by turning a signed landing quality, where values near zero are best,
 * into a localized verdict text and a colour animation, then moving the shared indicator by the
 * same value. Awake caches the Animator, the LanguageController and every Graphic found under this
 * object, gives the indicator its five bands and hides the graphics, then loads the sentences.
 * Showing and hiding toggle those cached Graphic components rather than child objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LandingQualityController : MonoBehaviour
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
        CreateDependecies();
        LoadJumpQualitySentences();
    }

    protected void CreateDependecies()
    {
        animator = GetComponent<Animator>();
        languagesController = FindObjectOfType<LanguageController>();
        // Collected once here, so graphics added under this object later are not shown or hidden.
        graphicsObjects = new List<Graphic>(GetComponentsInChildren<Graphic>());

        if (indicator != null)
        {
            // Bands cover -1..1; e.g. -0.5 gives progress (-0.1+0.5)/0.9 ≈ 0.44 and an offset near
            // -208, and 0 gives 0.
            indicator.InitializeStates(new List<JumpQualityIndicator.StateParams>()
            {
                new JumpQualityIndicator.StateParams(-1.0f, -0.1f, -150, -280),
                new JumpQualityIndicator.StateParams(-0.1f, 0.1f, -30f, 30f),
                new JumpQualityIndicator.StateParams(0.1f, 0.3f, 31, 100),
                new JumpQualityIndicator.StateParams(0.3f, 0.5f, 101, 164),
                new JumpQualityIndicator.StateParams(0.5f, 1f, 281, 165)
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

    public void PlayQualityAnimation(float landingQuality)
    {
        EnableGraphics();
        // Red covers values below -0.1 (too early) and values of 0.5 or above (too late). After
        // that, above 0.3 is orange, above 0.1 yellow, and -0.1..0.1 green.
        if (landingQuality < -0.1 || landingQuality >= 0.5f)
        {
            jumpQualityText.text = (landingQuality >= 0.5f ? weakSentenceToLate : weakSentenceToEarly);
            animator.Play("red");
        }
        else if (landingQuality > 0.3f)
        {
            jumpQualityText.text = averageSentence;
            animator.Play("orange");
        }
        else if (landingQuality > 0.1f)
        {
            jumpQualityText.text = goodSentence;
            animator.Play("yellow");
        }
        else
        {
            jumpQualityText.text = excellentSentence;
            animator.Play("green");
        }

        // Passed unclamped with sign 1, so the band offsets alone set the direction; a value
        // outside -1..1 matches no band.
        indicator.PlayAnimation(landingQuality, 1);
    }

    public void OnAnimationEnd()
    {
        DisableGraphics();
    }

    public void DisableGraphics()
    {
        foreach (var graphic in graphicsObjects)
        {
            graphic.enabled = false;
        }
    }
    public void EnableGraphics()
    {
        foreach (var graphic in graphicsObjects)
        {
            graphic.enabled = true;
        }
    }
}
