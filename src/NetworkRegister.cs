/// <summary>
/// Registration payload adding a name and gender to the inherited user_id and ios.
/// </summary>
public class NetworkRegister : NetworkJson
{
    public string name;
    public int gender;
        
}
