/*
 * Fills a record notification with the friend's first name and photo from FacebookController. The
 * name is set straight away. The photo is set at once if the friends list has been downloaded;
 * otherwise a coroutine checks every 0.1 s and sets it when the download is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FriendsRecordNotificationInitializer : MonoBehaviour
{
    [Header("Components")]
    public Image friendPhoto;
    public Text friendName;

    FriendBeatRecordMessage recordMessageData;

    public void Initialize(FriendBeatRecordMessage data)
    {
        recordMessageData = data;

        FacebookController facebook = FindObjectOfType<FacebookController>();
        // Keeps the text before the first space, so "First Last" shows as "First".
        friendName.text = (facebook.GetUserNameFromFacebookId(data.FriendFacebookId)).Split(' ')[0];


        if (facebook.IsFriendsListDownloaded())
        {
            SetPhoto();
        }
        else
        {
            StartCoroutine(WaitForFacebooksPhotosDownload());
        }
    }

    IEnumerator WaitForFacebooksPhotosDownload()
    {
        FacebookController facebook = FindObjectOfType<FacebookController>();

        // Polls with no time limit. The coroutine ends only when the list is downloaded or this
        // object is destroyed.
        while (true)
        {
            if (facebook.IsFriendsListDownloaded())
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        SetPhoto();
    }

    void SetPhoto()
    {
        FacebookController facebook = FindObjectOfType<FacebookController>();
        friendPhoto.sprite = facebook.GetFriendPhoto(recordMessageData.FriendFacebookId);
    }
}
