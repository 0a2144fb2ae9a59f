/*
 * Drives navigation on the character-development screen between the root buttons, the clothes
 * buttons, the helmet, suit and ski grids, and the equipment and skills panels. It does this with
 * animator triggers and boolean flags that act as a small state machine. Handlers record the
 * pending destination and fire a trigger; FadeOutAnimationEnd later reads that flag to swap panels
 * and fade back in, or to hand over to the map. OnBackButtonPressed steps one clothes level
 * outward per press, and Update maps the mobile back key to the innermost open level. Handlers
 * rely on references cached by DefineConnections in Start.
 */
using UnityEngine;

public class CharacterDevelopmentController : MonoBehaviour
{
    /// <summary>
    /// These two animators get FadeIn and MainMenuOverlaySlideIn when the screen hands back to the
    /// map, so both must be assigned.
    /// </summary>
    public Animator mainMenuMapAnimator;
    public Animator mainMenuOverlayAnimator;
    /// <summary>
    /// Activated when entering and deactivated when leaving the equipment and skills menus, inside
    /// FadeOutAnimationEnd while the screen is faded out.
    /// </summary>
    public Transform equipmentPanel;
    public Transform skillsPanel;

    /// <summary>
    /// Records which clothes grid is open, so OnBackButtonPressed knows which hide trigger and
    /// raycast blocker to switch off.
    /// </summary>
    enum MENUS { HELMETS, SUITS, SKIS };

    /// <summary>
    /// Cached Canvas of this object; disabling it in FadeOutAnimationEnd hides the whole screen
    /// once the map takes over.
    /// </summary>
    private Canvas canvasRenderer;
	/// <summary>
	/// Map and overlay canvases, always switched together by DisableLowerCanvas and
	/// EnableLowerCanvas.
	/// </summary>
	private Canvas mapCanvas;
	private Canvas overlayCanvas;

    private Animator characterDevelopmentAnimator;

    private CanvasGroup helmetsGridCanvasGroup;
    private CanvasGroup suitsGridCanvasGroup;
    private CanvasGroup skisGridCanvasGroup;

    /// <summary>
    /// Back-navigation depth flags read by OnBackButtonPressed, which tests goBackToMap first, then
    /// goBackToCharacterDevelopment, then goBackToClothes; menuToHide names the grid that
    /// goBackToClothes refers to.
    /// </summary>
    private bool goBackToCharacterDevelopment = false;
    private bool goBackToClothes = false;
    private MENUS menuToHide;

    /// <summary>
    /// Pending transitions, each set together with a FadeOut trigger and cleared by the
    /// FadeOutAnimationEnd branch that handles it.
    /// </summary>
    private bool goToEquipmentMenu = false;
    private bool goToSkillsMenu = false;

    private bool goBackFromEquipmentMenu = false;
    private bool goBackFromSkillsMenu = false;

    /// <summary>
    /// True while the equipment or skills panel is open, so Update sends the back key to that
    /// panel's own back handler.
    /// </summary>
    private bool inEquipmentMenu = false;
    private bool inSkillsMenu = false;
    
    private SpineAttachmentController spineCharacterAttachmentController;
    private SpineAttachmentController spineCharacterHeadAttachmentController;
    private JumperSpineAnimationsController jumperSpineAnimationController;

    private SkinsMenuController skinMenuController;
    public GameObject buySkinButton;

    /// <summary>
    /// Starts true, so a back press on the root level fades the screen out and FadeOutAnimationEnd
    /// returns to the map.
    /// </summary>
    private bool goBackToMap = true;

    // Use this for initialization
    void Start ()
    {
        // DefineConnections must come first because the animation call uses the controller it
        // looks up.
        DefineConnections();
        jumperSpineAnimationController.PlayAnimation("shop_idle", true); 
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The mobile back key arrives as Escape. Only mobile players react, and only while
            // this canvas is shown and no object named IAPpanel(Clone) exists. An open equipment
            // or skills panel is closed before any clothes level is stepped back.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (GetComponent<Canvas>().enabled && GameObject.Find("IAPpanel(Clone)") == null)
                {
                    if (inEquipmentMenu)
                    {
                        OnEquipmentBackButtonClicked();
                    }
                    else if (inSkillsMenu)
                    {
                        OnSkillsBackButtonClicked();

                    }
                    else
                    {
                        OnBackButtonPressed();
                    }
                }
            }
        }
    }

    void DefineConnections()
    {
        // Each GameObject.Find name must match an active scene object when Start runs; Find
        // returns null otherwise and the chained GetComponent throws. SpineCharacter supplies both
        // an attachment controller and the animation controller.
        canvasRenderer = GetComponent<Canvas>();
        characterDevelopmentAnimator = GetComponent<Animator>();
        helmetsGridCanvasGroup = GameObject.Find("PickHelmetPanel").GetComponent<CanvasGroup>();
        suitsGridCanvasGroup = GameObject.Find("PickSuitsPanel").GetComponent<CanvasGroup>();
        skisGridCanvasGroup = GameObject.Find("PickSkisPanel").GetComponent<CanvasGroup>();
        spineCharacterAttachmentController = GameObject.Find("SpineCharacter").GetComponent<SpineAttachmentController>();
        spineCharacterHeadAttachmentController = GameObject.Find("SpineCharacterHead").GetComponent<SpineAttachmentController>();
        jumperSpineAnimationController = GameObject.Find("SpineCharacter").GetComponent<JumperSpineAnimationsController>();
        skinMenuController = GameObject.Find("SkinsMenuController").GetComponent<SkinsMenuController>();
        mapCanvas = GameObject.Find("UI_Canvas_Map").GetComponent<Canvas>();
		overlayCanvas = GameObject.Find("UI_Canvas_Overlay").GetComponent<Canvas>();
    }

    public void FadeOutAnimationEnd()
    {
        // Flags are tested in a fixed order with goBackToMap last. It stays true after
        // OnEquipmentButtonClicked or OnSkillsButtonClicked from the root, so testing it earlier
        // would leave for the map instead of opening the panel.
        if (goToEquipmentMenu)
        {
            equipmentPanel.gameObject.SetActive(true);
            characterDevelopmentAnimator.SetTrigger("FadeIn");
            goToEquipmentMenu = false;
        }
        else if (goBackFromEquipmentMenu)
        {
            equipmentPanel.gameObject.SetActive(false);
            characterDevelopmentAnimator.SetTrigger("FadeIn");
            goBackFromEquipmentMenu = false;
        }

        else if (goToSkillsMenu)
        {
            skillsPanel.gameObject.SetActive(true);
            characterDevelopmentAnimator.SetTrigger("FadeIn");
            goToSkillsMenu = false;
        }
        else if (goBackFromSkillsMenu)
        {
            skillsPanel.gameObject.SetActive(false);
            characterDevelopmentAnimator.SetTrigger("FadeIn");
            goBackFromSkillsMenu = false;
        }

        else if (goBackToMap)
        {
            mainMenuMapAnimator.SetTrigger("FadeIn");
			mainMenuOverlayAnimator.SetTrigger("MainMenuOverlaySlideIn");
			canvasRenderer.enabled = false;
        }
    }

    public void OnBackButtonPressed()
    {
        // Steps back one level. Example: root then Clothes sets goBackToCharacterDevelopment;
        // Helmets sets goBackToClothes. The first back press hides the helmet grid and restores
        // goBackToCharacterDevelopment. The next fades the clothes buttons and sets goBackToMap.
        // The last triggers FadeOut, and FadeOutAnimationEnd returns to the map.
        if (goBackToMap)
        {
            characterDevelopmentAnimator.SetTrigger("FadeOut");
        }
        else if (goBackToCharacterDevelopment)
        {
            goBackToMap = true;
            goBackToCharacterDevelopment = false;
            characterDevelopmentAnimator.SetTrigger("ClothesButtonsFadeOut");
        }
        else if (goBackToClothes)
        {
            // Turning blocksRaycasts off keeps the hidden grid from catching taps. The skis case
            // resets only the body attachment controller; the helmet and suit cases also reset the
            // head one.
            switch (menuToHide)
            {
                case MENUS.HELMETS:
                    characterDevelopmentAnimator.SetTrigger("HideHelmetsMenu");
                    helmetsGridCanvasGroup.blocksRaycasts = false;
                    spineCharacterAttachmentController.SetCurrentPlayerSkin();
                    spineCharacterHeadAttachmentController.SetCurrentPlayerSkin();
                    skinMenuController.ResetHighlight();
                    break;
                case MENUS.SUITS:
                    characterDevelopmentAnimator.SetTrigger("HideSuitsMenu");
                    suitsGridCanvasGroup.blocksRaycasts = false;
                    spineCharacterAttachmentController.SetCurrentPlayerSkin();
                    spineCharacterHeadAttachmentController.SetCurrentPlayerSkin();
                    skinMenuController.ResetHighlight();
                    break;
                case MENUS.SKIS:
                    characterDevelopmentAnimator.SetTrigger("HideSkisMenu");
                    skisGridCanvasGroup.blocksRaycasts = false;
                    spineCharacterAttachmentController.SetCurrentPlayerSkin();
                    skinMenuController.ResetHighlight();
                    break;
            }      
            // After a grid is hidden, the next back press goes to the clothes-buttons level.
            goBackToClothes = false;
            goBackToCharacterDevelopment = true;
            goBackToMap = false;
        }

        // The click sound plays on every call, whichever level was left, and the AudioController
        // is looked up by type each time.
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    public void OnClothesButtonClicked()
    {
        // Moves from the root buttons to the clothes buttons, so the next back press fades those
        // out instead of leaving for the map.
        characterDevelopmentAnimator.SetTrigger("ButtonsSlideOut");
        goBackToMap = false;
        goBackToCharacterDevelopment = true;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    public void OnEquipmentButtonClicked()
    {
        // Only starts the fade; the panel is activated later in FadeOutAnimationEnd once
        // goToEquipmentMenu is seen.
        characterDevelopmentAnimator.SetTrigger("FadeOut");
        goToEquipmentMenu = true;
        inEquipmentMenu = true;
        goBackToCharacterDevelopment = true;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    public void OnEquipmentBackButtonClicked()
    {
        // FadeOutAnimationEnd deactivates the panel after the fade, while inEquipmentMenu is
        // cleared now so Update stops routing the back key here.
        characterDevelopmentAnimator.SetTrigger("FadeOut");
        goBackFromEquipmentMenu = true;
        inEquipmentMenu = false;
        goBackToCharacterDevelopment = true;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    /// <summary>
    /// Same sequence as the equipment handlers, using skillsPanel and the skills flags.
    /// </summary>
    public void OnSkillsButtonClicked()
    {
        characterDevelopmentAnimator.SetTrigger("FadeOut");
        goToSkillsMenu = true;
        inSkillsMenu = true;
        goBackToCharacterDevelopment = true;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    public void OnSkillsBackButtonClicked()
    {
        characterDevelopmentAnimator.SetTrigger("FadeOut");
        goBackFromSkillsMenu = true;
        inSkillsMenu = false;
        goBackToCharacterDevelopment = true;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    /// <summary>
    /// Opens the helmet grid from the clothes buttons; the grid must accept raycasts while shown,
    /// and menuToHide tells the next back press which grid to close.
    /// </summary>
    public void OnHelmetsPanelClicked()
    {
        characterDevelopmentAnimator.SetTrigger("ClothesButtonsSlideOut");
        characterDevelopmentAnimator.SetTrigger("ShowHelmetsMenu");
        helmetsGridCanvasGroup.blocksRaycasts = true;
        goBackToMap = false;
        goBackToCharacterDevelopment = false;
        goBackToClothes = true;
        menuToHide = MENUS.HELMETS;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    /// <summary>
    /// Same as OnHelmetsPanelClicked, for the suits grid.
    /// </summary>
    public void OnSuitsPanelClicked()
    {
        characterDevelopmentAnimator.SetTrigger("ClothesButtonsSlideOut");
        characterDevelopmentAnimator.SetTrigger("ShowSuitsMenu");
        suitsGridCanvasGroup.blocksRaycasts = true;
        goBackToMap = false;
        goBackToCharacterDevelopment = false;
        goBackToClothes = true;
        menuToHide = MENUS.SUITS;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    /// <summary>
    /// Same as OnHelmetsPanelClicked, for the skis grid.
    /// </summary>
    public void OnSkisPanelClicked()
    {
        characterDevelopmentAnimator.SetTrigger("ClothesButtonsSlideOut");
        characterDevelopmentAnimator.SetTrigger("ShowSkisMenu");
        skisGridCanvasGroup.blocksRaycasts = true;
        goBackToMap = false;
        goBackToCharacterDevelopment = false;
        goBackToClothes = true;
        menuToHide = MENUS.SKIS;
        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);
    }

    /// <summary>
    /// Requests the purchase panel of the coin type; Update ignores the back key while an
    /// IAPpanel(Clone) object exists.
    /// </summary>
    public void OnCoinsCounterClick()
    {
        IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
    }

    /// <summary>
    /// Same as OnCoinsCounterClick, with the skill type.
    /// </summary>
    public void OnSpCounterClick()
    {
        IAPPanelController.CrateIAPPanel(IAPPanel.SKILL);
    }

    /// <summary>
    /// Uses a different sound from the navigation handlers and changes no state.
    /// </summary>
    public void PlaySoundOnAvatarClick()
    {
        FindObjectOfType<AudioController>().Play("button_and_swipe", null, true, false);
    }
    
    /// <summary>
    /// EnableLowerCanvas undoes this by turning both canvases back on.
    /// </summary>
    public void DisableLowerCanvas()
    {
        mapCanvas.enabled = false;
        overlayCanvas.enabled = false;
    }
    
    public void EnableLowerCanvas()
    {
        mapCanvas.enabled = true;
        overlayCanvas.enabled = true;
    }
}
