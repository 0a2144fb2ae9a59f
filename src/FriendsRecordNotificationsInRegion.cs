/*
 * Shows friend-record notifications over the level buttons of a region map. Awake finds the
 * "Levels" and "FriendsRecordNotifications" containers, starts DisposeNotifications and subscribes
 * to new-record messages. After 0.3 s, the coroutine collects the level transforms and creates a
 * notification for each level that has a stored message, 0.07 s apart. A live message creates a
 * notification on the matching level and re-requests that hill's friend records. The handler is
 * removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendsRecordNotificationsInRegion : MonoBehaviour
{
    Transform levelsOriginTransform;
    Transform notificationsOriginTransform;

    /// <summary>
    /// Filled only by DisposeNotifications after its 0.3 s wait, and null until then.
    /// </summary>
    List<Transform> levelsTransforms;

    void Awake()
    {
        DefineConnections();
        StartCoroutine(DisposeNotifications());

        FriendsActionsMessages.OnFriendBeatRecordAction += OnNewRecordMessage;
    }

    void DefineConnections()
    {
        levelsOriginTransform = transform.FindDeepChild("Levels");
        notificationsOriginTransform = transform.FindDeepChild("FriendsRecordNotifications");
    }

    List<Transform> GetLevelsTransforms(Transform levelsOriginTransform)
    {
        List<Transform> levelsTransforms = new List<Transform>();

        for (int i = 0; i < Globals.instance.levelsPerRegion; i++)
        {
            // Takes the first levelsPerRegion children in order, so "Levels" needs at least that
            // many children or GetChild throws.
            Transform level = levelsOriginTransform.GetChild(i);
            levelsTransforms.Add(level);
        }

        return levelsTransforms;
    }
    
    List<int> GetHillIdsInLevels(List<Transform> levelsList)
    {
        List<int> hillIds = new List<int>();

        foreach (Transform level in levelsTransforms)
        {
            var levelButton = level.GetComponent<MapLevelButton>();
            hillIds.Add(int.Parse(levelButton.idSkoczni));
        }

        return hillIds;
    }

    IEnumerator DisposeNotifications()
    {
        yield return new WaitForSeconds(0.3f);

        levelsTransforms = GetLevelsTransforms(levelsOriginTransform);

        foreach (Transform level in levelsTransforms)
        {
           // The level button's idSkoczni string is parsed as the hill id. A null result means no
           // stored message for that hill.
           FriendBeatRecordMessage recordMessageData = Globals.instance.friendsMessaging.GetMessageForHill(int.Parse(level.GetComponent<MapLevelButton>().idSkoczni));
            if (recordMessageData != null)
            {
                CreateNotification(level, recordMessageData);
                // Staggers the notifications so they appear one after another.
                yield return new WaitForSeconds(0.07f);
            }
        }
    }

    public void OnNewRecordMessage(FriendBeatRecordMessage messageData)
    {
        foreach (Transform level in levelsTransforms)
        {
            // Every level whose hill matches gets a notification and a records request.
            if (int.Parse(level.GetComponent<MapLevelButton>().idSkoczni) == messageData.HillID)
            {
                CreateNotification(level, messageData);


                // Downloading friend record for this players hill.
                var friendsRecordsController = Globals.instance.friendsRecordsController;
                friendsRecordsController.GetHillsRecordsFromServer(new List<int> { messageData.HillID });
            }
        }
    }

    void CreateNotification(Transform level, FriendBeatRecordMessage recordData)
    {
        // Passes the level's world position, with notifications parented to the shared container
        // rather than the level.
        GameObject notification = level.GetComponent<FriendsRecordNotification>().CreateNotification(notificationsOriginTransform, level.position, false);
        notification.GetComponent<FriendsRecordNotificationInitializer>().Initialize(recordData);

        // Keeps a reference on the level button to the notification just created.
        level.GetComponent<MapLevelButton>().recordNotification = notification;
    }

    void OnDisable()
    {
        FriendsActionsMessages.OnFriendBeatRecordAction -= OnNewRecordMessage;
    }
}
