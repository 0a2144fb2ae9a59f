/*
 * Payload adding a facebook_id to the inherited user_id and ios.
 */
using System;

[Serializable]
public class NetworkSaveFacebookId : NetworkJson
{
    public string facebook_id;
}
