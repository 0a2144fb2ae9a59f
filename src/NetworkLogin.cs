/// <summary>
/// Has no fields of its own. Only the inherited user_id and ios are set.
/// </summary>
public class NetworkLogin : NetworkJson
{
}
