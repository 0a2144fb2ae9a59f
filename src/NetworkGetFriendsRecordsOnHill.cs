/*
 * Payload adding a list of hill numbers to the inherited user_id and ios.
 */
using System.Collections.Generic;

public class NetworkGetFriendsRecordsOnHill : NetworkJson
{
    public List<int> hills;
}
