/// <summary>
/// Server time reply holding the time as a string.
/// </summary>
public class NetworkServerTime
{
    public string server_time;
}
