/*
 * Keeps each hill's best friend record in memory. GetHillsRecordsFromServer sends the iOS flag,
 * the user id and a list of hill ids. The HTTP manager delivers the reply to OnMessageReceived
 * because this object is the sender. On success, the decoded records are reduced to the longest
 * distance per hill, and that entry replaces any older entry for the same hill. An error reply
 * leaves the stored records unchanged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// One hill's best friend record: hill id, distance, the friend's Facebook id and avatar.
/// </summary>
public class FriendHillRecord
{
    public int hill_id;
    public float distance;
    public string facebook_id;
    public NetworkAvatar profile;

    public override string ToString()
    {
        return $"Friend Hill Record: {hill_id}, {distance}, {facebook_id}, {profile}";
    }
}

public class FriendsRecordsController : INetworkReciver
{
    List<FriendHillRecord> hillsRecords;
    HttpResponse httpResponse;

    public FriendsRecordsController()
    {
        hillsRecords = new List<FriendHillRecord>();
    }

    public FriendHillRecord GetFriendHillRecord(int hillId)
    {
        // Returns null when no record for that hill is stored.
        return hillsRecords.Find(x => x.hill_id == hillId);
    }

    void FindAndSaveRecords(NetworkFriendsHillsRecords data)
    {
        foreach (NetworkFriendsHillRecord hillsRecord in data.hills_records)
        {
            FriendHillRecord friendHillData = new FriendHillRecord();
            friendHillData.hill_id = hillsRecord.hill_id;

            NetworkFriendsHillRecordData friendHillRecord = FindMaxDistance(hillsRecord);
            friendHillData.distance = friendHillRecord.distance;
            friendHillData.facebook_id = friendHillRecord.facebook_id;
            friendHillData.profile = friendHillRecord.profile;

            AddRecordToList(friendHillData);
        }
    }

    void AddRecordToList(FriendHillRecord record)
    {
        if (hillsRecords != null)
        {
            // Remove old record of the same hill if exist.
            hillsRecords.RemoveAll(x => x.hill_id == record.hill_id);
            // Add new record.
            hillsRecords.Add(record);
        }
    }

    NetworkFriendsHillRecordData FindMaxDistance(NetworkFriendsHillRecord hillRecord)
    {
        // records must hold at least one entry. With >=, a later record of equal distance wins:
        // for 120, 125, 125 the third one is kept.
        NetworkFriendsHillRecordData maxDistanceRecord = hillRecord.records[0];
        foreach (NetworkFriendsHillRecordData record in hillRecord.records)
        {
            if (record.distance >= maxDistanceRecord.distance)
            {
                maxDistanceRecord = record;
            }
        }

        return maxDistanceRecord;
    }

    public void GetHillsRecordsFromServer(List<int> hills)
    {
        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.GetFriendsRecordsOnHill;
        // Makes the network manager route the reply back to OnMessageReceived.
        httpRequest.sender = this;

        NetworkGetFriendsRecordsOnHill networkGetFriendsRecordsOnHills = new NetworkGetFriendsRecordsOnHill();
        networkGetFriendsRecordsOnHills.ios = Globals.instance.ios;
        networkGetFriendsRecordsOnHills.user_id = UnityEngine.Object.FindObjectOfType<UserPreferences>().playerData.userId;
        networkGetFriendsRecordsOnHills.hills = hills;


        // JsonUtility serialises the public fields of the request object into the request body.
        httpRequest.data = JsonUtility.ToJson(networkGetFriendsRecordsOnHills);
        HttpNetworkManager.instance.HttpRequest(httpRequest);
    }


    public void OnMessageReceived(HttpResponse response)
    {
        httpResponse = response;

        var responseType = response.requestType;

        switch (responseType)
        {
            // Only this request type is handled. Any other response type is ignored.
            case HttpRequestType.GetFriendsRecordsOnHill:
                if (response.IsError())
                {
                    OnGetFriendsRecordsError(response);
                }
                else
                {
                    OnGetFriendsRecordsSuccess(response);
                }
                break;

            default:
                break;
        }
    }

    void OnGetFriendsRecordsSuccess(HttpResponse response)
    {
        var recordsDatas = JsonDecoder.FromJson<NetworkFriendsHillsRecords>(response.data);
        FindAndSaveRecords(recordsDatas);
    }

    void OnGetFriendsRecordsError(HttpResponse response)
    {
    }
}
