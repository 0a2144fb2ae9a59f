/*
 * A CenterPanelManager for server-problem errors. Awake runs the base setup, fills the title and
 * button text from localized strings, loads the image from Resources and hides the close button.
 * It then destroys itself if another instance already exists. Both accept and close go to the base
 * close handler.
 */
using UnityEngine;

public class ServerProblemPanelManager : CenterPanelManager {

    private LanguageController languageController;

    /// <summary>
    /// These are section names in the language data and a sprite path under Resources.
    /// </summary>
    protected string titleTextSectionName = "ServerProblemTitle";
    protected string acceptButtonTextSectionName = "ServerProblemButton";
    protected string imageResourcePath = "artwork_server_problem";

    // Use this for initialization
    protected override void Awake () {
        base.Awake();
        // InitializePanel reads languageController, which is assigned in the
        // CreatePanelDependecies override.
        InitializePanel();
        // This check runs after initialization, so a duplicate fills its panel before it is
        // destroyed. The count includes this instance, so more than one means another panel
        // exists.
        CheckForPanelAlreadyExists();
    }

    protected void CheckForPanelAlreadyExists()
    {
        var objects = FindObjectsOfType<ServerProblemPanelManager>();
        if (objects.Length > 1)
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
        var title = languageController.GetLocalizedStringWithNewLineCharacters(titleTextSectionName);
        SetPanelTitle(title);
    }

    protected void SetAcceptButtonText()
    {
        var text = languageController.GetLocalizedStringWithNewLineCharacters(acceptButtonTextSectionName);
        SetAcceptButtonText(text);
    }

    protected void SetPanelImage()
    {
        var image = Resources.Load<Sprite>(imageResourcePath);
        SetPanelImage(image);
    }

    protected override void OnAcceptButtonPressed()
    {
        // Accepting is handled the same way as closing.
        base.OnCloseButtonPressed();
    }

    protected override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
    }
}
