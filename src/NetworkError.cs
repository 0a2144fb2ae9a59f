//{"result":2,"description":"Nickname is taken"}
public class NetworkError
{
    /// <summary>
    /// Only the numeric result code is mapped. The description text in the reply has no field here.
    /// </summary>
    public int result;
}
