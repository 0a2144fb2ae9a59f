/// <summary>
/// Payload adding a name to the inherited user_id and ios.
/// </summary>
public class NetworkSaveUserName : NetworkJson
{
    public string name;
}
