/*
 * Sends a grid panel's HTTP requests for its tournament and routes the replies back to the
 * OnlineTournamentGridPanel on the same GameObject. Each request carries the ios flag, the
 * player's user id and the tournament id as JSON and names this component as sender.
 * HttpNetworkManager later hands the HttpResponse to OnMessageReceived, which dispatches on the
 * request type and on success or error. The panel adds this component itself when it first needs
 * it.
 */
using UnityEngine;

public class OnlineTournamentGridPanelNetworking : MonoBehaviour, INetworkReciver {

    HttpResponse httpResponse;
    OnlineTournamentGridPanel gridPanel;

    /// <summary>
    /// The panel must already be on this GameObject, since every response handler calls it through
    /// this reference.
    /// </summary>
    void Awake() {
        gridPanel = GetComponent<OnlineTournamentGridPanel>();
    }

    /// <summary>
    /// The reply arrives asynchronously in OnMessageReceived and ends up in the panel's
    /// InitializePanelWithTournamentGameData.
    /// </summary>
    public void GetTournamentGame(int tournamentId) {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.GetTournamentGame;
        request.sender = this;

        NetworkGetTournamentGame networkData = new NetworkGetTournamentGame();
        networkData.ios = Singleton<Globals>.instance.ios;
        networkData.user_id = FindObjectOfType<UserPreferences>().playerData.userId;
        networkData.tournament = tournamentId;
        request.data = JsonUtility.ToJson(networkData);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    public void RegisterUserToTournament(int tournamentId) {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.RegisterToTournament;
        request.sender = this;

        NetworkRegisterToTournament newtorkData = new NetworkRegisterToTournament();
        newtorkData.ios = Singleton<Globals>.instance.ios;
        newtorkData.user_id = FindObjectOfType<UserPreferences>().playerData.userId;
        newtorkData.tournament = tournamentId;
        request.data = JsonUtility.ToJson(newtorkData);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    void UnregisterUserFromTournament(int tournamentId) {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.ForgetOnlineTournament;
        request.sender = this;

        NetworkForgetTournamentOnline networkData = new NetworkForgetTournamentOnline();
        networkData.user_id = FindObjectOfType<UserPreferences>().playerData.userId;
        networkData.ios = Singleton<Globals>.instance.ios;
        networkData.tournament = tournamentId;
        request.data = JsonUtility.ToJson(networkData);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    /// <summary>
    /// Request types other than the three sent here are ignored.
    /// </summary>
    public void OnMessageReceived(HttpResponse response) {
        httpResponse = response;

        switch (response.requestType) {
            case HttpRequestType.GetTournamentGame: {
                if (response.IsError()) {
                    OnGetTournamentGameError(response);
                } else {
                    OnGetTournamentGame(response);
                }
                break;
            }
            case HttpRequestType.RegisterToTournament: {
                if (response.IsError()) {
                    OnRegisterToTournamentError(response);
                } else {
                    OnRegisterToTournamentSuccess(response);
                }
                break;
            }
            case HttpRequestType.ForgetOnlineTournament: {
                if (response.IsError()) {
                    OnUnregisterFromTournamentError(response);
                } else {
                    OnUnregisterFromTournamentSuccess(response);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Decodes the game room and lets the panel choose among GetPrize, WaitForPrize, NextRoundInfo
    /// and Jump.
    /// </summary>
    void OnGetTournamentGame(HttpResponse response) {
        NetworkGameRoomData gameRoomData = JsonDecoder.FromJson<NetworkGameRoomData>(response.data);
        gridPanel.InitializePanelWithTournamentGameData(gameRoomData);
    }
    /// <summary>
    /// A negative result code sends a forget request for this tournament, and its success path
    /// refunds the entry price through the panel.
    /// </summary>
    void OnGetTournamentGameError(HttpResponse response) {
        HttpResponse.DataError errorData = response.GetDataError();
        if (errorData.result < 0) {
            int tournamentId = gridPanel.GetTournamentData().id;
            UnregisterUserFromTournament(tournamentId);
        }
        // Counted on any error, so the lobby is set up and its panels are not initialized again.
        gridPanel.tournamentCanvasController.IncrementNumberOfInitializedPanels();
    }

    void OnRegisterToTournamentSuccess(HttpResponse response) {
        gridPanel.OnRegisterToTournamentSuccess();
    }

    void OnRegisterToTournamentError(HttpResponse response) {

    }

    void OnUnregisterFromTournamentSuccess(HttpResponse response) {
        gridPanel.OnUnregisterFromTournamentSuccess();
    }

    void OnUnregisterFromTournamentError(HttpResponse reponse) {

    }
}
