/// <summary>
/// Server action message: the friend with FriendFacebookId beat the player's record on hill HillID.
/// </summary>
public class FriendBeatRecordMessage : IMessage
{
    public const string MessageType = "FriendBeatRecord";

    private int id;
    private string friendFacebookId;
    private int hillId;

    public FriendBeatRecordMessage(int id, string friendFacebookId, int hillId)
    {
        this.id = id;
        this.friendFacebookId = friendFacebookId;
        this.hillId = hillId;
    }

    public int ID
    {
        get { return id; }
    }

    public string Type
    {
        get { return MessageType; }
    }

    public string FriendFacebookId
    {
        get { return friendFacebookId; }
    }

    public int HillID
    {
        get { return hillId; }
    }
}
