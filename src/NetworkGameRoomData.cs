using System;
using System.Collections.Generic;

/// <summary>
/// One game room as the server sends it. started and finished are 0 or 1; game_state is 2 between
/// rounds, 3 waiting and 4 ended.
/// </summary>
[Serializable]
public class NetworkGameRoomData
{
    public int room_id;
    public int started;
    public int finished;
    public int current_round;
    public int current_hill_index;
    public int game_state;
    public int time_left;
    public float time_between_rounds;
    public float time_between_series;
    public List<int> hills = new List<int>();
    public List<NetworkUser> users = new List<NetworkUser>();
}
