/*
 * Payload adding a list of friend strings to the inherited user_id and ios.
 */
using System.Collections.Generic;

public class NetworkGetFriendsRanking : NetworkJson
{
    public List<string> friends;
}
