/// <summary>
/// Payload naming one hill by hill_id alongside the inherited user_id and ios.
/// </summary>
public class NetworkGetHillRecord : NetworkJson
{
    public int hill_id;
}
