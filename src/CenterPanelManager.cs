/*
 * Base class for centred popup panels. Awake finds child components by fixed object names and
 * wires the accept and close buttons. Subclasses extend CreatePanelDependecies and override
 * OnAcceptButtonPressed. Once the disappear animation is triggered, isControllEnabled stays false
 * so later clicks are ignored. OnDisapearAnimationEnd then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CenterPanelManager : MonoBehaviour
{
    protected UnityAction okButtonAction;
    protected UnityAction closeButtonAction;

    protected Text titleText;
    protected Text acceptButtonText;
    protected Button acceptButton;
    protected Button closeButton;
    protected Image centerImage;
    protected Image backgroundImage;
    protected Animator animator;

    protected string backgroundImageObjectName = "PanelBackground";
    protected string closeButtonObjectName = "ClosePanelButton";
    protected string titleTextObjectName = "PanelTitleText";
    protected string imageObjectName = "PanelImage";
    protected string acceptButtonObjectName = "AcceptButton";
    protected string acceptButtonTextObjectName = "AcceptButtonText";

    /// <summary>
    /// Cleared by PlayDisapearAnimation and never set again, so a panel reacts to only one accept
    /// or close press.
    /// </summary>
    protected bool isControllEnabled = true;

    protected string disapearAnimationTriggerName = "DisapearAnimation";
    protected string apearAnimationTriggerName = string.Empty;

    protected virtual void Awake()
    {
        this.CreatePanelDependecies();
        this.SetButtonsListeners();
    }

    protected virtual void CreatePanelDependecies()
    {
        this.animator = this.GetComponent<Animator>();
        this.titleText = GetComponentFromChild.GetComponentFromNamedChild<Text>(this.gameObject, this.titleTextObjectName);
        this.acceptButtonText = GetComponentFromChild.GetComponentFromNamedChild<Text>(this.gameObject, this.acceptButtonTextObjectName);
        this.acceptButton = GetComponentFromChild.GetComponentFromNamedChild<Button>(this.gameObject, this.acceptButtonObjectName);
        this.closeButton = GetComponentFromChild.GetComponentFromNamedChild<Button>(this.gameObject, this.closeButtonObjectName);
        this.centerImage = GetComponentFromChild.GetComponentFromNamedChild<Image>(this.gameObject, this.imageObjectName);
        this.backgroundImage = GetComponentFromChild.GetComponentFromNamedChild<Image>(this.gameObject, this.backgroundImageObjectName);
    }

    protected void SetButtonsListeners()
    {
        this.AddListenerToAcceptButton();
        this.AddListeenerToCloseButton();
    }

    protected void AddListenerToAcceptButton()
    {
        // Missing named children are allowed here; their lookups simply leave the field null.
        if (this.acceptButton != null)
        {
            this.acceptButton.onClick.AddListener(this.OnAcceptButtonPressed);
        }
    }

    protected void AddListeenerToCloseButton()
    {
        if (this.closeButton != null)
        {
            this.closeButton.onClick.AddListener(this.OnCloseButtonPressed);
        }
    }

    protected bool IsControllEnabled()
    {
        return this.isControllEnabled;
    }

    protected virtual  void OnCloseButtonPressed()
    {
        if (this.IsControllEnabled())
        {
            this.PlayDisapearAnimation();
        }
    }

    protected void PlayDisapearAnimation()
    {
        try
        {
            this.isControllEnabled = false;
            this.animator.SetTrigger(this.disapearAnimationTriggerName);
        }
        catch //If animator not exists
        {
            Destroy(this.gameObject);
        }
    }

    protected virtual void OnAcceptButtonPressed()
    {

    }


    protected void SetPanelTitle(string textToSet)
    {
        if (this.titleText != null)
        {
            this.titleText.text = textToSet;
        }
    }

    protected void SetAcceptButtonText(string textToSet)
    {
        if (this.acceptButtonText != null)
        {
            this.acceptButtonText.text = textToSet;
        }
    }

    protected void SetPanelImage(Sprite spriteToSet)
    {
        if(this.centerImage != null)
        {
            this.centerImage.sprite = spriteToSet;
            // SetNativeSize resizes the image to the new sprite's pixel size.
            this.centerImage.SetNativeSize();
        }
    }

    /// <summary>
    /// Unlike the listener helpers, this and the two action setters below expect the button to
    /// exist.
    /// </summary>
    protected void DeactivateCloseButton()
    {
        this.closeButton.gameObject.SetActive(false);
    }

    public void SetOnCancelButtonAction(UnityAction action)
    {
        // Added alongside the built-in listener and not gated by IsControllEnabled, so it runs on
        // every click.
        this.closeButton.onClick.AddListener(action);
    }

    public void SetOnOkButtonAction(UnityAction action)
    {
        this.acceptButton.onClick.AddListener(action);
    }

    public virtual void OnApearAnimationEnd()
    {
        Debug.Log("Center panel apeared");
    }

    public virtual void OnDisapearAnimationStart()
    {
        Debug.Log("Center panel disapear animation");
    }

    public virtual void OnDisapearAnimationEnd()
    {
        Destroy(this.gameObject);
    }
}
