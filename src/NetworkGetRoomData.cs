/*
 * Payload naming one room; room_id starts at -1 until the caller sets it.
 */
using System;

[Serializable]
public class NetworkGetRoomData : NetworkJson
{
    public int room_id;

    public NetworkGetRoomData()
    {
        room_id = -1;
    }
}
