/*
 * Runs each game request as a coroutine on this singleton. The JSON body is POSTed to
 * serverAddress followed by the request type's enum name. The reply is wrapped in an HttpResponse
 * and passed to the request's sender. requestsNumber counts the requests still in flight.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Text;

/// <summary>
/// Sends game server requests: POSTs the request's JSON to serverAddress + request type name and hands
/// the response to the request's sender.
/// </summary>
public class HttpNetworkManager : Singleton<HttpNetworkManager>
{
    public static string serverAddress = "http://game-server.example/";

    private int requestsNumber;

    public void HttpRequest(HttpRequest request)
    {
        // The coroutine runs on this MonoBehaviour, so disabling or destroying its object stops
        // pending requests.
        StartCoroutine(SendRequestEnumerator(request));
    }

    public int GetRequestsNumber()
    {
        return requestsNumber;
    }

    private IEnumerator SendRequestEnumerator(HttpRequest request)
    {
        requestsNumber++;
        UnityWebRequest webRequest = CreateWebRequest(serverAddress + request.requestType.ToString(), request.data);
        yield return webRequest.SendWebRequest();
        // The count drops once the send finishes, whether it failed or not, so errors do not leave
        // it raised.
        requestsNumber--;

        HttpResponse response = CreateResponseFromWebRequest(request, webRequest);

        // A request without a sender is fire and forget.
        if (request.sender != null)
        {
            request.sender.OnMessageReceived(response);
        }
    }

    private HttpResponse CreateResponseFromWebRequest(HttpRequest request, UnityWebRequest webRequest)
    {
        var response = new HttpResponse();

        response.requestType = request.requestType;
        // The body is kept even on errors, so GetDataError can still read a result code from it.
        response.data = webRequest.downloadHandler.text;

        if (webRequest.isNetworkError)
        {
            response.result = HttpResponseResult.NetworkError;
        }
        else if (webRequest.isHttpError)
        {
            response.result = HttpResponseResult.HttpError;
        }
        else
        {
            response.result = HttpResponseResult.Ok;
        }

        return response;
    }

    private UnityWebRequest CreateWebRequest(string url, string data)
    {
        UnityWebRequest unityWebRequest = new UnityWebRequest(url, "POST");
        unityWebRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data ?? string.Empty));
        unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
        unityWebRequest.SetRequestHeader("Content-Type", "application/json");
        // In seconds; a request that takes longer ends as an error.
        unityWebRequest.timeout = 5;

        return unityWebRequest;
    }
}
