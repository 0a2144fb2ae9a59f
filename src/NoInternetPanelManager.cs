/*
 * Builds a centered no-internet message on CenterPanelManager. Awake fills the title and button
 * from localized text, loads the artwork sprite and hides the close button. It destroys itself if
 * another such panel already exists. Accept and close both run the base close behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoInternetPanelManager : CenterPanelManager
{
    LanguageController languageController;
    protected string titleTextSectionName = "NoInternetTitle";
    protected string acceptButtonTextSectionName = "NoInternetButton";
    protected string imageResourcePath = "artwork_no_internet";

    protected override void Awake()
    {
        base.Awake();
        InitializePanel();
        CheckForPanelAlreadyExists();
    }

    protected void CheckForPanelAlreadyExists()
    {
        // FindObjectsOfType includes this instance, so a count above one means a duplicate, and
        // the one whose Awake runs later removes itself.
        NoInternetPanelManager[] noInternetPanels = FindObjectsOfType<NoInternetPanelManager>();
        if (noInternetPanels.Length > 1)
        {
            Destroy(gameObject);
        }
    }

    protected override void CreatePanelDependecies()
    {
        base.CreatePanelDependecies();
        languageController = FindObjectOfType<LanguageController>();
    }

    protected void InitializePanel()
    {
        SetPanelTitle();
        SetAcceptButtonText();
        SetPanelImage();
        DeactivateCloseButton();
    }

    protected void SetPanelTitle()
    {
        // Reads languageController, which is assigned in CreatePanelDependecies, so that method
        // must have run before InitializePanel.
        string panelTitle = languageController.GetLocalizedStringWithNewLineCharacters(titleTextSectionName);
        SetPanelTitle(panelTitle);
    }

    protected void SetAcceptButtonText()
    {
        string panelTitle = languageController.GetLocalizedStringWithNewLineCharacters(acceptButtonTextSectionName);
        SetAcceptButtonText(panelTitle);
    }

    protected void SetPanelImage()
    {
        Sprite imageSprite = Resources.Load<Sprite>(imageResourcePath);
        SetPanelImage(imageSprite);
    }

    protected override void OnAcceptButtonPressed()
    {
        base.OnCloseButtonPressed();
    }

    protected override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
    }
}
