/*
 * Runs the locked-hill info panel: it is shown through an animator trigger with a sound, hidden
 * through another trigger or the Escape key on Android and the Windows editor, and its button
 * opens the skill purchase panel.
 */
using UnityEngine;

public class HillJumpInfoLocked : MonoBehaviour {

    private Animator animator;
    private Canvas canvas;

    void Start()
    {
        // Both are cached in Start, so Show and Hide work only after Start has run.
        animator = GetComponent<Animator>();
        canvas = GetComponent<Canvas>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Alpha 1 means the panel is fully shown; Escape is ignored while it is hidden or
                // fading.
                if (GetComponent<CanvasGroup>().alpha == 1)
                {
                    HideLockedHillInfo();
                }
            }
        }
    }

    public void ShowLockedHillInfo()
    {
        // The canvas is enabled before the trigger so the show animation is visible; hiding leaves
        // it enabled and relies on the animation.
        canvas.enabled = true;
        GameObject.FindObjectOfType<AudioController>().Play("button_and_swipe");
        animator.SetTrigger("ShowLockedHillPanel");
    } 

    public void HideLockedHillInfo()
    {
        GameObject.FindObjectOfType<AudioController>().Play("snd_button");
        animator.SetTrigger("HideLockedHillPanel");
    }

    public void OnButtonClick()
    {
        // Opens the purchase panel with the SKILL option.
        IAPPanelController.CrateIAPPanel(IAPPanel.SKILL);
    }
}
