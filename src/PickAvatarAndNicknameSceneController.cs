/*
 * Runs the scene where the player picks a gender and nickname before moving on. Start resolves
 * scene objects by name, applies the saved gender and name, and sets a flag on Globals. Gender
 * buttons set animator triggers and choosenCharacter; clicking the input field marks an edit and
 * clears acceptance, and OnInputEnd uppercases and validates the name, showing or shaking a
 * message box on failure. Ready skips the server when nothing was edited, otherwise registers or
 * renames the user through ServerCommunication, whose responses come back here to save, show
 * errors or load the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickAvatarAndNicknameSceneController : MonoBehaviour, IServerResponse
{
    private UserPreferences userPreferences;
    private LanguageController languageController;
    private Globals globals;
    public Animator pickAvatarAnimator;

    #region Buttons and inputs
    private ValidateNickname nicknameValidation;
    private Text nicknameMessageBoxText;
    private Image blockInputPanel;
    private LoadingCanvasController loadingCanvasController;
    private InputField nicknameInputField;
    /// <summary>
    /// Uppercased name from the last OnInputEnd; this is what is sent and saved.
    /// </summary>
    private string inputNickname;
    private PickCharacterController maleCharacter;
    private PickCharacterController femaleCharacter;
    /// <summary>
    /// 0 is male and 1 is female; it starts from the saved gender and changes when a character
    /// button is clicked.
    /// </summary>
    private int choosenCharacter;
    /// <summary>
    /// Localization key for the default name.
    /// </summary>
    private string defaultNameSection = "defaultName";
    #endregion
    #region Flags

    private bool isFirstRun;
    /// <summary>
    /// True only after local validation passes; cleared on edit, failed validation and server
    /// rejection.
    /// </summary>
    private bool playerNicknameAccepted;
    /// <summary>
    /// Set on the first click into the input field and never cleared; while false, Ready skips
    /// validation and the server.
    /// </summary>
    private bool isAnyChange;
    #endregion
    #region Server communication
    private ServerCommunication serverCommunication;
    private HttpResponse responseRecived;
    #endregion

    // Use this for initialization
    void Start()
    {
        // Must run first, as the following calls use the fields it fills.
        DefineConnections();
        SelectInitialGender();
        SetUserNameToInputField();
        globals.returnedFromChangeNameScene = true;
        RODO.TryOpenRODOPanel();
    }

    protected void SetUserNameToInputField()
    {
        // A saved name is shown as is; an empty one is replaced by the localized default.
        if (userPreferences.playerData.playerName != string.Empty)
        {
            nicknameInputField.text = userPreferences.playerData.playerName;
        }
        else
        {
            SetDefaultUserNameToInputField();
        }
    }

    /// <summary>
    /// SetUserNameToInputField jest wywoływane po tym, gdy językami wczytane zostaną np. polskie napisy, ale w tym czasie pole input field jest dawno wczytane
    /// dlatego trzeba je wczytać jeszcze raz
    /// </summary>
    protected void SetDefaultUserNameToInputField()
    {
        LanguageController languageController = FindObjectOfType<LanguageController>();
        var text = languageController.GetLocalizedString(this.defaultNameSection);

        nicknameInputField.text = text;
    }

    private void DefineConnections()
    {
        // GameObject.Find matches exact names of active objects; a missing one makes GetComponent
        // throw a NullReferenceException.
        maleCharacter = GameObject.Find("MaleCharacter").GetComponent<PickCharacterController>();
        femaleCharacter = GameObject.Find("FemaleCharacter").GetComponent<PickCharacterController>();
        nicknameInputField = GameObject.Find("NicknameInputField").GetComponent<InputField>();
        userPreferences = GameObject.Find("Utilities").GetComponent<UserPreferences>();
        globals = FindObjectOfType<Globals>();
        loadingCanvasController = GameObject.Find("LoadingCanvas").GetComponent<LoadingCanvasController>();
        languageController = FindObjectOfType<LanguageController>();
        serverCommunication = GetComponent<ServerCommunication>();
        nicknameValidation = GetComponent<ValidateNickname>();
        nicknameMessageBoxText = GameObject.Find("NicknameMessageBoxText").GetComponent<Text>();
        blockInputPanel = GameObject.Find("BlockInputPanel").GetComponent<Image>();
    }

    private void SelectInitialGender()
    {
        // Male needs no trigger because choosenCharacter starts at 0.
        if (userPreferences.playerData.playerGender == Globals.GENDER.FEMALE)
        {
            pickAvatarAnimator.SetTrigger("FemaleCharacterSelected");
            choosenCharacter = 1;
        }
    }

    public void OnMaleCharacterClick()
    {
        // The opposite trigger is reset so a pending one cannot fire after this choice.
        pickAvatarAnimator.ResetTrigger("FemaleCharacterSelected");
        pickAvatarAnimator.SetTrigger("MaleCharacterSelected");
        choosenCharacter = 0;
    }

    public void OnFemaleCharacterClick()
    {
        pickAvatarAnimator.ResetTrigger("MaleCharacterSelected");
        pickAvatarAnimator.SetTrigger("FemaleCharacterSelected");
        choosenCharacter = 1;
    }

    #region InputField handling
    public void OnInputFieldPointerClick()
    {
        this.isAnyChange = true;

        // Hides any message and revokes acceptance, so Ready validates again.
        pickAvatarAnimator.ResetTrigger("ShowMessageBox");
        pickAvatarAnimator.SetTrigger("HideMessageBox");

        playerNicknameAccepted = false;
    }

    public void OnInputEnd()
    {
        // The uppercased text is written back so the field shows what will be sent; "ana" becomes
        // "ANA".
        inputNickname = nicknameInputField.text.ToUpper();
        nicknameInputField.text = inputNickname;
        // An empty message from Validate means the name passed.
        string message = nicknameValidation.Validate(inputNickname);

        if (message == string.Empty) // imię akceptowane 
        {
            playerNicknameAccepted = true;
        }
        else
        {
            //animacja pojawiania się komunikatu
            nicknameMessageBoxText.text = message;
            AnimatorStateInfo stateInfo = pickAvatarAnimator.GetCurrentAnimatorStateInfo(1); // warstwa druga - MessageLayer
            // If the box is already shaking, it shakes again instead of being shown anew.
            if (stateInfo.IsName("ShakeMessageBox"))
            {
                pickAvatarAnimator.ResetTrigger("ShowMessageBox");
                pickAvatarAnimator.ResetTrigger("HideMessageBox");
                pickAvatarAnimator.SetTrigger("ShakeMessageBox");
            }
            else
            {
                pickAvatarAnimator.ResetTrigger("HideMessageBox");
                pickAvatarAnimator.SetTrigger("ShowMessageBox");
            }
            playerNicknameAccepted = false;
        }
    }
    #endregion

    public void OnReadyButtonClick()
    {
        // Paths: no edit saves gender and loads the next scene; edited but not accepted validates
        // now and needs another press; accepted goes to the server.
        if (!isAnyChange)
        {
            SaveCurrentGender();
            LoadNextScene();
        }
        else if (!playerNicknameAccepted)
        {
            OnInputEnd();
        }
        else
        {
            OnReadyButtonClickedAndNicknameAccepted();
        }
    }

    protected void OnReadyButtonClickedAndNicknameAccepted()
    {
        SaveCurrentGender();
        // Both paths set this object as the response handler before sending, so the callbacks
        // below receive the reply.
        if (!globals.ServerLoggedIn)
        {
            // gra wcześniej miała problemy z łączeniem, teraz nowy użytkownik przy entry -> ma wybrać postacie -> serwer musi zarejestrować użytkownika -> wysyłana jest
            // wiadomość register
            serverCommunication.serverResponse = this;
            serverCommunication.RegisterUser(inputNickname);
        }
        else
        {
            serverCommunication.serverResponse = this;
            OnUserChangeNameAndGender();
        }
        if (this.blockInputPanel != null)
        {
            // Blocks input until a response callback clears it.
            blockInputPanel.raycastTarget = true;
        }
    }

    private void OnUserChangeNameAndGender()
    {
        SaveCurrentGender();
        serverCommunication.SetNewUserName(inputNickname);
    }

    private void LoadNextScene()
    {
        // Example: tutorial not shown and gameRuns 1 loads the tutorial; gameRuns 3 loads the main
        // menu but still marks the tutorial shown so it is never offered later.
        if (!userPreferences.playerData.tutorialShown && userPreferences.playerData.gameRuns <= 1)
        {
            userPreferences.playerData.tutorialShown = true;
            userPreferences.Save(false);
            loadingCanvasController.StartLoadingCanvasAnimation("TutorialScene");
        }
        else if (!userPreferences.playerData.tutorialShown && userPreferences.playerData.gameRuns > 1)
        {
            userPreferences.playerData.tutorialShown = true;
            userPreferences.Save(false);
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }
        else
        {
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }
    }

    protected void SaveCurrentGender()
    {
        if (choosenCharacter == 1)
        {
            userPreferences.playerData.playerGender = Globals.GENDER.FEMALE;
        }
        else
        {
            userPreferences.playerData.playerGender = Globals.GENDER.MALE;
        }
        userPreferences.Save(false);
    }

    protected void SaveUserName()
    {
        userPreferences.playerData.playerName = inputNickname;
        userPreferences.Save(false);
    }


    public void OnLoginResponse(LOGIN_RESPONSE response)
    {

    }

    public void OnRegisterResponse(REGISTER_RESPONSE response)
    {
        // Network failure lets OK continue to the next scene without saving the name and leaves
        // ServerLoggedIn false; other non-success replies only unblock input.
        if (response == REGISTER_RESPONSE.NO_INTERNET || response == REGISTER_RESPONSE.NETWORK_ERROR)
        {
            GameObject noNetworkPanel = Instantiate(Resources.Load("UI/UI_NoInternetPanel")) as GameObject;
            NoInternetPanelManager panelManager = noNetworkPanel.GetComponent<NoInternetPanelManager>();
            panelManager.SetOnOkButtonAction(LoadNextScene);
            //wyświetlenie komunikatu o braku internetu
        }
        else if (response == REGISTER_RESPONSE.SUCCESS)
        {
            // Marks login so a later Ready uses the rename path.
            globals.ServerLoggedIn = true;
            SaveUserName();
            LoadNextScene();
        }
        if (this.blockInputPanel != null)
        {
            blockInputPanel.raycastTarget = false;
        }
    }

    public void OnUsernameChangeResponse(NEW_USERNAME_RESPONSE response)
    {
        string textField = string.Empty;
        // The name is stored locally only after the server accepts it.
        if (response == NEW_USERNAME_RESPONSE.SUCCESS)
        {
            SaveUserName();
            LoadNextScene();
        }
        else if (response == NEW_USERNAME_RESPONSE.BAD_WORDS)
        {
            textField = languageController.GetLocalizedString("NicknameRegistration_BadWords");
            nicknameMessageBoxText.text = textField;
            pickAvatarAnimator.ResetTrigger("HideMessageBox");
            pickAvatarAnimator.SetTrigger("ShowMessageBox");
            // Clearing acceptance makes the next Ready validate locally again before resending.
            playerNicknameAccepted = false;
        }
        else if (response == NEW_USERNAME_RESPONSE.NICKNAME_TAKEN)
        {
            textField = languageController.GetLocalizedString("NicknameRegistration_NicknameTaken");
            nicknameMessageBoxText.text = textField;
            pickAvatarAnimator.ResetTrigger("HideMessageBox");
            pickAvatarAnimator.SetTrigger("ShowMessageBox");
            playerNicknameAccepted = false;
        }
        else if (response == NEW_USERNAME_RESPONSE.HTTP_ERROR)
        {
            // On HTTP or network errors, OK continues without saving the new name.
            GameObject serverProblemPanel = Instantiate(Resources.Load("UI/UI_ServerProblemPanel")) as GameObject;
            ServerProblemPanelManager panelManager = serverProblemPanel.GetComponent<ServerProblemPanelManager>();
            panelManager.SetOnOkButtonAction(LoadNextScene);
        }
        else if (response == NEW_USERNAME_RESPONSE.NETWORK_ERROR)
        {
            GameObject noNetworkPanel = Instantiate(Resources.Load("UI/UI_NoInternetPanel")) as GameObject;
            NoInternetPanelManager panelManager = noNetworkPanel.GetComponent<NoInternetPanelManager>();
            panelManager.SetOnOkButtonAction(LoadNextScene);
        }
        // Input is unblocked for every response.
        if (this.blockInputPanel != null)
        {
            blockInputPanel.raycastTarget = false;
        }
    }
}
