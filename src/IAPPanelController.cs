/*
 * Runs the in-app purchase window, which holds three pages (coins, skills, VIP), each paired with
 * a tab button. CrateIAPPanel reuses a controller already in the scene or instantiates the prefab.
 * It then calls InitializeIAP, which snaps the chosen page and button into their shown state
 * without a fade. After that, the three click handlers cross-fade from the current page to the
 * requested one, and activePanel and activeButton track which pair is shown. The window registers
 * with the back manager on Start, fades out on back, and unregisters when destroyed.
 */
using UnityEngine;

public class IAPPanelController : MonoBehaviour, IBackAction
{
    public GameObject CoinsPanel;
    public GameObject SkillsPanel;
    public GameObject VIPPanel;

    public GameObject CoinsButton;
    public GameObject SkillsButton;
    public GameObject VIPButton;

    /// <summary>
    /// Null until InitializeIAP first runs, and each click handler dereferences them, so
    /// InitializeIAP must be called before any tab click.
    /// </summary>
    private GameObject activePanel;
    private GameObject activeButton;

    // Use this for initialization
    void Start()
    {
        GetComponent<CanvasPanelAnimation>().FadeIn(0.1f, 0.35f);
        Globals.instance.backManager.RegisterObject(this);
    }

    public static IAPPanelController CrateIAPPanel(IAPPanel panelToOpen = IAPPanel.COIN)
    {
        // Only one window is kept: an existing one is reused and just switched to the requested
        // page instead of a second copy being created.
        var newIAPpanelController = FindObjectOfType<IAPPanelController>();

        if (newIAPpanelController == null)
        {
            GameObject newIAPPanel = Instantiate(Resources.Load("UI/NewIAPpanel")) as GameObject;
            newIAPpanelController = newIAPPanel.GetComponent<IAPPanelController>();
        }

        newIAPpanelController.InitializeIAP(panelToOpen);

        return newIAPpanelController;
    }

    public void InitializeIAP(IAPPanel panelToOpen)
    {
        // The previous pair is captured so it can be reset only when the page actually changes; on
        // the first call both are null and the reset is skipped.
        GameObject previousPanel = activePanel;
        GameObject previousButton = activeButton;

        switch (panelToOpen)
        {
            case IAPPanel.COIN:
                activePanel = CoinsPanel;
                activeButton = CoinsButton;
                break;
            case IAPPanel.SKILL:
                activePanel = SkillsPanel;
                activeButton = SkillsButton;
                break;
            case IAPPanel.VIP:
                activePanel = VIPPanel;
                activeButton = VIPButton;
                break;
        }

        // activeOnStart is cleared on the old button and set on the new one, so the flag follows
        // the selected tab.
        if (previousPanel != null && previousPanel != activePanel)
        {
            previousPanel.GetComponent<CanvasPanelAnimation>().SetAnimationProgress(0);
            previousButton.GetComponent<AnimateCustomButton>().activeOnStart = false;
            previousButton.GetComponent<AnimateCustomButton>().SetAnimationProgress(false);
        }

        activePanel.GetComponent<CanvasPanelAnimation>().SetAnimationProgress(1);
        activeButton.GetComponent<AnimateCustomButton>().activeOnStart = true;
        activeButton.GetComponent<AnimateCustomButton>().SetAnimationProgress(true);
    }

    public void OnCoinsButtonClick()
    {
        // Clicks are ignored while any tab button is mid-animation, so a new transition cannot
        // start over an unfinished one; a click on the tab already shown does nothing.
        if (IsAnimating())
            return;

        if (activePanel != CoinsPanel)
        {
            activePanel.GetComponent<CanvasPanelAnimation>().FadeOut(0f, 0.2f);
            CoinsPanel.GetComponent<CanvasPanelAnimation>().FadeIn(0.25f, 0.6f);

            activeButton.GetComponent<AnimateCustomButton>().DisableButton();
            CoinsButton.GetComponent<AnimateCustomButton>().EnableButton();

            activePanel = CoinsPanel;
            activeButton = CoinsButton;
        }
    }

    public void OnSkillsButtonClick()
    {
        if (IsAnimating())
            return;

        if (activePanel != SkillsPanel)
        {
            activePanel.GetComponent<CanvasPanelAnimation>().FadeOut(0f, 0.2f);
            SkillsPanel.GetComponent<CanvasPanelAnimation>().FadeIn(0.25f, 0.6f);

            activeButton.GetComponent<AnimateCustomButton>().DisableButton();
            SkillsButton.GetComponent<AnimateCustomButton>().EnableButton();

            activePanel = SkillsPanel;
            activeButton = SkillsButton;
        }
    }

    public void OnVIPButtonClick()
    {
        if (IsAnimating())
            return;

        if (activePanel != VIPPanel)
        {
            activePanel.GetComponent<CanvasPanelAnimation>().FadeOut(0f, 0.2f);
            VIPPanel.GetComponent<CanvasPanelAnimation>().FadeIn(0.25f, 0.6f);

            activeButton.GetComponent<AnimateCustomButton>().DisableButton();
            VIPButton.GetComponent<AnimateCustomButton>().EnableButton();

            activePanel = VIPPanel;
            activeButton = VIPButton;
        }
    }


    bool IsAnimating()
    {
        if (CoinsButton.GetComponent<AnimateCustomButton>().isAnimating ||
            SkillsButton.GetComponent<AnimateCustomButton>().isAnimating ||
            VIPButton.GetComponent<AnimateCustomButton>().isAnimating)
            return true;

        return false;
    }

    public void OnBackAction()
    {
        // Back only starts the fade-out; unregistering happens separately in OnDestroy.
        GetComponent<CanvasPanelAnimation>().FadeOut(0.1f, 0.35f);
    }

    void OnDestroy()
    {
        Globals.instance.backManager.UnregisterObject(this);
    }
}
