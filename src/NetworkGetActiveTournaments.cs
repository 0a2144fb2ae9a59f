/// <summary>
/// Payload with no fields of its own; only the inherited user_id and ios are sent.
/// </summary>
public class NetworkGetActiveTournaments : NetworkJson
{
}
