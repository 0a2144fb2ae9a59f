/*
 * Spawns a friend-record notification for a map level. It picks the upward or downward prefab from
 * enableUpNotification and places it at the given world position. It then shifts it up or down by
 * a fixed distance depending on direction and boss level, and sets the inner panel's horizontal
 * offset through FriendsRecordNotificationPanelOffset.
 */
using UnityEngine;

public class FriendsRecordNotification : MonoBehaviour
{
    [HideInInspector]
    public bool enableDownNotification;
    [HideInInspector]
    public bool enableUpNotification = true;
    [HideInInspector]
    public bool isBossLevel;
    [HideInInspector]
    public float panelHorizontalOffset;

    [HideInInspector]
    public GameObject editorNotificationObject;

    string upwardsNotificationPrefabPath = "FriendsRecordNotification/FriendsRecordNotification_Up";
    string downwardsNotificationPrefabPath = "FriendsRecordNotification/FriendsRecordNotification_Down";

    float upwardsVerticalOffset = 48;
    float downwardsVerticalOffset = 50;
    float bossUpwardsVerticalOffset = 135;
    float bossDownwardsVerticalOffset = 125;

    public GameObject CreateNotification(Transform parent, Vector3 position, bool isBossLevel)
    {
        GameObject notification = SpawnNotification(parent, enableUpNotification);
        // Sets the world position first. The vertical offset is then added to anchoredPosition
        // relative to that spot.
        notification.GetComponent<RectTransform>().position = position;

        // The offset is chosen from the enableUpNotification and isBossLevel fields of this
        // component.
        SetNotificationVerticalOffset(notification.GetComponent<RectTransform>());
        notification.GetComponent<FriendsRecordNotificationPanelOffset>().SetHorizontalOffset(panelHorizontalOffset);
        return notification;
    }

    GameObject SpawnNotification(Transform parent, bool upwards)
    {
        string prefabPath = string.Empty;

        if (upwards)
        {
            prefabPath = upwardsNotificationPrefabPath;
        }
        else
        {
            prefabPath = downwardsNotificationPrefabPath;
        }

        // Loads the prefab at the chosen Resources path and creates it under parent. The prefab
        // must carry FriendsRecordNotificationPanelOffset, which CreateNotification reads next.
        return Instantiate(Resources.Load(prefabPath), parent) as GameObject;
    }

    void SetNotificationVerticalOffset(RectTransform transform)
    {
        // Four cases: up and normal adds 48 to y, up and boss adds 135, down and normal subtracts
        // 50, down and boss subtracts 125.
        if (enableUpNotification)
        {
            if (isBossLevel)
            {
                transform.anchoredPosition += Vector2.up * bossUpwardsVerticalOffset;
            }
            else
            {
                transform.anchoredPosition += Vector2.up * upwardsVerticalOffset;
            }
        }
        else
        {
            if (isBossLevel)
            {
                transform.anchoredPosition += Vector2.down * bossDownwardsVerticalOffset;
            }
            else
            {
                transform.anchoredPosition += Vector2.down * downwardsVerticalOffset; 
            }
        }
    }
}
