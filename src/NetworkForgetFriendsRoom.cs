/*
 * Payload naming one room by room_id alongside the inherited user_id and ios.
 */
using System;

[Serializable]
public class NetworkForgetFriendsRoom : NetworkJson
{
    public int room_id;
}
