/// <summary>
/// Receives an HttpResponse from the network layer through one callback.
/// </summary>
public interface INetworkReciver
{
	void OnMessageReceived (HttpResponse response);

}
