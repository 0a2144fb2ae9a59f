/// <summary>
/// One game server request: the reply receiver, the endpoint type and the JSON body.
/// </summary>
public class HttpRequest
{
    public INetworkReciver sender;
    public HttpRequestType requestType;
    public string data;
}
