/*
 * Polls the server for active tournaments every 10 seconds, starting in Awake. Each request names
 * this object as sender, and OnMessageReceived handles GetActiveTournaments replies: success
 * parses the JSON and passes the list and scores to OnlineTournamentCanvasController, while an
 * error opens a pop-up through the required ConnectionProblemManager. At most one polling
 * coroutine runs because each start stops the previous one; ResetUpdatingTournamentsDataCoroutine
 * pauses polling for 7 seconds and then restarts it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ConnectionProblemManager))]
public class OnlineTournamentsServerCommunication : MonoBehaviour, INetworkReciver
{
    private OnlineTournamentCanvasController canvasController;
    /// <summary>
    /// Whichever coroutine runs now, polling loop or delay, kept so the next start can stop it.
    /// </summary>
    private Coroutine updateTournamentsData;
    private HttpResponse httpResponse;

    private void Awake()
    {
        // The canvas controller is found before the first request goes out, since replies are
        // passed to it.
        DefineConnections();
        GetActiveTournaments();
    }

    private void DefineConnections()
    {
        canvasController = GetComponent<OnlineTournamentCanvasController>();
    }

    public void GetActiveTournaments()
    {
        // Stopping first keeps two loops from sending duplicate requests.
        if (updateTournamentsData != null)
        {
            StopCoroutine(this.updateTournamentsData);
        }

        updateTournamentsData = StartCoroutine(UpdateTournamentsData());
    }

    public void ResetUpdatingTournamentsDataCoroutine()
    {
        if (updateTournamentsData != null)
        {
            StopCoroutine(this.updateTournamentsData);
        }

        // Example: called at 0 s, the next request goes at 7 s, then every 10 s.
        updateTournamentsData = StartCoroutine(StopSendingRequestForSeconds(7f));
    }

    public void OnMessageReceived(HttpResponse response)
    {
        this.httpResponse = response;

        // Replies of other request types are ignored.
        switch (response.requestType)
        {
            case HttpRequestType.GetActiveTournaments:
                {
                    if (response.IsError())
                    {
                        OnGetActiveTournamentsError(response);
                    }
                    else
                    {
                        OnGetActiveTournamentsSuccess(response);
                    }
                    break;
                }
        }
    }

    private void OnGetActiveTournamentsSuccess(HttpResponse response)
    {
        NetworkOnlineTournamentsList parsedData = JsonDecoder.FromJson<NetworkOnlineTournamentsList>(response.data);
        canvasController.SendTournamentsData(parsedData);
        // Uses the scores from the same parsed payload.
        canvasController.CreateTournamentsPanelsInLobby(parsedData.tournament_scores);
    }

    private void OnGetActiveTournamentsError(HttpResponse response)
    {
        gameObject.GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(response.result, canvasController.onConnectionProblemAction);
    }

    private void SendRequestForTournamentsData()
    {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.GetActiveTournaments;
        request.sender = this;

        NetworkGetActiveTournaments ngat = new NetworkGetActiveTournaments();
        ngat.ios = Globals.instance.ios;
        // Needs a UserPreferences in the scene for the user id.
        ngat.user_id = GameObject.FindObjectOfType<UserPreferences>().playerData.userId;

        request.data = JsonUtility.ToJson(ngat);


        HttpNetworkManager.instance.HttpRequest(request);
    }

    private IEnumerator UpdateTournamentsData()
    {
        // The first request goes out immediately; the loop ends only when the coroutine is
        // stopped.
        while (true)
        {
            this.SendRequestForTournamentsData();
            yield return new WaitForSeconds(10f);
        }
    }

    private IEnumerator StopSendingRequestForSeconds(float blockingTime)
    {
        yield return new WaitForSeconds(blockingTime);
        this.GetActiveTournaments();
    }
}
