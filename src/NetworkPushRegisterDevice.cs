/*
 * Payload carrying a device id and a language number for push registration.
 */
using System;

[Serializable]
public class NetworkPushRegisterDevice : NetworkJson
{
    public string device_id;
    public int language;
}
