/*
 * One friend's hill record: distance, facebook_id and avatar profile.
 */
using System;

[Serializable]
public class NetworkFriendsHillRecordData
{
    public float distance;
    public string facebook_id;
    public NetworkAvatar profile;
}
