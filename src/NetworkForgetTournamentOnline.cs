/// <summary>
/// Payload naming one tournament by number alongside the inherited user_id and ios.
/// </summary>
public class NetworkForgetTournamentOnline : NetworkJson
{
    public int tournament;
}
