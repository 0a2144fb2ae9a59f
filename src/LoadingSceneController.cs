/*
 * Runs the loading scene's startup. It finds its collaborators, signs in to Google Play Games (or
 * simulates a successful sign-in in the editor), and counts the game run. It then logs in to the
 * game server and picks the next scene from the result. Before calling LoginUser it sets itself as
 * serverCommunication's response handler, so the login result comes back through OnLoginResponse.
 * Each handled outcome ends by starting the loading canvas toward MainMenu or
 * SelectAvatarAndNicknameScene.
 */
using UnityEngine;

using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class LoadingSceneController : MonoBehaviour, IServerResponse {

    private UserPreferences userPreferences;
    private Globals globals;
    private LoadingCanvasController loadingCanvasController;
    private ServerCommunication serverCommunication;

#pragma warning disable CS0414
    private HttpResponse httpResponse;
    private NetworkUserPreferences receivedUserPreferences;
#pragma warning restore CS0414

    private void Start() {
        // DefineConnections must run first, because the later steps dereference the fields it
        // fills.
        DefineConnections();
        InitializePlayGames();
        IncrementGamesRuns();
    }

    private void DefineConnections() {
        loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
        userPreferences = FindObjectOfType<UserPreferences>();
        globals = FindObjectOfType<Globals>();
        serverCommunication = GetComponent<ServerCommunication>();

    }

    private void InitializePlayGames() {

        // In the editor the real sign-in is skipped and a fixed local name and id are used
        // instead.
        if (Application.isEditor) {
            SimulatePlayGamesLoginSuccess();
        } else {
            SignInPlayGames();
        }
    }

    protected void IncrementGamesRuns() {
        // Unlike the sign-in handlers, this step tolerates a missing UserPreferences.
        if (userPreferences != null) {
            userPreferences.playerData.gameRuns++;
        }
    }

    // Google Play Services

    private void SignInPlayGames() {

        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(SignInCallback);
    }

    public void SignInCallback(bool success) {

        if (success) {
            OnPlayGamesLoginSuccess();
        } else {
            OnPlayGamesLoginFailure();
        }
    }

    protected void OnPlayGamesLoginSuccess() {

        // A name the player already has is kept; only an empty name is replaced by the upper-cased
        // Play Games user name.
        if (userPreferences.playerData.playerName == string.Empty) {
            userPreferences.playerData.playerName = Social.localUser.userName.ToUpper();
        }

        userPreferences.playerData.userId = StringFormater.FormatStringToId(Social.localUser.id);

        globals.googlePlayLoggedIn = true;

        serverCommunication.serverResponse = this;
        serverCommunication.LoginUser();
    }

    protected void OnPlayGamesLoginFailure() {
        // The flag is cleared and saved before switching scenes, so this routing to avatar
        // selection happens only once.
        if (userPreferences.playerData.isNewValidateMethodRequired) {

            userPreferences.playerData.isNewValidateMethodRequired = false;
            userPreferences.Save(false);

            loadingCanvasController.StartLoadingCanvasAnimation("SelectAvatarAndNicknameScene");

        } else {
            loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
        }
        
    }

    protected void SimulatePlayGamesLoginSuccess() {

        userPreferences.playerData.playerName = "localUser";
        userPreferences.playerData.userId = "8347847";

        globals.googlePlayLoggedIn = true;

        serverCommunication.serverResponse = this;
        serverCommunication.LoginUser();
    }

    public void OnLoginResponse(LOGIN_RESPONSE response) {

        switch (response) {
            // The server does not know the user, so preferences are saved and the player is sent
            // to pick an avatar and nickname.
            case LOGIN_RESPONSE.USER_NOT_EXISTS:
                userPreferences.Save(false);
                loadingCanvasController.StartLoadingCanvasAnimation("SelectAvatarAndNicknameScene");
                break;

            case LOGIN_RESPONSE.NETWORK_ERROR:
            // Network and HTTP errors share one path that mirrors the Play Games failure routing,
            // clearing the one-time flag when it is set.
            case LOGIN_RESPONSE.HTTP_ERROR:

                if (userPreferences.playerData.isNewValidateMethodRequired) {

                    loadingCanvasController.StartLoadingCanvasAnimation("SelectAvatarAndNicknameScene");

                    userPreferences.playerData.isNewValidateMethodRequired = false;
                    userPreferences.Save(false);

                } else {

                    userPreferences.Save(false);
                    loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
                }
                break;

            case LOGIN_RESPONSE.SUCCESS:
                // Only a successful login marks the server as logged in. A response value not
                // listed in this switch starts no scene transition.
                globals.ServerLoggedIn = true;
                loadingCanvasController.StartLoadingCanvasAnimation("MainMenu");
                break;
        }        
    }

    /// <summary>
    /// Left empty: only login responses matter here, and this method exists to satisfy
    /// IServerResponse.
    /// </summary>
    public void OnRegisterResponse(REGISTER_RESPONSE response) {

    }

    public void OnUsernameChangeResponse(NEW_USERNAME_RESPONSE response) {

    }
}
