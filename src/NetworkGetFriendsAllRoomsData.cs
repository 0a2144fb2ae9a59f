/*
 * Payload with no fields of its own; only the inherited user_id and ios are sent.
 */
using System;

[Serializable]
public class NetworkGetFriendsAllRoomsData : NetworkJson
{
}
