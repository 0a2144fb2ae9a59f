/*
 * Base class for MonoBehaviours that handle HTTP responses; each subclass implements
 * OnMessageReceived.
 */
using UnityEngine;

public abstract class NetworkingReceiver : MonoBehaviour
{
    public abstract void OnMessageReceived(HttpResponse response);
}
